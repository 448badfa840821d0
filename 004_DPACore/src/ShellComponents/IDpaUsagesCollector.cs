/*
 * Collects usage statistics at two levels. GetNewSessionId issues the StatisticsSessionId taken by
 * the session-scoped methods, which cover run start, forks, streaming progress, suspicion stages
 * and session finish. The remaining methods take no id and record solution-wide events such as
 * cancelled runs, issue state counts, UI actions, notifications and processing performance.
 * ISessionStatistics and ISolutionStatistics mirror these two groups without the id argument.
 */
namespace DPA.Core.ShellComponents
{
  public interface IDpaUsagesCollector
  {
    StatisticsSessionId GetNewSessionId();

    void LogProcessingPerformance(
      System.TimeSpan total,
      System.TimeSpan outdating,
      System.TimeSpan ilHash,
      System.TimeSpan asyncResolver,
      System.TimeSpan loading, 
      System.TimeSpan cleaning
      );

    /// <summary>
    /// SessionDataStatistics and RunInitiated put the id last, while the other session-scoped
    /// methods take it first.
    /// </summary>
    void SessionDataStatistics(Session.SessionDataStatistics statistics, StatisticsSessionId id);

    void RunInitiated(ExecutionType type, ExecutionMode executionMode, StatisticsSessionId id);
    /// <summary>
    /// Takes no StatisticsSessionId, so a cancelled run is recorded at solution level.
    /// </summary>
    void DpaRunCancelled(ExecutionType type, Session.DpaCancelReason dpaCancelReason);
    /// <summary>
    /// Both fork methods link a parent id to a child id.
    /// </summary>
    void ChildSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId);
    void RootSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId);
    void RootProcessFound(StatisticsSessionId id);
    void RootProcessSessionStart(StatisticsSessionId id);
    void SessionCollectorType(StatisticsSessionId id, Session.SessionCollectorType type);
    void SessionDependend(StatisticsSessionId id);
    void SessionFinished(StatisticsSessionId id, Session.SessionFinishReason reason);
    void ChildSessionStart(StatisticsSessionId id);
    void ChildMonitoringStarted(StatisticsSessionId id);
    void DpaProcessFiltered(StatisticsSessionId id, Session.DpaFilterReason dpaFilterReason);

    void MonitoringProcessFiltered(
      StatisticsSessionId id,
      Session.MonitoringFilterReason monitoringFilterReason);
    void StreamingStarted(StatisticsSessionId id);
    /// <summary>
    /// The cause is a plain int, while StreamingStopReason takes a CollectorSessionStopReason.
    /// </summary>
    void StreamingCancelled(StatisticsSessionId id, int cause);
    void StreamingHeaderReceived(StatisticsSessionId id);
    void StreamingRundownStarted(StatisticsSessionId id);
    void StreamingRuntimeStarted(StatisticsSessionId id);
    void StreamingFinished(StatisticsSessionId id);
    void StreamingStopReason(StatisticsSessionId id, DataCollector.CollectorSessionStopReason reason);
    void AllocationReceived(StatisticsSessionId id);
    void AllocationCollected(StatisticsSessionId id);
    /// <summary>
    /// Suspicion events are recorded per session and IssueType, with separate calls for the
    /// created, published, prefiltered and over-threshold stages.
    /// </summary>
    void SuspicionCreated(StatisticsSessionId id, Model.IssueType issueType);
    void SuspicionPublished(StatisticsSessionId id, Model.IssueType issueType);
    void SuspicionPrefiltered(StatisticsSessionId id, Model.IssueType issueType);

    void SuspicionOverThreshold(StatisticsSessionId id, Model.IssueType issueType);

    /// <summary>
    /// From here on, the methods carry no session id, except UseStatisticsCallStackResolver,
    /// UseAccurateCallStackResolver, StreamingFailed and StreamingProcessingCancelled.
    /// </summary>
    void IssueActual(Model.IssueType issueType);
    void IssueOverThreshold(Model.IssueType issueType);
    void IssueNotFiltered(Model.IssueType issueType);
    void IssuesSuppressed(Model.IssueType issueType);
    void IssuesNotSuppressed(Model.IssueType issueType);
    void IssuesShownInStatusBar();
    void UiShownWithIssuesDetected();
    void IssueCallStackOpenedAction(Model.IssueType issueType);
    void EtwStartedManually();
    void UseStatisticsCallStackResolver(StatisticsSessionId id);
    void UseAccurateCallStackResolver(StatisticsSessionId id);
    void StreamingFailed(StatisticsSessionId id);
    void StreamingProcessingCancelled(StatisticsSessionId id);
    void HighlighterAdded();
    void ShowRelatedIssuesAction();
    void MarkAsFixedAction(Model.IssueType issueType);
    void SuppressAction(Model.IssueType issueType);
    void CopySummaryAction(Model.IssueType issueType);
    void NavigateToMethodAction(Model.IssueType issueType);
    /// <summary>
    /// Both threshold methods also carry a long value.
    /// </summary>
    void SetThresholdFromToolWindow(Model.IssueType issueType, long value);
    void IgnoreByThresholdAction(Model.IssueType issueType, long value);
    void IgnoreByFilterAction(Model.IssueType issueType);
    void NavigateFromStacktraceAction(Model.IssueType issueType);
    void SelectIssueAction(Model.IssueType issueType);
    void ShowIssueHelpAction(Model.IssueType issueType);

    /// <summary>
    /// Automatic disabling and re-enabling of inspections is recorded per IssueType.
    /// </summary>
    void AutoDisableInspection(Model.IssueType issueType);

    void EnableDisabledInspection(Model.IssueType issueType);

    void IssuesNotificationShown();

    void IssuesFromNotificationOpened();

    void HelpFromNotificationOpened();
  }
}
