/*
 * Solution-wide statistics sink that creates ISessionStatistics instances and records UI actions,
 * issue state counts per IssueType, the disabling and enabling of inspections, notifications and
 * processing performance. Its members share their names with IDpaUsagesCollector's methods that
 * take no StatisticsSessionId.
 */
using DPA.Core.Model;
using DPA.Core.ShellComponents;
using JetBrains.Util;

namespace DPA.Core.Session
{
  public interface ISolutionStatistics
  {
    /// <summary>
    /// Takes no arguments, unlike CreateSessionStatistics below, which also receives the build
    /// configuration and a debug flag.
    /// </summary>
    ISessionStatistics CreateNewSession();
    /// <summary>
    /// A new session's statistics that has logged the run as initiated.
    /// </summary>
    ISessionStatistics CreateSessionStatistics(BuildConfigurationInfo buildConfigurationInfo, bool debug);
    void DpaRunCancelled(ExecutionType type, DpaCancelReason cancelReason);
    void IssuesShownInStatusBar();
    void UiShownWithIssuesDetected();
    void IssueCallStackOpenedAction(IssueType issueType);
    void IssueActual(IssueType issueType);
    void IssueOverThreshold(IssueType issueType);
    void IssueNotFiltered(IssueType issueType);
    void IssuesSuppressed(IssueType issueType);
    void IssuesNotSuppressed(IssueType issueType);
    void EtwStartedManually();
    void HighlighterAdded();
    void ShowRelatedIssuesAction();
    void MarkAsFixedAction(IssueType issueType);
    void SuppressAction(IssueType issueType);
    void CopySummaryAction(IssueType issueType);
    void NavigateToMethodAction(IssueType issueType);
    /// <summary>
    /// Both threshold methods carry a long value alongside the issue type.
    /// </summary>
    void SetThresholdFromToolWindow(IssueType issueType, long value);
    void IgnoreByThresholdAction(IssueType issueType, long value);
    void IgnoreByFilterAction(IssueType issueType);
    void NavigateFromStacktraceAction(IssueType issueType);
    void SelectIssueAction(IssueType issueType);
    void ShowIssueHelpAction(IssueType issueType);

    void AutoDisableInspection(IssueType issueType);

    void EnableDisabledInspection(IssueType issueType);
    
    void IssuesNotificationShown();
    void IssuesFromNotificationOpened();
    void HelpFromNotificationOpened();

    /// <summary>
    /// The five durations after total line up by name with IProcessingStatisticsCollector's scopes,
    /// leaving out ProcessingThread.
    /// </summary>
    void LogProcessingPerformance(
      System.TimeSpan total, 
      System.TimeSpan outdating,
      System.TimeSpan ilHash,
      System.TimeSpan asyncResolver, 
      System.TimeSpan loading, 
      System.TimeSpan cleaning
      );
  }
}
