/*
 * Publishes ready issues as observable dictionary events with a processing state, and lets a
 * caller outdate one issue by id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface IReadyIssuesProvider
    {
        IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

        IAsyncDataProvider<ProcessingState> State { get; }

        void OutdateIssue(IssueId issueId);
    }
}
