/*
 * Local is 0 and the default, and External is 1.
 */
namespace DPA.Core.Session
{
  public enum SessionCollectorType
  {
    Local,
    External
  }
}
