/*
 * Values are explicit, so Disabled is 0 and the default even though it is listed last.
 */
namespace DPA.Core.Session
{
  public enum DpaMode
  {
    Auto = 2,
    Enabled = 1,
    Disabled = 0
  }
}
