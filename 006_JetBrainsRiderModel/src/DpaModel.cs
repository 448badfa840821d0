using System;
using System.Collections.Generic;

// Values of the runtime-analysis (DPA) model that the analysis core passes around: the monitoring
// settings sent with a collector session, the tool window tabs and the session arguments.
namespace JetBrains.Rider.Model {
public enum MonitoringStartMode { Disabled, UnderDebugOnly, Always }

/// <summary>The tabs of the analysis tool window; the issue tabs come first, in IssueToolWindow's order.</summary>
public enum ToolWindowTab { Allocations, Database, WebApplication, Thresholds }

/// <summary>The tabs that list issues.</summary>
public enum IssueToolWindow { Allocations, Database, WebApplication }

/// <summary>The event counters of one event source to collect.</summary>
public class CountersProviderInfo {
    public CountersProviderInfo(string providerName, Guid providerGuid, IReadOnlyList<string> counters) {
        ProviderName = providerName;
        ProviderGuid = providerGuid;
        Counters = counters;
    }

    public string ProviderName { get; }
    public Guid ProviderGuid { get; }
    public IReadOnlyList<string> Counters { get; }
}

/// <summary>The meters whose instruments to collect, and how many series of each kind to keep.</summary>
public class MetricsProviderInfo {
    public MetricsProviderInfo(IReadOnlyList<string> meters, int maxTimeSeries, int maxHistograms) {
        Meters = meters;
        MaxTimeSeries = maxTimeSeries;
        MaxHistograms = maxHistograms;
    }

    public IReadOnlyList<string> Meters { get; }
    public int MaxTimeSeries { get; }
    public int MaxHistograms { get; }

    /// <summary>The meter names as the runtime's metrics event source takes them: comma separated.</summary>
    public string MetricsToString() => string.Join(",", Meters);
}

public class CollectorSessionArgs {
}
}
