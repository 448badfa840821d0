/*
 * Contract for launching the collector host and for observing and refreshing whether it is
 * running.
 */
using JetBrains.Common.Util.DataPipes;

namespace DPA.Core.DataCollector.Etw
{
  public interface IEtwCollectorStatus
  {
    void RunEtwHost();
    IDataProvider<bool> HostIsRunning { get; }
    void UpdateIsRunning();
    void ScheduleStatusUpdates();
  }
}
