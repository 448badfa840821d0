/*
 * Wraps a test host provider so that a continuous testing launch is tied to building. Before the
 * wrapped provider starts the launch, this one either builds the session's projects itself or
 * watches the build already running and aborts the launch when a project fails. Helpers attached
 * to each launch report tests that ran while their projects were being edited. They also hold the
 * launch's finishing stage until pending coverage work has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build.OnBuild;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.OutdatedTestsDetection;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider
{
  /// <summary>
  /// Runs a continuous testing analysis through the run or cover host: builds first when the
  /// trigger asks for it, else follows the build that triggered it (a failed build aborts the
  /// launch), and tracks the launch's outcome.
  /// </summary>
  internal class ContinuousTestingHostProvider : IHostProvider
  {
    /// <summary>
    /// The provider that does the actual hosting; identity and availability are its own.
    /// </summary>
    private readonly IHostProvider myInner;
    private readonly BuildStarter myBuildStarter;
    private readonly OutputUpdater myOutputUpdater;
    private readonly OutdatedTestsDetector myOutdatedTestsDetector;
    private readonly bool myBuildNeeded;
    private readonly IDotCoverStatistics myStatistics;

    public ContinuousTestingHostProvider(IHostProvider inner, ISettingsStore settingsStore, BuildStarter buildStarter, OutputUpdater outputUpdater,
      OutdatedTestsDetector outdatedTestsDetector, bool buildNeeded, IDotCoverStatistics statistics)
    {
      myInner = inner;
      myBuildStarter = buildStarter;
      myOutputUpdater = outputUpdater;
      myOutdatedTestsDetector = outdatedTestsDetector;
      myBuildNeeded = buildNeeded;
      myStatistics = statistics;
    }

    public string ID => myInner.ID;
    public HostProviderAvailability GetAvailability() => myInner.GetAvailability();
    public HostProviderAvailability GetAvailability(IUnitTestElement element) => myInner.GetAvailability(element);
    /// <summary>
    /// Always true, because the builds this launch depends on are the ones CreateHostController
    /// starts or follows.
    /// </summary>
    public bool SuppressBuild() => true;

    /// <summary>
    /// Order matters. Building or watching comes first, so an abort happens before the helpers
    /// attach and before the wrapped controller is created. An aborted launch still gets that
    /// controller.
    /// </summary>
    public ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch)
    {
      myStatistics.DotCoverEngaged(StatsFeature.ContinuousTesting);
      // When a build is needed, a failed build aborts the launch and a good one lets it go on.
      // When none is needed, the launch follows whatever build is running.
      if (myBuildNeeded && !myBuildStarter.Build())
        launch.Abort();
      else if (!myBuildNeeded)
        myBuildStarter.AbortWhenRunningBuildFails(launch);
      myOutputUpdater.Attach(launch);
      // The outdated tests detector may be null, and then it is skipped.
      myOutdatedTestsDetector?.Attach(launch);
      return myInner.CreateHostController(launch);
    }
  }

  /// <summary>
  /// Tells in the launch's output which tests ran while their projects were still being edited.
  /// </summary>
  internal class OutputUpdater
  {
    private readonly IUnitTestSession mySession;
    private readonly SolutionDocumentChangesService myDocumentChangesService;

    public OutputUpdater(Lifetime lifetime, IUnitTestSession session, SolutionDocumentChangesService documentChangesService, IShellLocks locks, ILogger logger)
    {
      mySession = session;
      myDocumentChangesService = documentChangesService;
    }

    public void Attach(IUnitTestLaunch launch) =>
      launch.Lifetime.OnTermination(() =>
      {
        // Counts session elements, not only tests, whose project still has changing documents when
        // the launch ends. Elements without a project are left out. With 3 such elements, the
        // output gets one line naming 3.
        var changing = mySession.Elements.Count(e => e.Project != null && myDocumentChangesService.HasChanging(e.Project));
        if (changing > 0)
          launch.Output.Info($"{changing} tests ran while their projects were being changed");
      });
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build
{
  [SolutionComponent]
  public class BuildRequestInfoGetter
  {
    /// <summary>
    /// Success of one project's build, read from its Succeeded flag; AbortWhenRunningBuildFails
    /// asks through this.
    /// </summary>
    public bool GetSuccess(ProjectBuildRequest request) => request.Succeeded;
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build.OnBuild
{
  /// <summary>
  /// Builds the projects of the session's tests (and those the helpers add) before an analysis; the
  /// build is registered as continuous testing's own, so it triggers nothing.
  /// </summary>
  internal class BuildStarter
  {
    private readonly IUnitTestSession mySession;
    private readonly ISolutionBuilder mySolutionBuilder;
    private readonly IContinuousTestingOwnBuildsRegistry myOwnBuildsRegistry;
    private readonly IContinuousTestingBuildHelper[] myBuildHelpers;
    private readonly BuildRequestInfoGetter myRequestInfoGetter;

    public BuildStarter(Lifetime lifetime, ISolution solution, IUnitTestSession session, IUnitTestingFiltersProvider filtersProvider,
      ISolutionBuilder solutionBuilder, SolutionBuilderRequestAdvancedSettings advancedSettings, IContinuousTestingOwnBuildsRegistry ownBuildsRegistry,
      IContinuousTestingBuildHelper[] buildHelpers, ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker,
      ISettingsStore settingsStore, IShellLocks locks, ILogger logger)
    {
      mySession = session;
      mySolutionBuilder = solutionBuilder;
      myOwnBuildsRegistry = ownBuildsRegistry;
      myBuildHelpers = buildHelpers;
      myRequestInfoGetter = solution.GetComponent<BuildRequestInfoGetter>();
    }

    /// <summary>False when a project fails to build.</summary>
    public bool Build()
    {
      // The projects of all session elements plus the helpers' extra ones, with each project
      // listed once.
      var projects = mySession.Elements.Select(e => e.Project).Where(p => p != null)
        .Concat(myBuildHelpers.SelectMany(h => h.GetAdditionalProjects(mySession))).Distinct().ToList();
      var request = new SolutionBuilderRequest(BuildSessionTarget.Build, projects);
      // Registered before the build starts, so the registry already knows the request while it
      // runs.
      myOwnBuildsRegistry.Register(request);
      mySolutionBuilder.Build(request);
      // Read right after Build returns. An empty project list makes All true, so having nothing to
      // build counts as success.
      return request.Projects.All(p => p.Succeeded);
    }

    /// <summary>Aborts the launch when a project of the build running now, the one that triggered
    /// the launch, fails.</summary>
    public void AbortWhenRunningBuildFails(IUnitTestLaunch launch)
    {
      // Copies the running request's projects. With no build running, nothing is watched and the
      // launch is never aborted here.
      foreach (var project in mySolutionBuilder.RunningRequest.Value?.Projects.ToList() ?? new List<ProjectBuildRequest>())
        project.State.When(launch.Lifetime, state => state == BuildRunState.Completed, _ =>
        {
          // Any one failed project aborts the launch.
          if (!myRequestInfoGetter.GetSuccess(project))
            launch.Abort();
        });
    }
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build.OnSave { internal static class NamespaceMarker { } }

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.OutdatedTestsDetection
{
  /// <summary>
  /// Keeps the session busy until the coverage of its launch is merged, so the next analysis sees
  /// which tests that coverage leaves outdated.
  /// </summary>
  internal class OutdatedTestsDetector
  {
    private readonly ISolutionCoverageThreading mySolutionCoverageThreading;

    public OutdatedTestsDetector(ISolutionCoverageWorkspaceController workspaceController, ISolutionCoverageThreading solutionCoverageThreading, IShellLocks locks)
    {
      mySolutionCoverageThreading = solutionCoverageThreading;
    }

    /// <summary>
    /// When the launch reaches its finishing stage, queues an empty task on the cumulative snapshot
    /// scheduler and blocks until that scheduler has run it, which holds the finishing step until
    /// then.
    /// </summary>
    public void Attach(IUnitTestLaunch launch) =>
      launch.StageStatus.When(launch.Lifetime, UnitTestLaunchStageStatus.Finishing, _ =>
        Task.Factory.StartNew(() => { }, default, TaskCreationOptions.None, mySolutionCoverageThreading.CumulativeSnapshotTasksScheduler).Wait());
  }
}
