/*
 * Fires a continuous-testing trigger whenever a build starts that was not requested by continuous
 * testing itself or by the unit-test solution builder. It listens only while the application-wide
 * TriggerOnBuild setting is true. The subscription to the builder's running request lives in the
 * setting's true-lifetime, so turning the setting off unsubscribes it. The suspender can veto each
 * firing, and every firing shares one static event-args instance.
 */
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.Wiring;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.Triggers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class ContinuousTestingBuildTrigger : IContinuousTestingTrigger
  {
    public ContinuousTestingBuildTrigger(
      Lifetime lifetime,
      IContinuousTestingTriggerSuspender suspender,
      ISolutionBuilder solutionBuilder,
      IContinuousTestingOwnBuildsRegistry continuousTestingOwnBuildsRegistry,
      IUnitTestSolutionBuilder unitTestSolutionBuilder,
      ISettingsStore settingsStore)
    {
      mySuspender = suspender.NotNull(nameof(suspender));
      myLogger = JetBrains.Util.Logging.Logger.GetLogger<ContinuousTestingBuildTrigger>();
      // The signal reports through this class's logger.
      Fired = new Signal<ContinuousTestingTriggerEventArgs>(nameof(ContinuousTestingBuildTrigger) + "." + nameof(Fired), myLogger);

      settingsStore
        .BindToContextLive(lifetime, ContextRange.ApplicationWide)
        .GetValueProperty(lifetime, ContinuousTestingSettings.TriggerOnBuildExpression)
        .WhenTrue(lifetime, triggerLifetime => solutionBuilder.RunningRequest.Change.Advise_NoAcknowledgement(triggerLifetime, args =>
        {
          // A null new value means no request is running, so there is nothing to react to.
          if (args.New == null)
            return;

          // Requests whose session target is not building are ignored.
          if (!args.New.BuildSessionTarget.IsBuilding())
            return;

          // Builds started by continuous testing or by the unit-test runner are skipped, so a test
          // run does not trigger itself again.
          if (continuousTestingOwnBuildsRegistry.IsOwnBuild(args.New) || unitTestSolutionBuilder.IsOwnBuild(args.New))
            return;

          OnBuildStarted();
        }));
    }

    public ISignal<ContinuousTestingTriggerEventArgs> Fired { get; }

    private void OnBuildStarted()
    {
      if (mySuspender.IsSuspended())
      {
        myLogger.Verbose("Build event detected, but trigger is suspended now");
        return;
      }

      Fired.Fire(EventArgs);
    }

    /// <summary>
    /// Created with WithoutBuild and the OnBuild type, unlike the explicit trigger, which uses
    /// WithBuild.
    /// </summary>
    private static readonly ContinuousTestingTriggerEventArgs EventArgs =
      ContinuousTestingTriggerEventArgs.WithoutBuild(ContinuousTestingTriggerType.OnBuild);

    private readonly ILogger myLogger;
    private readonly IContinuousTestingTriggerSuspender mySuspender;
  }
}
