/*
 * Two adapters pass analysis usage events on to an IDpaUsagesCollector. DpaSolutionStatistics
 * forwards events that belong to the whole solution unchanged, and it creates per-session objects,
 * each with a fresh id taken from the collector. DpaSessionStatistics adds its own id to every
 * event it forwards. Its fork methods take another id, tell the collector how that id relates to
 * the current one and return a new object for it. Neither class buffers or counts anything; each
 * call reaches the collector at once, and the collector is the only state the objects share.
 */
using System;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Session;

namespace DPA.Core.ShellComponents
{
  /// <summary>
  /// The solution's usage statistics, sent through the usages collector; each session gets its own
  /// statistics id.
  /// </summary>
  public class DpaSolutionStatistics : ISolutionStatistics
  {
    /// <summary>
    /// The same collector is handed to every session object created here, so solution events and
    /// session events reach one place.
    /// </summary>
    private readonly IDpaUsagesCollector myCollector;

    public DpaSolutionStatistics(IDpaUsagesCollector collector) => myCollector = collector;

    /// <summary>
    /// Each call asks the collector for a new id; nothing here remembers or reuses earlier ids.
    /// </summary>
    public ISessionStatistics CreateNewSession() => new DpaSessionStatistics(myCollector, myCollector.GetNewSessionId());

    public ISessionStatistics CreateSessionStatistics(BuildConfigurationInfo buildConfigurationInfo, bool debug)
    {
      var statistics = CreateNewSession();
      // The session is reported as Debug when debug is set and as Run otherwise, always with
      // ExecutionMode.Start, before the caller ever sees the object.
      statistics.RunInitiated(debug ? ExecutionType.Debug : ExecutionType.Run, ExecutionMode.Start);
      return statistics;
    }

    /// <summary>
    /// The methods from here down carry no session id. They count events of the solution as a
    /// whole, such as issue actions, inspections and notifications.
    /// </summary>
    public void DpaRunCancelled(ExecutionType type, DpaCancelReason cancelReason) => myCollector.DpaRunCancelled(type, cancelReason);
    public void IssuesShownInStatusBar() => myCollector.IssuesShownInStatusBar();
    public void UiShownWithIssuesDetected() => myCollector.UiShownWithIssuesDetected();
    public void IssueCallStackOpenedAction(IssueType issueType) => myCollector.IssueCallStackOpenedAction(issueType);
    public void IssueActual(IssueType issueType) => myCollector.IssueActual(issueType);
    public void IssueOverThreshold(IssueType issueType) => myCollector.IssueOverThreshold(issueType);
    public void IssueNotFiltered(IssueType issueType) => myCollector.IssueNotFiltered(issueType);
    public void IssuesSuppressed(IssueType issueType) => myCollector.IssuesSuppressed(issueType);
    public void IssuesNotSuppressed(IssueType issueType) => myCollector.IssuesNotSuppressed(issueType);
    public void EtwStartedManually() => myCollector.EtwStartedManually();
    public void HighlighterAdded() => myCollector.HighlighterAdded();
    public void ShowRelatedIssuesAction() => myCollector.ShowRelatedIssuesAction();
    public void MarkAsFixedAction(IssueType issueType) => myCollector.MarkAsFixedAction(issueType);
    public void SuppressAction(IssueType issueType) => myCollector.SuppressAction(issueType);
    public void CopySummaryAction(IssueType issueType) => myCollector.CopySummaryAction(issueType);
    public void NavigateToMethodAction(IssueType issueType) => myCollector.NavigateToMethodAction(issueType);
    /// <summary>
    /// The threshold value is passed through as given; no range is checked here.
    /// </summary>
    public void SetThresholdFromToolWindow(IssueType issueType, long value) => myCollector.SetThresholdFromToolWindow(issueType, value);
    public void IgnoreByThresholdAction(IssueType issueType, long value) => myCollector.IgnoreByThresholdAction(issueType, value);
    public void IgnoreByFilterAction(IssueType issueType) => myCollector.IgnoreByFilterAction(issueType);
    public void NavigateFromStacktraceAction(IssueType issueType) => myCollector.NavigateFromStacktraceAction(issueType);
    public void SelectIssueAction(IssueType issueType) => myCollector.SelectIssueAction(issueType);
    public void ShowIssueHelpAction(IssueType issueType) => myCollector.ShowIssueHelpAction(issueType);
    public void AutoDisableInspection(IssueType issueType) => myCollector.AutoDisableInspection(issueType);
    public void EnableDisabledInspection(IssueType issueType) => myCollector.EnableDisabledInspection(issueType);
    public void IssuesNotificationShown() => myCollector.IssuesNotificationShown();
    public void IssuesFromNotificationOpened() => myCollector.IssuesFromNotificationOpened();
    public void HelpFromNotificationOpened() => myCollector.HelpFromNotificationOpened();
    /// <summary>
    /// All six durations are TimeSpan, so the compiler cannot catch swapped arguments. They reach
    /// the collector in the order received, and a swap would log a phase under the wrong name.
    /// </summary>
    public void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading,
      TimeSpan cleaning) => myCollector.LogProcessingPerformance(total, outdating, ilHash, asyncResolver, loading, cleaning);
  }

  /// <summary>
  /// The usage statistics of one session: the collector's events under the session's id.
  /// </summary>
  public class DpaSessionStatistics : ISessionStatistics
  {
    private readonly IDpaUsagesCollector myCollector;
    /// <summary>
    /// Fixed at construction. A fork produces a new object and never changes this id.
    /// </summary>
    private readonly StatisticsSessionId myId;

    public DpaSessionStatistics(IDpaUsagesCollector collector, StatisticsSessionId id)
    {
      myCollector = collector;
      myId = id;
    }

    public StatisticsSessionId Id => myId;

    /// <summary>
    /// A session started for a child process, counted under a new id that the collector links to
    /// this one.
    /// </summary>
    public ISessionStatistics ChildSessionForked()
    {
      // The child id is taken first, and the pair (this id, child id) is reported before the new
      // object exists. The collector therefore learns the link before any event arrives under the
      // child id.
      var child = myCollector.GetNewSessionId();
      myCollector.ChildSessionForked(myId, child);
      return new DpaSessionStatistics(myCollector, child);
    }

    /// <summary>
    /// Same steps as ChildSessionForked, reported as a root fork. This object keeps its id and
    /// remains usable afterwards.
    /// </summary>
    public ISessionStatistics RootSessionForked()
    {
      var root = myCollector.GetNewSessionId();
      myCollector.RootSessionForked(myId, root);
      return new DpaSessionStatistics(myCollector, root);
    }

    /// <summary>
    /// RunInitiated and SessionDataStatistics pass the id as the last argument; every other session
    /// event passes it first.
    /// </summary>
    public void RunInitiated(ExecutionType type, ExecutionMode executionMode) => myCollector.RunInitiated(type, executionMode, myId);
    public void UseStatisticsCallStackResolver() => myCollector.UseStatisticsCallStackResolver(myId);
    public void UseAccurateCallStackResolver() => myCollector.UseAccurateCallStackResolver(myId);
    /// <summary>
    /// StreamingCancelled hands its integer cause to the collector unchanged; the other streaming
    /// events carry only the id.
    /// </summary>
    public void StreamingStarted() => myCollector.StreamingStarted(myId);
    public void StreamingCancelled(int cause) => myCollector.StreamingCancelled(myId, cause);
    public void StreamingHeaderReceived() => myCollector.StreamingHeaderReceived(myId);
    public void StreamingRundownStarted() => myCollector.StreamingRundownStarted(myId);
    public void StreamingRuntimeStarted() => myCollector.StreamingRuntimeStarted(myId);
    public void StreamingFinished() => myCollector.StreamingFinished(myId);
    public void StreamingFailed() => myCollector.StreamingFailed(myId);
    public void StreamingProcessingCancelled() => myCollector.StreamingProcessingCancelled(myId);
    public void StreamingStopReason(CollectorSessionStopReason reason) => myCollector.StreamingStopReason(myId, reason);
    public void AllocationReceived() => myCollector.AllocationReceived(myId);
    public void AllocationCollected() => myCollector.AllocationCollected(myId);
    /// <summary>
    /// These four events follow one issue type through the steps a suspicion can reach: created,
    /// prefiltered, over threshold and published.
    /// </summary>
    public void SuspicionCreated(IssueType issueType) => myCollector.SuspicionCreated(myId, issueType);
    public void SuspicionPrefiltered(IssueType issueType) => myCollector.SuspicionPrefiltered(myId, issueType);
    public void SuspicionOverThreshold(IssueType issueType) => myCollector.SuspicionOverThreshold(myId, issueType);
    public void SuspicionPublished(IssueType issueType) => myCollector.SuspicionPublished(myId, issueType);
    public void SessionCollectorType(SessionCollectorType type) => myCollector.SessionCollectorType(myId, type);
    public void SessionDependend() => myCollector.SessionDependend(myId);
    /// <summary>
    /// Nothing here marks the object finished, so events sent after this still go out under the
    /// same id.
    /// </summary>
    public void SessionFinished(SessionFinishReason reason) => myCollector.SessionFinished(myId, reason);
    public void RootProcessFound() => myCollector.RootProcessFound(myId);
    public void RootProcessSessionStart() => myCollector.RootProcessSessionStart(myId);
    public void ChildSessionStart() => myCollector.ChildSessionStart(myId);
    public void ChildMonitoringStarted() => myCollector.ChildMonitoringStarted(myId);
    public void DpaProcessFiltered(DpaFilterReason dpaFilterReason) => myCollector.DpaProcessFiltered(myId, dpaFilterReason);
    public void MonitoringProcessFiltered(MonitoringFilterReason monitoringFilterReason) => myCollector.MonitoringProcessFiltered(myId, monitoringFilterReason);
    /// <summary>
    /// Hands the given statistics to the collector under this session's id; nothing here inspects
    /// them.
    /// </summary>
    public void SessionDataStatistics(SessionDataStatistics statistics) => myCollector.SessionDataStatistics(statistics, myId);
  }
}
