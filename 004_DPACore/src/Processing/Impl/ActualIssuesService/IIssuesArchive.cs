/*
 * Holds archived session issues: it adds and removes them, signals when one is outdated, and
 * enumerates id and type pairs under a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public interface IIssuesArchive {
    ISignal<IssueId> OnIssueOutdated { get; }

    void AddIssue(SessionIssue matchedIssue);

    void RemoveIssue(IssueId issueId);

    IEnumerable<KeyValuePair<IssueId, IssueType>> EnumerateArchive(CancellationToken cancellationToken);
  }
}
