/*
 * Signals matched session issues as either existing or new, and removes an issue given its matcher
 * hash, id and type.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Dal;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface ISuspicionMatcherService {
    ISignal<SessionIssue> OnExistingIssue { get; }

    ISignal<SessionIssue> OnNewIssue { get; }

    void RemoveIssue(IssueMatcherHash issueMatcherHash, IssueId issueId, IssueType issueType);
  }
}
