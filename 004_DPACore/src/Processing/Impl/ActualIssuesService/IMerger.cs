/*
 * Maintains an observable issue dictionary fed with live and archived session issues. It is told
 * when a session finishes and can outdate an issue by id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public interface IMerger {
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    void AddIssue(SessionIssue matchedIssue);

    void OnSessionFinished(SessionId sessionId);

    void AddArchivedIssue(SessionIssue matchedIssue);

    void OutdateIssue(IssueId issueId);
  }
}
