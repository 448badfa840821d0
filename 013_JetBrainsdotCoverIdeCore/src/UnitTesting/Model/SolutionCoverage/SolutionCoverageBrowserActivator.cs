/*
 * Decides whether to request the solution coverage window when a unit test launch starts, and
 * raises ActivationRequested once that launch reaches its executing stage. The activation type
 * comes from application-wide settings: it is read at construction and read again on every change
 * of that setting for the component's lifetime. With Never no request is made; with FirstTime it
 * is skipped when the missing-coverage tracker already reports coverage info; any other type
 * schedules the request.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Ide.Core.SolutionCoverage.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.Util;
using JetBrains.Util.Logging;

// ReSharper disable HeapView.DelegateAllocation

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.SolutionCoverage
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  internal class SolutionCoverageBrowserActivator : ISolutionCoverageBrowserActivator
  {
    [NotNull] private readonly ISolutionCoverageMissingCoverageInfoTracker myMissingCoverageInfoTracker;
    [NotNull] private readonly IThreading myThreading;
    [NotNull] private readonly ILogger myLogger = Logger.GetLogger<SolutionCoverageBrowserActivator>();
    /// <summary>
    /// Cached setting value, written by the settings-change callback and read on each launch.
    /// </summary>
    private SolutionBrowserActivationType myBrowserActivationType;

    public SolutionCoverageBrowserActivator(Lifetime lifetime,
      [NotNull] ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker,
      [NotNull] ISettingsStore settingsStore,
      [NotNull] IThreading threading)
    {
      myMissingCoverageInfoTracker = Assertion.NotNull(missingCoverageInfoTracker, nameof(missingCoverageInfoTracker));
      myThreading = Assertion.NotNull(threading, nameof(threading));
      // The subscription ends with the component lifetime; the callback reads the whole value
      // again instead of using change arguments.
      Assertion.NotNull(settingsStore, nameof(settingsStore)).AdviseChange(lifetime, settingsStore.Schema.GetEntry(SolutionCoverageSettings.CoverageBrowserActivationTypeExpression), () => UpdateActivateionType(settingsStore));
      // Reads the current value once so the field is set from construction on, not only after a
      // first change.
      UpdateActivateionType(settingsStore);

      ActivationRequested = new Signal<SolutionCoverageBrowserActivationArgs>(nameof(SolutionCoverageBrowserActivator) + "." + nameof(ActivationRequested));
    }

    public ISignal<SolutionCoverageBrowserActivationArgs> ActivationRequested { get; }

    public void ActivateOnUnitTestLaunchStarted(IUnitTestLaunch launch, bool shouldFocus)
    {
      if (myBrowserActivationType == SolutionBrowserActivationType.Never)
      {
        myLogger.Trace($"Don't need to auto-show unit tests coverage window. Activation type: {myBrowserActivationType}");
        return;
      }

      var coverageInfoExists = myMissingCoverageInfoTracker.CoverageInfoExists.Value;
      // Example: with FirstTime and CoverageInfoExists true, this returns; with it false, the
      // request is scheduled below.
      if (myBrowserActivationType == SolutionBrowserActivationType.FirstTime && myMissingCoverageInfoTracker.CoverageInfoExists.Value)
      {
        myLogger.Trace($"Don't need to auto-show unit tests coverage window. Activation type: {myBrowserActivationType}, Coverage info exist: {coverageInfoExists}");
        return;
      }

      // The handler is tied to the launch lifetime, so a launch that ends before reaching
      // Executing never requests the window; the fire itself is handed to ExecuteOrQueue.
      launch.StageStatus.When(launch.Lifetime, UnitTestLaunchStageStatus.Executing, _ => myThreading.ExecuteOrQueue(nameof(SolutionCoverageBrowserActivator), () =>
      {
        myLogger.Trace($"Requestr to show unit tests coverage window, need focus: {shouldFocus}");
        ActivationRequested.Fire(new SolutionCoverageBrowserActivationArgs(shouldFocus));
      }));
    }

    private void UpdateActivateionType([NotNull] ISettingsStore settingsStore)
    {
      // Only the application-wide context is read, so solution-level overrides of this setting are
      // not seen here.
      myBrowserActivationType = settingsStore.BindToContextTransient(ContextRange.ApplicationWide).GetValue(SolutionCoverageSettings.CoverageBrowserActivationTypeExpression);
    }
  }
}
