namespace JetBrains.dotCover.Ide.Core.EvaluationTracker.Model.Interface
{
  /// <summary>
  /// Tells the evaluation tracker that a coverage feature was used.
  /// </summary>
  public interface IEvaluationTrackerFacade
  {
    void FireEntityUsedSignal();
  }
}
