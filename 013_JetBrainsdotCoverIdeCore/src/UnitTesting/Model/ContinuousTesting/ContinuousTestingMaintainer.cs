/*
 * Follows the continuous testing session's launches and turns them into observable properties.
 * Subscriptions exist only while Enable is true and a session is present. The start and end of
 * each launch update IsTestsRunning. Each end reads the session's outcomes into two places: a set
 * of failed tests kept across launches, and a summary of that run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting
{
  /// <summary>
  /// While enabled, follows the launches of the continuous testing session: tests run while the
  /// session has a launch, and when a launch ends the run's result is read from the session's
  /// outcomes (a launch aborted after a failed build counts as a failed build).
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class ContinuousTestingMaintainer : IHideImplementation<DefaultContinuousTestingMaintainer>, IContinuousTestingMaintainer
  {
    /// <summary>
    /// Ids of tests whose latest read outcome was Failed. A test stays here across launches until a
    /// later launch finds it with another outcome.
    /// </summary>
    private readonly ISet<Int32<IUnitTestElement>> myFailedTests = new HashSet<Int32<IUnitTestElement>>();
    private readonly IContinuousTestingController myController;
    private readonly IUnitTestingFacade myUnitTestingFacade;
    private readonly ISolutionBuilderMaintainer mySolutionBuilderMaintainer;

    public ContinuousTestingMaintainer(Lifetime lifetime, [NotNull] IContinuousTestingController controller, [NotNull] IUnitTestingFacade unitTestingFacade,
      [NotNull] ISolutionBuilderMaintainer solutionBuilderMaintainer)
    {
      myController = controller;
      myUnitTestingFacade = unitTestingFacade;
      mySolutionBuilderMaintainer = solutionBuilderMaintainer;
      // Each lifetime nests in the one before it, so turning Enable off or losing the session ends
      // the subscription to launches.
      Enable.WhenTrue(lifetime, enableLifetime => controller.ContinuousTestingSession.WhenNotNull(enableLifetime, (ctLifetime, session) =>
        session.Launch.Change.Advise(ctLifetime, args =>
        {
          IsTestsRunning.SetValue(args.New != null);
          // Only the change from a launch to none counts as a finish. Switching straight from one
          // launch to another reports nothing for the old one.
          if (args.New == null && args.Old != null)
            OnLaunchFinished(session, args.Old);
        })));
    }

    public IProperty<bool> Enable { get; } = new Property<bool>(nameof(ContinuousTestingMaintainer) + "." + nameof(Enable));
    public IProperty<FailedTestsState> TestsState { get; } = new Property<FailedTestsState>(nameof(ContinuousTestingMaintainer) + "." + nameof(TestsState), FailedTestsState.Empty);
    public IProperty<RunResult> LastRun { get; } = new Property<RunResult>(nameof(ContinuousTestingMaintainer) + "." + nameof(LastRun), RunResult.Empty);
    public IProperty<int> AffectedTests { get; } = new Property<int>(nameof(ContinuousTestingMaintainer) + "." + nameof(AffectedTests));
    public IProperty<bool> IsTestsRunning { get; } = new Property<bool>(nameof(ContinuousTestingMaintainer) + "." + nameof(IsTestsRunning));

    /// <summary>The editor's navigation is the front end's: nothing to navigate to here.</summary>
    public bool NavigateToNextFailedTest() => false;

    public Task OpenContinuousTestingSession()
    {
      var session = myController.ContinuousTestingSession.Value;
      // Without a session there is nothing to open, and the returned task is still completed.
      if (session != null)
        myUnitTestingFacade.SessionManager.OpenSession(session, true);
      return Task.CompletedTask;
    }

    private void OnLaunchFinished(IUnitTestSession session, IUnitTestLaunch launch)
    {
      // Only elements of test kind are read, so other kinds of element add no outcomes.
      var outcomes = session.Elements.Where(e => e.IsOfKind(UnitTestElementKind.Test))
        .Select(e => (e.Id, Outcome: myUnitTestingFacade.ResultManager.GetResult(session, e.Id))).ToList();
      // The lock guards the set, since this component is created for use from any thread. Each add
      // or remove is given a callback that publishes the set's count as TestsState.
      lock (myFailedTests)
        foreach (var (id, outcome) in outcomes)
          if (outcome == UnitTestResultOutcome.Failed)
            myFailedTests.Add(id, () => TestsState.SetValue(new FailedTestsState(myFailedTests.Count)));
          else
            myFailedTests.Remove(id, () => TestsState.SetValue(new FailedTestsState(myFailedTests.Count)));
      // A failed build needs both an aborted launch and a builder state with errors. An aborted
      // launch with 2 errors counts. An aborted launch with no state compares null and does not.
      var buildFailed = launch.Status.Value.Has(UnitTestLaunchStatus.Aborted) && mySolutionBuilderMaintainer.State.Value?.NavigatableErrorCount > 0;
      // Outcomes other than Failed and Success are counted in neither total.
      LastRun.SetValue(new RunResult(buildFailed, outcomes.Count(o => o.Outcome == UnitTestResultOutcome.Failed), outcomes.Count(o => o.Outcome == UnitTestResultOutcome.Success)));
    }
  }
}
