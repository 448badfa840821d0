/*
 * Declares the contracts of the evaluator's compilation path. These cover compiling an expression
 * or a display string for a paused frame, compiling a whole class to assembly bytes with a PDB
 * stream, and supplying the method info, type arguments, compiler references and namespace imports
 * a compilation needs. The only implementation here, ImportedNamespacesProvider, returns the
 * imports configured in the evaluation options.
 */
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>A <see cref="SuccessResult"/> or a <see cref="FailedResult"/>.</summary>
  public interface ICompilationResult
  {
  }

  public interface IDebuggerExpressionCompiler
  {
    bool CanCompile(IStackFrame frame);
    /// <summary>
    /// A compile returns an ICompilationResult that is either a success or a failure, so a failed
    /// compile comes back as a value.
    /// </summary>
    ICompilationResult CompileExpression(IStackFrame frame, MethodInfoForCompilation methodInfo, string exp, IEvaluationOptions options);
    ICompilationResult CompileDisplayString(IStackFrame frame, TypeInfoForCompilation typeInfoForCompilation, string exp, IEvaluationOptions options);
  }

  public interface IDebuggerClassCompiler
  {
    /// <summary>
    /// Returns the compiled assembly image as bytes. The PDB comes back through pdbStream, and the
    /// location standing for the current point comes back through remappedCurrentPoint.
    /// </summary>
    byte[] CompileClass(MethodSpecification currentMethod, IStackFrame frame, IEvaluationOptions options, TypeRepresentationInfoForDFA typeRepresentationInfoForDfa,
      int execColumn, DfaCollectedAssembliesResult references, Lifetime lifetime, System.Action pump, out MemoryStream pdbStream, out Location remappedCurrentPoint);

    string GetTrackerText(int lastNodeId, string currentTypeFQN = null);
  }

  public interface IRoslynDataProvider
  {
    TypeArguments GetTypeArguments(IStackFrame frame, MethodInfoForCompilation methodInfo, IEvaluationOptions options);
  }

  /// <summary>What the compiler needs to know about a paused frame's method.</summary>
  public interface ICompilationInfoProvider
  {
    MethodInfoForCompilation GetFrameInfo(IStackFrame frame, IValueFetchOptions options);
  }

  /// <summary>The debuggee's assemblies as compiler references, for a frame.</summary>
  public interface IRoslynReferencesProvider
  {
    bool HasReferences([NotNull] IStackFrame frame);
    IReadOnlyCollection<MetadataReferenceForRoslyn> GetReferences([NotNull] IStackFrame frame);
    /// <summary>
    /// Besides the reference set, hands out the reference that stands for the frame's own assembly.
    /// </summary>
    IReadOnlyCollection<MetadataReferenceForRoslyn> GetStaticReferences([NotNull] IStackFrame frame, out MetadataReferenceForRoslyn currentAssembly);
  }

  /// <summary>Namespaces an expression may use without qualifying, beyond the method's own imports.</summary>
  public interface IImportedNamespacesProvider
  {
    IEnumerable<string> GetImports(IStackFrame frame, IEvaluationOptions options);
  }

  /// <summary>The namespaces the evaluation options import.</summary>
  [DebuggerSessionComponent]
  public class ImportedNamespacesProvider : IImportedNamespacesProvider
  {
    /// <summary>
    /// The frame is ignored: the imports depend only on the options, so every frame gets the same
    /// list.
    /// </summary>
    public IEnumerable<string> GetImports(IStackFrame frame, IEvaluationOptions options) => options.NamespaceImports;
  }

  /// <summary>Objects the user created in the debugger session (obj0, obj1, ...).</summary>
  public interface IUserObjects<TValue> where TValue : class
  {
    IEnumerable<IValueReference<TValue>> GetAllObjects(IValueFetchOptions options);
    /// <summary>
    /// Null when no user-created object has that name.
    /// </summary>
    [CanBeNull] IValueReference<TValue> GetObject(string name, IEvaluationOptions options);
  }
}
