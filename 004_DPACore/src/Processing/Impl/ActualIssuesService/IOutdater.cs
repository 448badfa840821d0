/*
 * Outdates by module metadata and computes IL hashes for a module; the metadata comes wrapped in
 * Lazy, so it is built only on first read.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
    public interface IOutdater
    {
        void Outdate(IModuleMetadata module);
        void CalculateIlHashes(
            Lazy<IModuleMetadata> metadata,
            MetadataModule module
        );
    }
}
