/*
 * Holds monitoring settings as writable observable properties: the start mode, an int refresh
 * interval, a metrics provider and an array of event counter providers.
 */
using DPA.Core.DataCollector;
using JetBrains.DataFlow;
using JetBrains.Rider.Model;

namespace DPA.Core.Settings
{
  public interface IMonitoringSharedSettings
  {
    IProperty<MonitoringStartMode> StartMode { get; }
    IProperty<int> RefreshInterval { get; }
    IProperty<MetricsProviderInfo> MetricsProviderInfo { get; }
    IProperty<CountersProviderInfo[]> EventCountersProviders { get; }
  }
}
