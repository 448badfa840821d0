/*
 * Declares the monitoring entries of the settings store under the environment settings key. Each
 * public field is paired with a static expression that selects it, and callers hand that
 * expression to the store to read or bind the entry, as MonitoringSharedSettings does with
 * StartModeExpr.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Settings
{
  /// <summary>
  /// What the monitoring collects. Counter and metric keys are "Provider" (all of it) or
  /// "Provider/Name" (one counter or instrument).
  /// </summary>
  [SettingsKey(typeof(EnvironmentSettings), "Monitoring settings")]
  public class MonitoringSettings
  {
    /// <summary>
    /// Public and static so callers can pass the expression tree to the settings store to name the
    /// StartMode field. Every expression below follows the same pairing.
    /// </summary>
    public static readonly Expression<Func<MonitoringSettings, MonitoringStartMode>> StartModeExpr = key => key.StartMode;
    [SettingsEntry(MonitoringStartMode.Always, "When monitoring starts")]
    public MonitoringStartMode StartMode;

    public static readonly Expression<Func<MonitoringSettings, IIndexedEntry<string, bool>>> CountersExpr = key => key.Counters;
    [SettingsIndexedEntry(null, "Event counters to collect")]
    public IIndexedEntry<string, bool> Counters;

    public static readonly Expression<Func<MonitoringSettings, IIndexedEntry<string, Guid>>> CounterProvidersGuidsExpr = key => key.CounterProvidersGuids;
    [SettingsIndexedEntry(null, "Event source ids of the counter providers")]
    public IIndexedEntry<string, Guid> CounterProvidersGuids;

    public static readonly Expression<Func<MonitoringSettings, IIndexedEntry<string, bool>>> MetricsExpr = key => key.Metrics;
    [SettingsIndexedEntry(null, "Metrics to collect")]
    public IIndexedEntry<string, bool> Metrics;

    /// <summary>
    /// Nothing in this class bounds the value, so zero or a negative count is stored as given.
    /// </summary>
    public static readonly Expression<Func<MonitoringSettings, int>> CountersRefreshIntervalExpr = key => key.CountersRefreshInterval;
    [SettingsEntry(1, "Seconds between counter readings")]
    public int CountersRefreshInterval;

    public static readonly Expression<Func<MonitoringSettings, int>> MaxTimeSeriesExpr = key => key.MaxTimeSeries;
    [SettingsEntry(1000, "Most time series of metrics")]
    public int MaxTimeSeries;

    public static readonly Expression<Func<MonitoringSettings, int>> MaxHistogramsExpr = key => key.MaxHistograms;
    [SettingsEntry(10, "Most histograms of metrics")]
    public int MaxHistograms;
  }
}
