/*
 * Reasons passed to MonitoringProcessFiltered; ChildProcess is 0 and the default.
 */
namespace DPA.Core.Session
{
  public enum MonitoringFilterReason
  {
    ChildProcess,
    NoRunMonitoring,
    NoDebugMonitoring
  }
}
