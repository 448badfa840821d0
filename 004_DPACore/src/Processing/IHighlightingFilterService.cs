/*
 * Contract exposing active issues keyed by id as add and remove events, the processing state, and
 * a switch for whether highlightings are shown.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface IHighlightingFilterService
  {
    IDictionaryEvents<IssueId, Issue> ActiveIssues { get; }
    IDataProvider<ProcessingState> State { get; }
    IProperty<bool> HighlightingsEnabled { get; }
  }
}
