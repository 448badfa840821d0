/*
 * Supplies Roslyn metadata references for the app domain of a stack frame. Subclasses map a frame
 * to its domain and to its assembly information. GetReferences and HasReferences use every
 * reference in that domain. GetStaticReferences keeps only those that the frame's own assembly
 * references directly.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Util.DataStructures;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  public abstract class
    RoslynReferencesProvider<TAppDomain, TAssembly, TModule> :
      IRoslynReferencesProvider
  {
    [NotNull]
    protected abstract TAppDomain GetDomain(IStackFrame frame);

    [CanBeNull]
    protected abstract IAssemblyInfo<TAssembly, TModule> GetAssemblyInfo(IStackFrame frame);

    public IAppDomainsManager<TAppDomain, TAssembly, TModule> AppDomainsManager { get; }

    protected RoslynReferencesProvider(IAppDomainsManager<TAppDomain, TAssembly, TModule> appDomainsManager)
    {
      AppDomainsManager = appDomainsManager;
    }

    public bool HasReferences([NotNull] IStackFrame frame)
    {
      var domain = GetDomain(frame);
      // Any stops at the first reference, so this doesn't build the whole list.
      return AppDomainsInfoUtil.GetMetadataReferencesForRoslyn(AppDomainsManager, domain).Any();
    }

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetReferences([NotNull] IStackFrame frame)
    {
      var domain = GetDomain(frame);
      return AppDomainsInfoUtil.GetMetadataReferencesForRoslyn(AppDomainsManager, domain).ToArray();
    }

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetStaticReferences([NotNull] IStackFrame frame,
      out MetadataReferenceForRoslyn currentAssembly)
    {
      var assemblyInfo = GetAssemblyInfo(frame);
      // currentAssembly is assigned before the metadata check, so it can be non-null even when the
      // empty set is returned.
      currentAssembly = assemblyInfo?.MetadataReferenceForRoslyn;
      // Only assembly metadata is used here; a missing reference or module-only metadata falls
      // through to the empty result.
      if (assemblyInfo?.MetadataReferenceForRoslyn?.Reference?.GetMetadataNoCopy() is AssemblyMetadata assemblyMetadata)
      {
        // Identities are compared with AssemblyIdentityEqualityComparer; domain references with a
        // null Identity are always dropped.
        var set = assemblyMetadata.GetAssembly().AssemblyReferences
          .ToJetHashSet(AssemblyIdentityEqualityComparer.Instance);

        return GetReferences(frame).Where(x => x.Identity != null && set.Contains(x.Identity)).ToList();
      }

      return CompactSet<MetadataReferenceForRoslyn>.Empty;
    }
  }
}
