/*
 * Decides whether a continuous-testing session must first be run under coverage because its
 * coverage data is missing. If so, it aborts any running launch and schedules the cover routine
 * for the moment the session turns idle. A true result tells the caller that this start has been
 * taken over; false means the normal start should proceed.
 */
using JetBrains.DataFlow;
using JetBrains.ProjectModel;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting
{
  [SolutionComponent]
  public class ContinuousTestingStartAssistant
  {
    public ContinuousTestingStartAssistant(
      ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker,
      ICoverTestsWithMissingCoverageInfoRoutine coverTestsWithMissingCoverageInfoRoutine,
      IContinuousTestingSettings settings)
    {
      myMissingCoverageInfoTracker = missingCoverageInfoTracker;
      myCoverTestsWithMissingCoverageInfoRoutine = coverTestsWithMissingCoverageInfoRoutine;
      mySettings = settings;
    }

    public bool CoverSessionIfCoverageInfoIsMissing(IUnitTestSession ctSession)
    {
      var ctsMode = ctSession.ContinuousTestingMode.GetValue();
      // RunAll mode never takes the cover-first path.
      if (ctsMode == DotCoverContinuousTestingModes.RunAll)
        return false;

      var coverTestsWithoutCoverageInfo = mySettings.CoverTestsWithoutCoverageInfo.GetValue();
      // In RunNewAndOutdated mode the cover-first path also needs the setting to be on; other
      // modes ignore the setting.
      if (ctsMode == DotCoverContinuousTestingModes.RunNewAndOutdated && !coverTestsWithoutCoverageInfo)
        return false;

      if (myMissingCoverageInfoTracker.IsSessionCovered(ctSession))
        return false;

      // A busy session is aborted so that it becomes idle and the scheduled routine can run.
      if (!ctSession.IsIdle.Value)
      {
        var launch = ctSession.Launch.Value;
        launch?.Abort();
      }

      // The routine runs once, on IsIdle becoming true, and only while the session's lifetime is
      // alive.
      ctSession.IsIdle.WhenTrueOnce(ctSession.Lifetime, () =>
      {
        myCoverTestsWithMissingCoverageInfoRoutine.Execute(ctSession);
      });
      return true;
    }

    private readonly ISolutionCoverageMissingCoverageInfoTracker myMissingCoverageInfoTracker;
    private readonly ICoverTestsWithMissingCoverageInfoRoutine myCoverTestsWithMissingCoverageInfoRoutine;
    private readonly IContinuousTestingSettings mySettings;
  }
}
