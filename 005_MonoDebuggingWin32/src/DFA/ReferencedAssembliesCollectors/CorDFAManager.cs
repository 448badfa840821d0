/*
 * Runs DFA for a stack frame by handing the frame, the options and this component's collaborators
 * to DfaUtils.DoDFA. Results are not returned; they are written to the supplied signal, and the
 * lifetime is passed through unchanged. The attribute ties the component to the CorDebuggerType
 * debugger, and its dependencies arrive through the constructor.
 */
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Win32.DFA.ReferencedAssembliesCollectors
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDFAManager : IDFAManager
  {
    [NotNull] private readonly IUserObjects<ICorValue> myUserObjects;
    [NotNull] private readonly SyntheticVariableManager<ICorValue> mySyntheticVariablesSupport;

    [NotNull]
    private readonly IMetadataHolder myMetadataHolder;

    [NotNull] private readonly DebuggerCSharpCompiler myDebuggerCSharpCompiler;
    /// <summary>
    /// This logger only reports failures of the DoDFA call. The analysis itself gets a separate
    /// logger named "DfaUtils".
    /// </summary>
    private readonly ILogger myLogger;

    public CorDFAManager([NotNull] IUserObjects<ICorValue> userObjects,
      [NotNull] SyntheticVariableManager<ICorValue> syntheticVariablesSupport,
      [NotNull] IMetadataHolder metadataHolder,
      [NotNull] DebuggerCSharpCompiler debuggerCSharpCompiler,
      ILogger logger)
    {
      myUserObjects = userObjects;
      mySyntheticVariablesSupport = syntheticVariablesSupport;
      myMetadataHolder = metadataHolder;
      myDebuggerCSharpCompiler = debuggerCSharpCompiler;
      myLogger = logger;
    }

    public void DoDFA([NotNull] IStackFrame stackFrame,
      [NotNull] IEvaluationOptions options,
      [NotNull] TypeRepresentationInfoForDFA typeRepresentationInfoForDfa,
      Lifetime lf, [NotNull] ISignal<DFAResult> signalToWriteTo)
    {
      // Running under LogEx.CatchWarn means an exception from the analysis is logged as a warning
      // through myLogger instead of being thrown to the caller.
      LogEx.CatchWarn(myLogger, () => DfaUtils.DoDFA(stackFrame,
        options,
        typeRepresentationInfoForDfa,
        myDebuggerCSharpCompiler,
        myUserObjects,
        mySyntheticVariablesSupport,
        myMetadataHolder.MetadataLoader,
        lf,
        signalToWriteTo,
        JetBrains.Util.Logging.Logger.GetLogger("DfaUtils")
      ));
    }
  }
}
