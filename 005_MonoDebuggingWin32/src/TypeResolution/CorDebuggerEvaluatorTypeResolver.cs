/*
 * Adapts the evaluator type resolver to the runtime debugger session. It passes the metadata
 * tools, the runtime metadata tools, the external resolver and the logger to the base class, and
 * it answers no to using the external resolver for every stack frame.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.TypeResolution;
using Mono.Debugging.Win32.Metadata;


namespace Mono.Debugging.Win32.TypeResolution {
/// <summary>
/// Attempts to resolve types from CorDebugger metadata.
/// </summary>
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorDebuggerEvaluatorTypeResolver : EvaluatorTypeResolver {

  public CorDebuggerEvaluatorTypeResolver([NotNull] ILogger logger, [NotNull] CorMetadataTools tools,
      [NotNull] IExternalTypeResolver typeResolver, [NotNull] CorRuntimeMetadataTools runtimeTools)
      : base(tools, runtimeTools, typeResolver, logger) {
    
  }

  /// <summary>
  /// The frame is ignored, so no frame ever makes the base class choose the external resolver.
  /// </summary>
  protected override bool NeedUseExternalResolver(IStackFrame stackFrame) => false;

}
}
