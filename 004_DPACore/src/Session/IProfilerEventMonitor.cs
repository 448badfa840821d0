/*
 * Exposes one observable read-only flag, IsDpaDisableRequested.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface IProfilerEventMonitor
  {
    IReadonlyProperty<bool> IsDpaDisableRequested { get; }
  }

}
