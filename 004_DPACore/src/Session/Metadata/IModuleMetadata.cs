/*
 * Identifies a module by a non-null path and its MVID. CalculateHash can return null, and
 * GetMethodsHashes returns a list of token and hash pairs because one type and method name can
 * match several methods.
 */
using DPA.Core.Storage.Dal;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Session.Metadata
{
  public interface IModuleMetadata
  {
    [NotNull]
    FileSystemPath ModulePath { get; }

    System.Guid MVID { get; }

    bool IsImageBodyLoaded { get; }

    MethodBodyHash? CalculateHash(MetadataToken methodToken);
    System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MetadataToken, MethodBodyHash>> GetMethodsHashes(
      Processing.Impl.ActualIssuesService.TypeFqnAndMethodName typeFqnAndMethodName);
  }
}
