/*
 * Turns the monitoring settings into the live values a collector session is started with.
 * MonitoringSharedSettings reads the current CounterProtocolSessionSettings once in its
 * constructor. It then follows their changes, recomputing the refresh interval, the metric meters
 * and the counters grouped by provider each time. The start mode is bound straight to the
 * application-wide settings store. Every subscription made here ends with the lifetime passed to
 * the constructor.
 */
using System;
using System.Linq;
using DPA.Core.DataCollector;
using DPA.Core.Settings;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Settings;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services
{
  /// <summary>
  /// Source of the counter settings: MonitoringSharedSettings reads its Value when constructed and
  /// follows its Change signal afterwards.
  /// </summary>
  public interface IMonitoringSettingsService
  {
    IProperty<CounterProtocolSessionSettings> CounterProtocolSessionSettings { get; }
  }

  public interface IMonitoringModelContainer
  {
    MonitoringToolModel Model { get; }
  }

  /// <summary>
  /// The monitoring settings a collector session is started with: the start mode, and the counters
  /// and metrics of the current settings snapshot grouped by provider.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class MonitoringSharedSettings : IMonitoringSharedSettings
  {
    public MonitoringSharedSettings(Lifetime lifetime, ISettingsStore settingsStore, IMonitoringSettingsService monitoringSettingsService)
    {
      // Bound live and application-wide, so a stored change of the start mode reaches this
      // property without any handler here.
      StartMode = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide).GetValueProperty(lifetime, MonitoringSettings.StartModeExpr);
      var snapshot = monitoringSettingsService.CounterProtocolSessionSettings;
      RefreshInterval = new Property<int>("RefreshInterval", snapshot.Value.RefreshInterval);
      MetricsProviderInfo = new Property<MetricsProviderInfo>("MetricsProviderInfo", CreateMetrics(snapshot.Value));
      EventCountersProviders = new Property<CountersProviderInfo[]>("EventCountersProviders", CreateCounters(snapshot.Value));
      // Each change rebuilds all three values from the new settings, one after another. An
      // observer of RefreshInterval that reacts as soon as it is set still sees the old provider
      // values.
      snapshot.Change.Advise(lifetime, args =>
      {
        RefreshInterval.Value = args.New.RefreshInterval;
        MetricsProviderInfo.Value = CreateMetrics(args.New);
        EventCountersProviders.Value = CreateCounters(args.New);
      });
    }

    public IProperty<MonitoringStartMode> StartMode { get; }
    public IProperty<int> RefreshInterval { get; }
    public IProperty<MetricsProviderInfo> MetricsProviderInfo { get; }
    public IProperty<CountersProviderInfo[]> EventCountersProviders { get; }

    /// <summary>
    /// No metrics asks for no meter at all.
    /// </summary>
    private static MetricsProviderInfo CreateMetrics(CounterProtocolSessionSettings settings)
    {
      // Distinct keeps each provider once, so several metric keys of one provider yield a single
      // meter.
      var meters = settings.Metrics.Select(CounterProtocolSessionSettings.ProviderOf).Distinct().ToList();
      return meters.Count == 0 ? null : new MetricsProviderInfo(meters, settings.MaxTimeSeries, settings.MaxHistograms);
    }

    /// <summary>
    /// A provider without a known event source id gets Guid.Empty, which the collector skips.
    /// </summary>
    private static CountersProviderInfo[] CreateCounters(CounterProtocolSessionSettings settings) =>
      settings.Counters.GroupBy(CounterProtocolSessionSettings.ProviderOf)
        .Select(group => new CountersProviderInfo(group.Key,
          settings.CounterProvidersGuids.TryGetValue(group.Key, out var guid) ? guid : Guid.Empty,
          group.Select(CounterProtocolSessionSettings.NameOf).Where(name => name != null).ToList()))
        .ToArray();
  }
}
