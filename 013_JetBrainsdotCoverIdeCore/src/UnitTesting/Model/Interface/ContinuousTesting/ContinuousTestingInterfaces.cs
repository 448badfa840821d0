/*
 * Declares the continuous testing settings, modes, trigger arguments and component contracts, with
 * a few small solution components that implement them. The stored mode is a number equal to the id
 * of one of the ContinuousTestingMode objects (1, 2 or 3). A trigger fires event args that say
 * whether a build comes before the run, and a suspender can hold triggers off. The own-builds
 * registry records the build requests continuous testing starts. The cover routine takes the
 * session's elements that the coverage tracker does not report as covered, and launches them under
 * the "Cover" host provider with a changed-files-only build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using WellKnownRootKeys = JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting.Settings
{
  /// <summary>
  /// The values are explicit and equal the ids of the DotCoverContinuousTestingModes objects;
  /// renumbering them would change what an already stored setting means.
  /// </summary>
  public enum ContinuousTestingModeSetting
  {
    RunAll = 1,
    RunNewAndOutdated = 2,
    CoverNewAndOutdated = 3
  }

  [SettingsKey(typeof(WellKnownRootKeys.EnvironmentSettings), "ContinuousTestingSettings")]
  public class ContinuousTestingSettings
  {
    /// <summary>
    /// Defaults to CoverNewAndOutdated (3) when nothing is stored.
    /// </summary>
    [SettingsEntry(ContinuousTestingModeSetting.CoverNewAndOutdated, "ContinuousTestingMode")]
    public readonly ContinuousTestingModeSetting ContinuousTestingMode;
    /// <summary>
    /// Each static expression names its entry for typed settings reads and writes, the way
    /// FilterSettingsAccessor uses the expression of its own settings class.
    /// </summary>
    public static readonly Expression<Func<ContinuousTestingSettings, ContinuousTestingModeSetting>> ContinuousTestingModeExpression = s => s.ContinuousTestingMode;

    /// <summary>
    /// Off by default.
    /// </summary>
    [SettingsEntry(false, "TriggerOnBuild")]
    public readonly bool TriggerOnBuild;
    public static readonly Expression<Func<ContinuousTestingSettings, bool>> TriggerOnBuildExpression = s => s.TriggerOnBuild;

    /// <summary>
    /// On by default.
    /// </summary>
    [SettingsEntry(true, "CoverTestsWithoutCoverageInfo")]
    public readonly bool CoverTestsWithoutCoverageInfo;
    public static readonly Expression<Func<ContinuousTestingSettings, bool>> CoverTestsWithoutCoverageInfoExpression = s => s.CoverTestsWithoutCoverageInfo;
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting
{
  /// <summary>
  /// Ids 1, 2 and 3 equal the values of ContinuousTestingModeSetting; the text is the mode's
  /// display name.
  /// </summary>
  public static class DotCoverContinuousTestingModes
  {
    public static readonly ContinuousTestingMode RunAll = new ContinuousTestingMode(1, "Run all tests");
    public static readonly ContinuousTestingMode RunNewAndOutdated = new ContinuousTestingMode(2, "Run new and outdated tests");
    public static readonly ContinuousTestingMode CoverNewAndOutdated = new ContinuousTestingMode(3, "Cover new and outdated tests");
  }

  /// <summary>
  /// The kind of trigger that fired, carried in ContinuousTestingTriggerEventArgs.Type.
  /// </summary>
  public enum ContinuousTestingTriggerType
  {
    OnBuild,
    OnSave,
    Explicit
  }

  public class ContinuousTestingTriggerEventArgs
  {
    /// <summary>
    /// Private, so instances come only from WithBuild and WithoutBuild, and the factory called
    /// fixes BuildNeeded.
    /// </summary>
    private ContinuousTestingTriggerEventArgs(ContinuousTestingTriggerType type, bool buildNeeded)
    {
      Type = type;
      BuildNeeded = buildNeeded;
    }

    public ContinuousTestingTriggerType Type { get; }
    /// <summary>The analysis builds the solution first.</summary>
    public bool BuildNeeded { get; }
    /// <summary>
    /// For example, WithBuild(OnSave) gives Type OnSave with BuildNeeded true, and
    /// WithoutBuild(OnSave) gives the same type with false.
    /// </summary>
    public static ContinuousTestingTriggerEventArgs WithBuild(ContinuousTestingTriggerType type) => new ContinuousTestingTriggerEventArgs(type, true);
    public static ContinuousTestingTriggerEventArgs WithoutBuild(ContinuousTestingTriggerType type) => new ContinuousTestingTriggerEventArgs(type, false);
  }

  public interface IContinuousTestingTrigger
  {
    /// <summary>
    /// Each firing carries the trigger type and whether a build is needed.
    /// </summary>
    ISignal<ContinuousTestingTriggerEventArgs> Fired { get; }
  }

  public interface IContinuousTestingExplicitTrigger
  {
    bool IsAvailable();
    void Fire();
  }

  public interface IContinuousTestingTriggerSuspender
  {
    bool IsSuspended();
  }

  /// <summary>Nothing in this program suspends the triggers.</summary>
  [SolutionComponent]
  public class ContinuousTestingTriggerSuspender : IContinuousTestingTriggerSuspender
  {
    public bool IsSuspended() => false;
  }

  public interface IContinuousTestingController
  {
    /// <summary>
    /// The session continuous testing currently works on, as an observable property.
    /// </summary>
    IProperty<IUnitTestSession> ContinuousTestingSession { get; }
    void Enable(bool showSession = false);
    void Disable();
    void SetTests(IUnitTestSession session, UnitTestElements elements, bool enableContinuousTesting = false);
    void AppendTests(IUnitTestSession session, UnitTestElements elements, bool enableContinuousTesting = false);
  }

  /// <summary>The builds continuous testing starts itself.</summary>
  public interface IContinuousTestingOwnBuildsRegistry
  {
    void Register(SolutionBuilderRequest request);
    bool IsOwnBuild(SolutionBuilderRequest request);
  }

  [SolutionComponent]
  internal class ContinuousTestingOwnBuildsRegistry : IContinuousTestingOwnBuildsRegistry
  {
    /// <summary>
    /// Both methods lock on the set itself, so registering and checking may run on different
    /// threads. Matching uses the request's equality, and registering the same request twice keeps
    /// one entry.
    /// </summary>
    private readonly HashSet<SolutionBuilderRequest> myRequests = new HashSet<SolutionBuilderRequest>();
    public void Register(SolutionBuilderRequest request) { lock (myRequests) myRequests.Add(request); }
    /// <summary>
    /// True only for a request equal to one registered earlier; a request never registered gives
    /// false.
    /// </summary>
    public bool IsOwnBuild(SolutionBuilderRequest request) { lock (myRequests) return myRequests.Contains(request); }
  }

  /// <summary>Adds projects to the build that continuous testing starts for a session.</summary>
  public interface IContinuousTestingBuildHelper
  {
    IEnumerable<IProject> GetAdditionalProjects(IUnitTestSession session);
  }

  public interface IContinuousTestingSettings
  {
    IProperty<bool> CoverTestsWithoutCoverageInfo { get; }
  }

  public interface ICoverTestsWithMissingCoverageInfoRoutine
  {
    void Execute(IUnitTestSession session);
  }

  /// <summary>Covers the tests of the session that the solution's coverage data does not know yet.</summary>
  [SolutionComponent]
  internal class CoverTestsWithMissingCoverageInfoRoutine : ICoverTestsWithMissingCoverageInfoRoutine
  {
    private readonly UnitTestLaunchManager myLaunchManager;
    private readonly ISolutionCoverageMissingCoverageInfoTracker myMissingCoverageInfoTracker;

    public CoverTestsWithMissingCoverageInfoRoutine(UnitTestLaunchManager launchManager, ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker)
    {
      myLaunchManager = launchManager;
      myMissingCoverageInfoTracker = missingCoverageInfoTracker;
    }

    public void Execute(IUnitTestSession session)
    {
      // Every element of the session is checked, not only tests. ToList runs the query once,
      // before the launch.
      var missing = session.Elements.Where(element => !myMissingCoverageInfoTracker.IsCovered(element)).ToList();
      // Launches only the missing elements, under the host provider named "Cover", and builds
      // changed files only. An empty list is passed on as well.
      myLaunchManager.BuildAndRunSession(session, new UnitTestElements(TestElementCriterion.From(missing)), UnitTestHost.Instance.GetProvider("Cover"), BuildPolicy.ChangedFilesOnly);
    }
  }
}
