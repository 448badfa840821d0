/*
 * Start through VS take the values 0 to 3 in declaration order.
 */
namespace DPA.Core.ShellComponents
{
  public enum ExecutionMode
  {
    Start,
    Attach,
    AttachMonitoring,
    VS,    
  }
}
