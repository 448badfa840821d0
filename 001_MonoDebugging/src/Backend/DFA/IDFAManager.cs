using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Backend.DFA
{
  /// <summary>A backend's data-flow analysis of a paused frame: gray spans and hints are written to the signal.</summary>
  public interface IDFAManager
  {
    void DoDFA([NotNull] IStackFrame stackFrame, [NotNull] IEvaluationOptions options,
      [NotNull] TypeRepresentationInfoForDFA typeRepresentationInfoForDfa, Lifetime lf, [NotNull] ISignal<DFAResult> signalToWriteTo);
  }
}
