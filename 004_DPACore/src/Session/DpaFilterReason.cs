/*
 * Reasons passed to DpaProcessFiltered; MonitoringOnly is 0 and the default.
 */
namespace DPA.Core.Session
{
  public enum DpaFilterReason
  {
    MonitoringOnly,
    ProcessFilter,
    ProcessingScopeFailure
  }
}
