/*
 * Run is 0 and the default, and Debug is 1.
 */
namespace DPA.Core.ShellComponents
{
  public enum ExecutionType
  {
    Run,
    Debug
  }
}
