/*
 * Carries two sets gathered together, metadata assemblies and assembly name infos, as one result.
 * The constructor stores the given set objects by reference in readonly fields.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
    public class DfaCollectedAssembliesResult
    {
        public readonly HashSet<IMetadataAssembly> Assemblies;
        public readonly HashSet<AssemblyNameInfo> AssemblyNameInfo;

        public DfaCollectedAssembliesResult(HashSet<IMetadataAssembly> assemblies,
            HashSet<AssemblyNameInfo> assemblyNameInfo)
        {
            Assemblies = assemblies;
            AssemblyNameInfo = assemblyNameInfo;
        }
    }
}
