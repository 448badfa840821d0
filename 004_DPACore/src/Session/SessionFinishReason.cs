/*
 * Passed to SessionFinished; Unknown is 0 and the default, and the later members follow in
 * declaration order.
 */
namespace DPA.Core.Session
{
  public enum SessionFinishReason
  {
    Unknown,
    Lifetime,
    DpaMode,
    Profiler,
    NothingToCollect,
    Redirect,
    NoCollector,
    VsConfigurationNotFound,
    ProcessNotStarted,
    DebuggerDispatch,
    RdCallFault
  }
}
