/*
 * Supplies an inert continuous-testing maintainer. Each property is a fresh Property named from
 * the class and property names and starts at its type's default or at an Empty value. Nothing in
 * the class ever changes these values, and both methods finish without doing any work.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter
{
  /// <summary>
  /// Default (NOP) implementation
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe), UsedImplicitly]
  internal class DefaultContinuousTestingMaintainer : IContinuousTestingMaintainer
  {
    public IProperty<bool> Enable { get; } = new Property<bool>(nameof(DefaultContinuousTestingMaintainer) + "." + nameof(Enable));

    public IProperty<FailedTestsState> TestsState { get; } = new Property<FailedTestsState>(
      nameof(DefaultContinuousTestingMaintainer) + "." + nameof(TestsState),
      FailedTestsState.Empty);

    public IProperty<RunResult> LastRun { get; } =
      new Property<RunResult>(nameof(DefaultContinuousTestingMaintainer) + "." + nameof(LastRun), RunResult.Empty);

    public IProperty<int> AffectedTests { get; } = new Property<int>(nameof(DefaultContinuousTestingMaintainer) + "." + nameof(AffectedTests));

    public IProperty<bool> IsTestsRunning { get; } = new Property<bool>(nameof(DefaultContinuousTestingMaintainer) + "." + nameof(IsTestsRunning));

    /// <summary>
    /// Returning false lets callers that chain navigations, such as the indicator view model's
    /// NavigateToNextIssue, report that nothing was navigated.
    /// </summary>
    public bool NavigateToNextFailedTest()
    {
      return false;
    }

    public Task OpenContinuousTestingSession()
    {
      // Returns an already completed task, so callers that await it continue at once.
      return Task.CompletedTask;
    }
  }
}
