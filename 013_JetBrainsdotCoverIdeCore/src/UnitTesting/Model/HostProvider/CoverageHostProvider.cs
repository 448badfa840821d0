/*
 * Provides a unit-test host that runs tests under coverage, and the class also serves as its own
 * host descriptor. The constructor stores shell-level services, most of them wrapped lazily. The
 * availability checks decide whether a given test element may use this host. CreateHostController,
 * called for each launch, takes components from the launch's solution and combines them with the
 * stored services into a CoverageTaskRunnerHostController. The descriptor properties supply the
 * identifier, priority, icon and display text.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Diagnostics;
using JetBrains.dotCover.ClientCore.ProfilerLauncher.Model.Interface;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.DataAccess.SnapshotCore.Dal.Interface;
using JetBrains.dotCover.Ide.Core.EvaluationTracker.Model.Interface;
using JetBrains.dotCover.Ide.Core.Resources;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.HostProvider;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Interactive.Core.Resources;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Profiler;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.UI.Icons;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Strings = JetBrains.dotCover.Ide.Core.Resources.Strings;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.HostProvider
{
  [UnitTestHostProvider(Instantiation.DemandAnyThreadUnsafe)]
  [UnitTestHostProviderDescriptor(Instantiation.DemandAnyThreadUnsafe)]
  public class CoverageHostProvider : IHostProvider, IHostProviderDescriptor
  {
    /// <summary>
    /// The lazy wrappers are not resolved until CreateHostController reads their Value, so these
    /// services are created only when a coverage launch actually happens.
    /// </summary>
    [NotNull]
    private readonly ILazy<IWorkspaceFactory> myWorkspaceFactory;

    [NotNull]
    private readonly ILazy<IConfigurationFactory> myConfigurationFactory;

    [NotNull]
    private readonly ILazy<IRawConfigurationConverter> myRawConfigurationConverter;

    [NotNull]
    private readonly ILazy<IConfiguratorFacade> myConfiguratorFacade;

    [NotNull]
    private readonly ILazy<IEvaluationTrackerFacade> myEvaluationTrackerFacade;

    /// <summary>
    /// Held directly rather than lazily; each launch binds it to that launch's solution context.
    /// </summary>
    [NotNull]
    private readonly ISettingsStore mySettingsStore;

    [NotNull]
    private readonly ILazy<ICoverageSnapshotManager> myCoverageSnapshotManager;

    [NotNull]
    private readonly ILazy<IHostManager> myHostManager;

    [NotNull]
    private readonly IThreading myThreading;

    public CoverageHostProvider(
      [NotNull] ILazy<IWorkspaceFactory> workspaceFactory,
      [NotNull] ILazy<IConfigurationFactory> configurationFactory,
      [NotNull] ILazy<IRawConfigurationConverter> rawConfigurationConverter,
      [NotNull] ILazy<IConfiguratorFacade> configuratorFacade,
      [NotNull] ILazy<IEvaluationTrackerFacade> evaluationTrackerFacade,
      [NotNull] ISettingsStore settingsStore,
      [NotNull] ILazy<ICoverageSnapshotManager> coverageSnapshotManager,
      [NotNull] ILazy<IHostManager> hostManager,
      [NotNull] IThreading threading)
    {
      // Each dependency is asserted non-null and stored, so a missing dependency fails at
      // construction rather than during a test launch.
      myWorkspaceFactory = Assertion.NotNull(workspaceFactory, "workspaceFactory");
      myConfigurationFactory = Assertion.NotNull(configurationFactory, "configurationFactory");
      myRawConfigurationConverter = Assertion.NotNull(rawConfigurationConverter, "rawConfigurationConverter");
      myConfiguratorFacade = Assertion.NotNull(configuratorFacade, "configuratorFacade");
      myEvaluationTrackerFacade = Assertion.NotNull(evaluationTrackerFacade, "evaluationTrackerFacade");
      mySettingsStore = Assertion.NotNull(settingsStore, "settingsStore");
      myCoverageSnapshotManager = Assertion.NotNull(coverageSnapshotManager, "coverageSnapshotManager");
      myHostManager = Assertion.NotNull(hostManager, "hostManager");
      myThreading = Assertion.NotNull(threading, "threading");
    }

    /// <summary>
    /// The base check always reports Available; the element overload consults it first, so an
    /// override here can disable the host for every element.
    /// </summary>
    public virtual HostProviderAvailability GetAvailability()
    {
      return HostProviderAvailability.Available;
    }

    /// <summary>
    /// The checks run in a fixed order: the base availability, then a null element (Available
    /// without further checks), then the element's own provider, then the platform. For example,
    /// off Windows a netcoreapp1.1 element has Major 1 and is rejected, a netcoreapp2.0 element is
    /// accepted, and a .NET Framework element skips the version test entirely.
    /// </summary>
    public virtual HostProviderAvailability GetAvailability(IUnitTestElement element)
    {
      HostProviderAvailability defaultAvailability = GetAvailability();

      if (defaultAvailability != HostProviderAvailability.Available)
        return defaultAvailability;

      if (element == null)
        return HostProviderAvailability.Available;

      // The element's test provider decides, from the element's project and target framework,
      // whether it accepts this host at all.
      if (!element.Provider.IsSupported(this, element.Project, element.TargetFrameworkId))
        return HostProviderAvailability.NotAvailable;

      // Assume that on Windows hosts support everything
      if (PlatformUtil.IsRunningUnderWindows)
        return HostProviderAvailability.Available;

      // On Mono only .NET Core 2.0+ is supported
      if (!element.TargetFrameworkId.IsNetFramework)
        if (!element.TargetFrameworkId.IsNetCoreApp || element.TargetFrameworkId.Version.Major <= 1)
          return HostProviderAvailability.NotAvailable;

      return HostProviderAvailability.Available;
    }

    /// <summary>
    /// Returning false means this host never asks for the pre-launch build to be skipped.
    /// </summary>
    public bool SuppressBuild()
    {
      return false;
    }

    public ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch)
    {
      ISolution solution = launch.Solution;
      // The coverage browser is activated for the launch before the controller exists, so it is
      // already in place when the run starts.
      solution.GetComponent<ISolutionCoverageBrowserActivator>().ActivateOnUnitTestLaunchStarted(launch, true);
      // The controller receives this provider's ID, the solution-scoped components resolved here,
      // and the lazy services resolved at this point. It also receives a transient settings
      // context bound to the solution's data context, so it reads settings as they apply to this
      // solution.
      return new CoverageTaskRunnerHostController(
        ID,
        Logger.GetLogger("CoverageHostController"),
        launch,
        solution.GetComponent<IUnitTestingFiltersProvider>(),
        solution.GetComponent<ISolutionCoverageWorkspaceController>(),
        solution.GetComponent<ISolutionCoverageEvents>(),
        solution.GetComponent<ISolutionCoverageThreading>(),
        solution.GetComponent<IUnitTestSessionNotificationSinksRegistry>(),
        solution.GetComponent<IUnitTestSessionSnapshotGroupsInfoProvider>(),
        myWorkspaceFactory.Value,
        myEvaluationTrackerFacade.Value,
        myConfigurationFactory.Value,
        myRawConfigurationConverter.Value,
        myConfiguratorFacade.Value,
        mySettingsStore.BindToContextTransient(
          ContextRange.Smart(solution.ToDataContext()), BindToContextFlags.Normal),
        solution.GetComponent<ICoverageHostControllerDebugModeOptions>(),
        myCoverageSnapshotManager.Value,
        solution.GetComponent<ISolutionProcessStartInfoPatcher>(),
        myHostManager.Value,
        myThreading,
        solution.GetComponent<IDotCoverStatistics>()
      );
    }

    /// <summary>
    /// The fixed identifier "Cover" is both the descriptor's ID and the first argument of every
    /// controller this provider creates.
    /// </summary>
    public string ID
    {
      get
      {
        return "Cover";
      }
    }

    /// <summary>
    /// The descriptor and the provider are the same object.
    /// </summary>
    public IHostProvider Provider
    {
      get
      {
        return this;
      }
    }

    public int Priority
    {
      get
      {
        return -1;
      }
    }

    public IconId Icon
    {
      get
      {
        return DotCoverThemedIcons.UnitTestingCover.Id;
      }
    }

    /// <summary>
    /// Both display strings come from the resource class aliased as Strings.
    /// </summary>
    public string Format
    {
      get
      {
        return Strings.Cover__Text;
      }
    }

    public string ShortText
    {
      get
      {
        return Strings.Cover_Text;
      }
    }
  }
}
