using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Evaluation.NewGen.FlowAnalysis
{
  /// <summary>Options of a data-flow analysis run: values are fetched without running debuggee code.</summary>
  public static class DfaModeOptions
  {
    public static IValueFetchOptions ForAnalysis(IValueFetchOptions options) =>
      options.AllowFullInvokes(false).With(x => x.InterpreterOptions.Hook_DFAHelperMethods = true);
  }
}
