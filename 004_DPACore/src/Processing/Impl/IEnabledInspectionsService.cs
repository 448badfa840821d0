/*
 * Exposes issues as observable dictionary events keyed by issue id, plus their processing state.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  public interface IEnabledInspectionsService {
    IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    IAsyncDataProvider<ProcessingState> State { get; }
  }
}
