// Stand-in for the debugger client API (Mono.Debugging.Client.DebuggerOptions) as part 005's data-flow
// analysis reads it: evaluation options as value fetch options.
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.DebuggerOptions
{
  public static class EvaluationOptionsDfaEx
  {
    public static ValueFetchOptions AllowFullInvokes(this IEvaluationOptions options, bool allow) =>
      new ValueFetchOptions { AllowTargetInvoke = options.AllowTargetInvoke && allow };
  }
}
