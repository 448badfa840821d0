using System;
using System.Linq;
using DPA.Core.DataCollector;
using JetBrains.Rider.Model;

namespace DPA.Core.Processing
{
  /// <summary>
  /// What the collector is asked to gather for a process: the event flags and, for monitoring, the
  /// refresh interval, the metrics and the event counters. The default value asks for nothing.
  /// </summary>
  public struct CollectorParameters
  {
    public CollectFlags Flags;

    public CollectorParameters(CollectFlags flags, int refreshInterval = 0, MetricsProviderInfo metricsProviderInfo = null,
      CountersProviderInfo[] eventCountersProviders = null)
    {
      Flags = flags;
      RefreshInterval = refreshInterval;
      MetricsProviderInfo = metricsProviderInfo;
      EventCountersProviders = eventCountersProviders;
    }

    /// <summary>
    /// Seconds between counter readings; zero when nobody asked for counters.
    /// </summary>
    public int RefreshInterval { get; }
    public MetricsProviderInfo MetricsProviderInfo { get; }
    public CountersProviderInfo[] EventCountersProviders { get; }

    public bool IsEmpty => Flags == CollectFlags.None;

    /// <summary>
    /// Collects what either asks for: the flags of both, the shorter refresh interval, the
    /// metrics of this one or else of the other, and the counters of both.
    /// </summary>
    public CollectorParameters Add(CollectorParameters other)
    {
      var interval = RefreshInterval == 0 ? other.RefreshInterval : other.RefreshInterval == 0 ? RefreshInterval : Math.Min(RefreshInterval, other.RefreshInterval);
      var counters = EventCountersProviders == null ? other.EventCountersProviders
        : other.EventCountersProviders == null ? EventCountersProviders
        : EventCountersProviders.Concat(other.EventCountersProviders).ToArray();
      return new CollectorParameters(Flags | other.Flags, interval, MetricsProviderInfo ?? other.MetricsProviderInfo, counters);
    }

    public override string ToString() =>
      $"Flags: {Flags}, RefreshInterval: {RefreshInterval}, Metrics: {MetricsProviderInfo?.MetricsToString()}, Counters: {EventCountersProviders?.Length ?? 0}";
  }
}
