/*
 * Supplies per-session services for compiling expressions. The reference provider finds the
 * frame's app domain and keeps each of its modules whose metadata came from a file. It turns each
 * file path into a Roslyn reference and marks the module holding the frame's function as the
 * current assembly. The metadata holder owns one loader whose disposal is tied to the session
 * lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Win32.CallStacks;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>The files of the modules loaded in the frame's app domain, as compiler references.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorRoslynReferencesProvider : IRoslynReferencesProvider
  {
    /// <summary>
    /// Used only to reach the app domain records.
    /// </summary>
    private readonly CorDebuggerSession mySession;

    public CorRoslynReferencesProvider(CorDebuggerSession session)
    {
      mySession = session;
    }

    /// <summary>
    /// A lazy sequence, so module metadata loads only as it is enumerated, and HasReferences stops
    /// at the first module file. An unknown domain gives an empty sequence.
    /// </summary>
    private IEnumerable<(string Path, bool IsCurrent)> ModuleFiles(IStackFrame frame)
    {
      var current = frame.CorFrame().GetFunction().GetModule();
      // Modules without metadata, such as those loaded from memory, have no path and are skipped.
      return mySession.AppDomainsManager.GetAppDomainInfoById(frame.GetAppDomainId())?.GetAllModules()
               .Where(m => m.Metadata != null).Select(m => (m.Metadata.AssemblyLocation.FullPath, m.Module == current))
             ?? Enumerable.Empty<(string, bool)>();
    }

    private static MetadataReferenceForRoslyn Reference(string path) => new MetadataReferenceForRoslyn(MetadataReference.CreateFromFile(path));

    public bool HasReferences(IStackFrame frame) => ModuleFiles(frame).Any();

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetReferences(IStackFrame frame) => ModuleFiles(frame).Select(m => Reference(m.Path)).ToList();

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetStaticReferences(IStackFrame frame, out MetadataReferenceForRoslyn currentAssembly)
    {
      // Listed once so that both queries below see the same modules.
      var files = ModuleFiles(frame).ToList();
      // Null when the frame's module has no file metadata; otherwise the first module matching the
      // frame's own.
      currentAssembly = files.Where(m => m.IsCurrent).Select(m => Reference(m.Path)).FirstOrDefault();
      // The current module is left out, so it appears in only one of the two results.
      return files.Where(m => !m.IsCurrent).Select(m => Reference(m.Path)).ToList();
    }
  }

  /// <summary>The session's loader of the assemblies the debugger compiles itself.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorMetadataHolder : IMetadataHolder
  {
    public CorMetadataHolder(Lifetime lifetime)
    {
      // The loader is handed to the lifetime's termination, so it is disposed when the session
      // lifetime ends.
      lifetime.OnTermination(MetadataLoader);
    }

    public MetadataLoader MetadataLoader { get; } = new MetadataLoader();
  }
}
