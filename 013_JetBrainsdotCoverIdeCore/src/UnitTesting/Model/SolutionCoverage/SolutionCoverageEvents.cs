/*
 * Holds one per-solution CoverageStarted signal, created on demand, through which components
 * announce and observe the start of solution coverage.
 */
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.SolutionCoverage
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class SolutionCoverageEvents : ISolutionCoverageEvents
  {
    public ISignal<CoverageStartArgs> CoverageStarted { get; } = new Signal<CoverageStartArgs>(nameof(SolutionCoverageEvents) + "." + nameof(CoverageStarted));
  }
}
