/*
 * Per-session statistics sink whose methods match IDpaUsagesCollector's session-scoped methods
 * without the StatisticsSessionId argument, which is exposed here as Id instead. Its calls record
 * run start, streaming progress, suspicion stages per IssueType, session start and finish, and
 * process filtering.
 */
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.ShellComponents;

namespace DPA.Core.Session
{
  public interface ISessionStatistics
  {
    void RunInitiated(ExecutionType type, ExecutionMode executionMode);

    /// <summary>
    /// Both fork methods return a new ISessionStatistics, matching the collector's fork methods,
    /// which take a parent id and a child id.
    /// </summary>
    ISessionStatistics ChildSessionForked();

    ISessionStatistics RootSessionForked();

    void UseStatisticsCallStackResolver();

    void UseAccurateCallStackResolver();

    void StreamingStarted();

    /// <summary>
    /// The cause is a bare int, unlike the enum-typed reasons used elsewhere.
    /// </summary>
    void StreamingCancelled(int cause);

    void StreamingHeaderReceived();

    void StreamingRundownStarted();

    void StreamingRuntimeStarted();

    void StreamingFinished();

    void StreamingFailed();

    void StreamingProcessingCancelled();

    void StreamingStopReason(CollectorSessionStopReason reason);

    void AllocationReceived();

    void AllocationCollected();

    void SuspicionCreated(IssueType issueType);

    void SuspicionPrefiltered(IssueType issueType);
    
    void SuspicionOverThreshold(IssueType issueType);

    void SuspicionPublished(IssueType issueType);

    void SessionCollectorType(SessionCollectorType type);

    void SessionDependend();

    void SessionFinished(SessionFinishReason reason);

    void RootProcessFound();

    void RootProcessSessionStart();

    void ChildSessionStart();

    void ChildMonitoringStarted();

    void DpaProcessFiltered(DpaFilterReason dpaFilterReason);
    void MonitoringProcessFiltered(MonitoringFilterReason monitoringFilterReason);

    void SessionDataStatistics(SessionDataStatistics statistics);

    StatisticsSessionId Id { get; }
  }
}
