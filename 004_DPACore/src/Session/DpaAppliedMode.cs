/*
 * Lists three states; Disabled comes first, so it is 0 and the default.
 */
namespace DPA.Core.Session
{
  public enum DpaAppliedMode
  {
    Disabled,
    EnabledAwaitProfiler,
    EnabledIgnoreProfiler
  }
}
