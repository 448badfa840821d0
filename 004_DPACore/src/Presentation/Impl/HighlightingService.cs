using DPA.Core.Processing;
using JetBrains.Common.Util.DataPipes;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The highlightings of the presentation: they are complete when the issues over the thresholds
  /// are processed.
  /// </summary>
  public class HighlightingService
  {
    public HighlightingService(IActualIssuesOverThreshold actualIssues)
    {
      State = actualIssues.State;
    }

    public IDataProvider<ProcessingState> State { get; }
  }
}
