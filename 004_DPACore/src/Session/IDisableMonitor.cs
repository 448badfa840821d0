using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  /// <summary>
  /// Tells whether another party asked the analysis of the process to stop.
  /// </summary>
  public interface IDisableMonitor
  {
    bool IsDpaDisabled { get; }

    /// <summary>
    /// Fires once, when the request takes effect; null when no request can come.
    /// </summary>
    ISimpleSignal DpaDisableRequested { get; }
  }
}
