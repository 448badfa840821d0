using System;
using System.Collections.Generic;
using System.Linq;

namespace DPA.Monitoring.Counters
{
  /// <summary>
  /// A snapshot of the monitoring settings, taken when a session starts.
  /// </summary>
  public class CounterProtocolSessionSettings
  {
    public CounterProtocolSessionSettings(int refreshInterval, List<string> counters, Dictionary<string, Guid> counterProvidersGuids,
      List<string> metrics, int maxTimeSeries, int maxHistograms)
    {
      RefreshInterval = refreshInterval;
      Counters = counters;
      CounterProvidersGuids = counterProvidersGuids;
      Metrics = metrics;
      MaxTimeSeries = maxTimeSeries;
      MaxHistograms = maxHistograms;
    }

    public int RefreshInterval { get; }
    public List<string> Counters { get; }
    public Dictionary<string, Guid> CounterProvidersGuids { get; }
    public List<string> Metrics { get; }
    public int MaxTimeSeries { get; }
    public int MaxHistograms { get; }

    /// <summary>
    /// The provider of a "Provider/Name" key.
    /// </summary>
    public static string ProviderOf(string key)
    {
      var slash = key.IndexOf('/');
      return slash < 0 ? key : key.Substring(0, slash);
    }

    public static string NameOf(string key)
    {
      var slash = key.IndexOf('/');
      return slash < 0 ? null : key.Substring(slash + 1);
    }
  }

  /// <summary>
  /// Which counters and metric instruments a session forwards: a key names the whole provider or
  /// one of its counters.
  /// </summary>
  public class CounterProducerConfiguration
  {
    private readonly HashSet<string> myCounters;
    private readonly HashSet<string> myMetrics;

    public CounterProducerConfiguration(CounterProtocolSessionSettings settings)
    {
      myCounters = new HashSet<string>(settings.Counters);
      myMetrics = new HashSet<string>(settings.Metrics);
    }

    public bool IsCounterEnabled(string providerName, string name) => IsEnabled(myCounters, providerName, name);

    public bool IsMetricEnabled(string meterName, string instrumentName) => IsEnabled(myMetrics, meterName, instrumentName);

    private static bool IsEnabled(HashSet<string> keys, string provider, string name) =>
      keys.Contains(provider) || keys.Contains(provider + "/" + name);
  }
}
