/*
 * Reasons passed to DpaRunCancelled; DpaDisabled is 0 and the default.
 */
namespace DPA.Core.Session
{
  public enum DpaCancelReason
  {
    DpaDisabled,
    Mono,
    UserRequest,
    EtwSessionIsNoMoreAvailable
  }
}
