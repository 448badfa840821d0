// Stand-in for the debugger client API (Mono.Debugging.Client.DebuggerOptions) as part 005's data-flow
// analysis reads it: how long an analysis may run, and evaluation options as value fetch options.
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.DebuggerOptions
{
  public static class EvaluationOptionsDfaEx
  {
    extension(IEvaluationOptions options)
    {
      /// <summary>Milliseconds a data-flow analysis may run.</summary>
      public int DFATimeout => options is EvaluationOptions own ? own.DFATimeout : 5000;
    }

    public static ValueFetchOptions AllowFullInvokes(this IEvaluationOptions options, bool allow) =>
      new ValueFetchOptions { AllowTargetInvoke = options.AllowTargetInvoke && allow };
  }
}
