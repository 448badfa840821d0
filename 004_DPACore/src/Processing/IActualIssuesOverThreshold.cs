/*
 * Publishes the issues above threshold as observable dictionary events keyed by issue id, plus a
 * processing state.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
  public interface IActualIssuesOverThreshold {
    [NotNull]
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }
    IAsyncDataProvider<ProcessingState> State { get; }
  }
}
