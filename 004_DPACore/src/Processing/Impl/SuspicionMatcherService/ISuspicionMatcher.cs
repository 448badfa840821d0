/*
 * Takes suspicions together with their session and exposes separate signals for existing and new
 * issues. PrefilterSuspicion and RemoveIssue have the same signatures as the methods in
 * ISuspicionPrefilter and IIssuePersistenceHelper.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using DPA.Core.Storage.Dal;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  public interface ISuspicionMatcher
  {
    ISignal<SessionIssue> OnExistingIssue { get; }
    ISignal<SessionIssue> OnNewIssue { get; }

    void HandleSuspicion(Suspicion baseSuspicion, ISession session);
    void RemoveIssue(IssueMatcherHash issueMatcherHash, IssueId issueId);
    bool PrefilterSuspicion(Suspicion suspicion, SessionInfo sessionInfo, bool overThreshold);
  }
}
