/*
 * Exposes availability, runs a collector that returns a string within a default timeout of 60 *
 * 1000, and gathers logs, optionally for a given pid.
 */
using JetBrains.DataFlow;

namespace DPA.Core.DataCollector.Etw {
  public interface IEtwCollectorHost {
    IProperty<bool> IsAvailable { get; }

    string RunCollector(int timeout = 60 * 1000);

    void TryCollectLogs(int? collectorPid = null);
  }
}
