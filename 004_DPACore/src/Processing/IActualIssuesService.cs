/*
 * Keeps the actual issues as observable dictionary events and reports a processing state. It loads
 * issues under a cancellation token and marks single issues as outdated by id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using System.Threading;

namespace DPA.Core.Processing
{
  public interface IActualIssuesService {
    void Outdate(IssueId issueId);

    [NotNull]
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    IAsyncDataProvider<ProcessingState> State { get; }

    void LoadActualIssues(CancellationToken cancellationToken);
  }
}
