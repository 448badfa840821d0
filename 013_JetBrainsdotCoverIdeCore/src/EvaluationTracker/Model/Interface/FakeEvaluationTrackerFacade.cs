/*
 * Shell component whose entity-used signal does nothing when fired.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;

namespace JetBrains.dotCover.Ide.Core.EvaluationTracker.Model.Interface
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class FakeEvaluationTrackerFacade : IEvaluationTrackerFacade
  {
    public void FireEntityUsedSignal()
    {
        
    }
  }
}
