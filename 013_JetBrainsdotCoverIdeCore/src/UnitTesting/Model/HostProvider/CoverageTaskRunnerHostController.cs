/*
 * Runs unit tests under coverage profiling and merges the resulting coverage snapshots into the
 * solution's coverage workspace. The constructor starts binding the workspace and shows an
 * in-progress notification. AfterLaunchStartedCore builds one coverage configuration per launch
 * and stores it on the launch, so it must run before the per-process profile configuration
 * methods, which clone it. Profiler snapshot events collect snapshot files per run id, processing
 * starts as snapshots arrive or at run cleanup, and BeforeLaunchFinishedCore waits for every
 * processing task before the launch finishes. A shared cancelled-or-aborted flag stops further
 * snapshot processing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Application.Processes;
using JetBrains.Application.Progress;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Common.UnitTesting.HostController;
using JetBrains.Diagnostics;
using JetBrains.dotCover.ClientCore.ProfilerLauncher.Model;
using JetBrains.dotCover.ClientCore.ProfilerLauncher.Model.Interface;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Core;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.DataAccess.SnapshotCore.Dal.Interface;
using JetBrains.dotCover.Ide.Core.EvaluationTracker.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.HostProvider;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Interactive.Core.Filtering.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Settings.Model.Interface;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Shared.Logging;
using JetBrains.dotCover.Shared.Tasks;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.DataFlow;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProfilingInstance;
using JetBrains.Profiler;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Features.Base.Results.Handling;
using JetBrains.Profiler.Identities;
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Profile;
using JetBrains.Profiler.Snapshot.Interface.Storage;
using JetBrains.Profiler.Windows.Options;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Extensions;
using JetBrains.ReSharper.UnitTestFramework.Settings;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Threading.Tasks;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.HostProvider
{
  internal class CoverageTaskRunnerHostController : ProfilerTaskRunnerHostController, ILaunchCoverageConfigurationInfo
  {
    /// <summary>
    /// Launch data slot holding the coverage configuration built once per launch; the profile
    /// configuration methods read it with NotNull, so they depend on AfterLaunchStartedCore having
    /// stored it.
    /// </summary>
    private static readonly Key<ICoverageConfiguration> ourLaunchCoverageConfigurationKey = new Key<ICoverageConfiguration>("CoverageTaskRunnerHostController.LaunchCoverageConfiguration");
    /// <summary>
    /// Presence-only key: it is put on the launch when a configuration edit was requested, and
    /// CustomConfigurationRequired reports it.
    /// </summary>
    private static readonly Key<object> ourCoverageConfigurationWasEditedFlag = new Key<object>("CoverageTaskRunnerHostController.CoverageConfigurationWasEditedFlag");

    private readonly ISolutionCoverageWorkspaceController mySolutionCoverageWorkspaceController;
    private readonly ISolutionCoverageEvents mySolutionCoverageEvents;
    private readonly ISolutionCoverageThreading mySolutionCoverageThreading;
    private readonly IUnitTestSessionSnapshotGroupsInfoProvider mySnapshotGroupsInfoProvider;
    private readonly IWorkspaceFactory myWorkspaceFactory;
    private readonly IConfigurationFactory myConfigurationFactory;
    private readonly IRawConfigurationConverter myRawConfigurationConverter;
    private readonly IConfiguratorFacade myConfiguratorFacade;
    private readonly IThreading myThreading;
    private readonly IDotCoverStatistics myStatistics;
    private readonly IContextBoundSettingsStore mySolutionBoundSettingsStore;
    private readonly ICoverageHostControllerDebugModeOptions myDebugModeOptions;
    private readonly ICoverageSnapshotManager myCoverageSnapshotManager;
    private readonly IHostManager myHostManager;

    private readonly CoverageFilterSet myCoverageFilters;
    private readonly AttributeFilterSet myAttributeFilters;
    private readonly LaunchOutputWithPrefix myLaunchOutputWithPrefix;
    private readonly INotificationsSink mySessionNotificationsSink;
    /// <summary>
    /// Snapshot files received from the profiler, keyed by run id; all access goes through a lock
    /// on this map because profiler events and run cleanup can touch it concurrently.
    /// </summary>
    private readonly OneToListMap<string, FileSystemPath> mySnapshotsByRunId;
    /// <summary>
    /// Processing task per run id; an entry written at run cleanup replaces one started earlier for
    /// the same run, and BeforeLaunchFinishedCore waits on whatever entries remain.
    /// </summary>
    private readonly ConcurrentDictionary<string, Task> mySnapshotProcessingTasksByRunId;
    /// <summary>
    /// Captured once from the session's continuous-testing flag; when set, PrepareForRunCore skips
    /// the usage statistics calls.
    /// </summary>
    private readonly bool myCTLaunch;

    /// <summary>
    /// Set on the first cancel or abort and never reset, so later snapshots are deleted instead of
    /// processed and the warning is added only once.
    /// </summary>
    private bool myCoverageAnalysisCancelledOrAborted;

    public CoverageTaskRunnerHostController(
      string hostId,
      ILogger logger,
      IUnitTestLaunch launch,
      IFiltersProvider filtersProvider,
      ISolutionCoverageWorkspaceController solutionCoverageWorkspaceController,
      ISolutionCoverageEvents solutionCoverageEvents,
      ISolutionCoverageThreading solutionCoverageThreading,
      IUnitTestSessionNotificationSinksRegistry notificationSinksRegistry,
      IUnitTestSessionSnapshotGroupsInfoProvider snapshotGroupsInfoProvider,
      IWorkspaceFactory workspaceFactory,
      IEvaluationTrackerFacade evaluationTrackerFacade,
      IConfigurationFactory configurationFactory,
      IRawConfigurationConverter rawConfigurationConverter,
      IConfiguratorFacade configuratorFacade,
      IContextBoundSettingsStore solutionBoundSettingsStore,
      ICoverageHostControllerDebugModeOptions debugModeOptions,
      ICoverageSnapshotManager coverageSnapshotManager,
      IProcessStartInfoPatcher processStartInfoPatcher,
      IHostManager hostManager,
      IThreading threading,
      IDotCoverStatistics statistics)
      : base(logger, launch, processStartInfoPatcher, threading)
    {
      HostId = hostId;

      mySolutionCoverageWorkspaceController = solutionCoverageWorkspaceController;
      mySolutionCoverageEvents = solutionCoverageEvents;
      mySolutionCoverageThreading = solutionCoverageThreading;
      mySnapshotGroupsInfoProvider = snapshotGroupsInfoProvider;
      myWorkspaceFactory = workspaceFactory;
      myConfigurationFactory = configurationFactory;
      myRawConfigurationConverter = rawConfigurationConverter;
      myConfiguratorFacade = configuratorFacade;
      mySolutionBoundSettingsStore = solutionBoundSettingsStore;
      myDebugModeOptions = debugModeOptions;
      myCoverageSnapshotManager = coverageSnapshotManager;
      myHostManager = hostManager;
      myThreading = threading;
      myStatistics = statistics;
      myCTLaunch = launch.Session.ContinuousTestingIsOn.Value;
      myCoverageFilters = filtersProvider.GetCoverageFilters();
      myAttributeFilters = filtersProvider.GetAttributeFilters();
      myLaunchOutputWithPrefix = new LaunchOutputWithPrefix(Launch.Output);
      mySnapshotsByRunId = new OneToListMap<string, FileSystemPath>();
      mySnapshotProcessingTasksByRunId = new ConcurrentDictionary<string, Task>();

      myLaunchOutputWithPrefix.Verbose("Initializing external storage");
      // Binding starts at construction so the workspace is ready before snapshots arrive;
      // ProcessSnapshots binds again before each use.
      Task bindTask = mySolutionCoverageWorkspaceController.BindToWorkspaceAsync(myWorkspaceFactory);
      // Any outcome other than running to completion (fault or cancel) aborts the launch, since
      // snapshots could not be stored; the continuation is scheduled on the threading scheduler
      // and bound to the launch lifetime.
      bindTask.ContinueWith(
        _ => ForceAbortLaunch(),
        launch.Lifetime,
        TaskContinuationOptions.NotOnRanToCompletion,
        threading.Tasks.Scheduler);
      bindTask.ContinueWith(
        t => LogTaskResult("Initializing external storage", t),
        TaskContinuationOptions.ExecuteSynchronously);

      mySessionNotificationsSink = notificationSinksRegistry.GetOrCreateNotificationsSink(launch.Session);
      // Clears errors and warnings left in the session's sink by an earlier launch before this
      // launch adds its own.
      mySessionNotificationsSink.ClearErrorsAndWarnings();
      ScheduleAnalysisInProgressNotification();

      evaluationTrackerFacade.FireEntityUsedSignal();
    }

    public sealed override string HostId { get; }

    protected override ProfilerMode ProfilerMode => ProfilerMode.COVERAGE;

    public override IEnumerable<Type> GetSupplementaryContainerAttributeTypes() =>
      base.GetSupplementaryContainerAttributeTypes().Concat(typeof(CoverageTestLaunchComponentAttribute));

    protected override void CustomizeSettingsFor(IUnitTestLaunch launch, IUnitTestingSettings settings)
    {
      base.CustomizeSettingsFor(launch, settings);
      // Standard shadow copying is swapped for a custom, non-recursive mask that copies binaries,
      // configs, json and pdb files. The check reads the passed settings while the change is
      // written to launch.Settings.
      if (settings.TestRunner.ShadowCopy.Mode.Value == ShadowCopyOption.Standard)
      {
        launch.Settings.TestRunner.ShadowCopy.Mode.Value = ShadowCopyOption.Custom;
        launch.Settings.TestRunner.ShadowCopy.FileMask.Value = "*.dll|*.exe|*.config|*.json|*.pdb";
        launch.Settings.TestRunner.ShadowCopy.IsRecursive.Value = false;
      }
    }

    protected override async Task AfterLaunchStartedCore()
    {
      // Listeners learn about coverage start, including whether it is continuous testing, before
      // the configuration is built or edited.
      mySolutionCoverageEvents.CoverageStarted.Fire(new CoverageStartArgs(myCTLaunch));

      ICoverageConfiguration coverageConfiguration = CreateBaseCoverageConfiguration();
      var updatedCoverageConfiguration = await EditConfigurationIfRequested(coverageConfiguration).ConfigureAwait(false);

      // The edited configuration wins when present; otherwise the base one is stored, so the slot
      // is never left empty after this point.
      Launch.PutData(ourLaunchCoverageConfigurationKey, updatedCoverageConfiguration ?? coverageConfiguration);
      // A non-null result means an edit was requested, even when the editor returned nothing and
      // the base configuration came back unchanged.
      if (updatedCoverageConfiguration != null)
        Launch.PutKey(ourCoverageConfigurationWasEditedFlag);

      // The base startup runs only after the configuration is stored, since later profile
      // configuration requests read it from the launch.
      await base.AfterLaunchStartedCore().ConfigureAwait(false);
    }

    protected override Task PrepareForRunCore(IUnitTestRun run)
    {
      if (!myCTLaunch)
      {
        myStatistics.DotCoverEngaged(StatsFeature.UnitTestCoverage);
        myStatistics.UnitTestAnalysisStarted(UnitTestStatsUtil.ConvertToUnitTestingFramework(run.Provider.Name));
      }

      return base.PrepareForRunCore(run);
    }

    protected override async Task CleanupAfterRunCore(IUnitTestRun run)
    {
      await base.CleanupAfterRunCore(run).ConfigureAwait(false);

      List<FileSystemPath> snapshots;
      // The list is copied under the lock so snapshots arriving later cannot change what this
      // cleanup processes and deletes.
      lock (mySnapshotsByRunId)
        snapshots = mySnapshotsByRunId[run.Id].ToList();

      // No snapshot means there is nothing to process or delete.
      if (snapshots.Count == 0)
      {
        myLaunchOutputWithPrefix.Info($"No coverage snapshots were received in run {run.Id}");
        return;
      }

      // With one snapshot, OnProfilerSnapshotDone already started processing it. With two or more,
      // it started only for the first, and here the whole list for the run is processed together,
      // replacing the earlier task entry. Example: snapshots A and B give a task for [A] at A's
      // arrival and a task for [A, B] here.
      if (snapshots.Count > 1)
      {
        if (myCoverageAnalysisCancelledOrAborted)
          myLaunchOutputWithPrefix.Info($"Coverage snapshots processing aborted in run {run.Id}");
        else
          mySnapshotProcessingTasksByRunId[run.Id] = ProcessSnapshots(run, snapshots);
      }

      // Unless debug options keep intermediate data, the snapshot files are deleted after this
      // run's processing task ends in any state, or right away when the run has no task. Any
      // failure in the deletion continuation is logged.
      if (!myDebugModeOptions.KeepIntermediateData)
        (mySnapshotProcessingTasksByRunId.TryGetValue(run.Id, out var processingTask) ? processingTask : Task.CompletedTask)
          .ContinueWith(_ => snapshots.ForEach(f => myCoverageSnapshotManager.TryDelete(new FileSystemStorageDescriptor(f))),
            CancellationToken.None, TaskContinuationOptions.LongRunning, myThreading.Tasks.Scheduler)
          .LogOnFaulted(Logger, localOnly: false);
    }

    protected override void BeforeRunCancelled(IUnitTestRun run)
    {
      BeforeRunCancelledOrAborted();
    }

    protected override void BeforeRunAborted(IUnitTestRun run)
    {
      BeforeRunCancelledOrAborted();
    }

    private void BeforeRunCancelledOrAborted()
    {
      // Cancel and abort can both fire for the same run or for several runs; only the first one
      // sets the flag and adds the warning.
      if (myCoverageAnalysisCancelledOrAborted)
        return;

      myCoverageAnalysisCancelledOrAborted = true;
      mySessionNotificationsSink.AddWarningNotification("Coverage analysis was aborted");
    }

    protected sealed override Task BeforeLaunchFinishedCore()
    {
      // No snapshot was ever processed, so the launch can finish at once.
      if (mySnapshotProcessingTasksByRunId.Count == 0)
        return Task.CompletedTask;

      myLaunchOutputWithPrefix.Verbose("Waiting for coverage results to be processed");

      // The values are copied into an array so tasks added after this call do not change the set
      // being awaited.
      var processSnapshotTasksTask = Task.WhenAll(mySnapshotProcessingTasksByRunId.Values.ToArray());
      processSnapshotTasksTask.ContinueWith(
        t =>
        {
          LogTaskResult("Processing coverage results", t);
          // A failed processing task is shown in the session as an error with the innermost
          // exception message, beyond the log entry.
          if (t.Exception != null)
            mySessionNotificationsSink.AddErrorNotification("Failed to process coverage results. " + t.Exception.GetBaseException().Message);
        },
        myThreading.Tasks.Scheduler);

      // Returning the combined task makes the launch finish only after all snapshot processing
      // ends; a failure still reaches the caller through this task.
      return processSnapshotTasksTask;
    }

    protected override ProfileConfiguration GetProcessProfileConfiguration(
      IUnitTestRun run,
      string executable,
      string arguments,
      string workingDirectory,
      ControlKindSettings controlKindSettings,
      IDictionary<string, string> additionalEnvironment,
      ChainCoreInfo chainProfiler)
    {
      // The stored configuration is cloned so per-process arguments, control settings and
      // environment are not written into the shared launch configuration used by other processes.
      var configuration = Launch.GetData(ourLaunchCoverageConfigurationKey).NotNull().Clone();
      // No filter set is passed here; the coverage and attribute filters are already set on the
      // base configuration.
      configuration.SetStandaloneArgument(
        executable,
        arguments,
        workingDirectory,
        strictRuntimeIdentification: true,
        filterSet: null,
        clrEngine: ClrEngineHelper.GetClrEngine(run).ToDotCoverClrEngine());
      configuration.SetControlKindSettings(
        controlKindSettings.ControlKind.ToDotCoverControlKind(),
        controlKindSettings.RemoteEndPoint);
      configuration.SetSymbolSearchPolicy(false, false, false);
      configuration.SetFinishProfilingAutomaticallyTimeout(1);
      configuration.SetAdditionalEnvironmentVariables(additionalEnvironment);
      // When another profiler is chained, it is passed on and native images are switched off for
      // this process, overriding the solution setting applied in the base configuration.
      if (chainProfiler != null)
      {
        configuration.SetChainProfiler(chainProfiler.ToDotCoverChainCoreInfo());
        configuration.SetUseNativeImages(false);
      }

      return myRawConfigurationConverter.Convert(configuration);
    }

    protected override ProfileConfiguration GetUwpTestsProfileConfiguration(
      IUnitTestRun run,
      string packageFullName,
      ControlKindSettings controlKindSettings)
    {
      // The same clone-before-change rule applies for UWP test packages, which are identified by
      // package full name instead of an executable.
      var configuration = Launch.GetData(ourLaunchCoverageConfigurationKey).NotNull().Clone();
      configuration.SetMetroArgument(packageFullName);
      configuration.SetControlKindSettings(
        controlKindSettings.ControlKind.ToDotCoverControlKind(),
        controlKindSettings.RemoteEndPoint);
      return myRawConfigurationConverter.Convert(configuration);
    }

    /// <summary>
    /// Time measurement is not toggled on start; the instance uses a host UI with no UI, a progress
    /// indicator that reports nothing and the supplied results modifier.
    /// </summary>
    protected override IMeasureProfilingInstance StartProfilingInstance(
      ProfileConfiguration profileConfiguration, IResultsHandlersModifier resultsModifier) =>
      new MeasureProfilingInstance(
        profileConfiguration, toggleTimeMeasureOnStart: false, myHostManager, NoHostUI.Instance, myThreading, NullProgressIndicator.Create(), null,
        resultsModifier);

    /// <summary>
    /// Results are handled immediately unless the run uses an out-of-process strategy that supports
    /// preloading.
    /// </summary>
    protected override bool AdviceOnProcessProfilingResultsImmediately(IUnitTestRun run) =>
      run.RunStrategy is not IOutOfProcessUnitTestRunStrategy outOfProcessRunStrategy || !outOfProcessRunStrategy.SupportsPreloading();

    /// <summary>
    /// Only the log-done and snapshot-done callbacks do work; all other profiler result callbacks
    /// are no-ops.
    /// </summary>
    protected override IProfilerResultsHandler CreateProfilerResultsHandler(IUnitTestRun run) =>
      new DelegateResultHandler(
        null, (_, _, _) => { }, (_, _) => { },
        (args, _) => OnProfilerLogDone(args),
        (args, _) => OnProfilerSnapshotDone(args, run),
        _ => { });

    public bool CustomConfigurationRequired() => Launch.HasKey(ourCoverageConfigurationWasEditedFlag);

    /// <summary>
    /// Builds the launch-wide base configuration: the solution's coverage and attribute filters,
    /// the native image setting from solution settings, and method region and cyclomatic complexity
    /// gathering switched off.
    /// </summary>
    private ICoverageConfiguration CreateBaseCoverageConfiguration()
    {
      ICoverageConfiguration result = myConfigurationFactory.CreateConfiguration(ConfigurationContext.CodeCoverage);
      result.SetFilters(myCoverageFilters);
      result.SetAttributeFilters(myAttributeFilters);
      result.SetUseNativeImages(
        mySolutionBoundSettingsStore.GetValue((GeneralSettingsKey s) => s.UseNGenImages));
      result.SetMethodRegionsGathering(false);
      result.SetCyclomaticComplexityGathering(false);

      return result;
    }

    private async Task<ICoverageConfiguration> EditConfigurationIfRequested(ICoverageConfiguration configuration)
    {
      // Moves to the main guarded thread when needed, bound to the launch lifetime, before the
      // configurator is queried or an editing UI may be shown.
      await myThreading.Tasks.YieldToIfNeeded(
        Launch.Lifetime, Scheduling.MainGuard);

      // Null signals that no edit was requested; AfterLaunchStartedCore then stores the base
      // configuration and sets no edited flag.
      if (!myConfiguratorFacade.IsAdditionalConfigurationRequested())
        return null;

      var result = myConfiguratorFacade.EditConfiguration(configuration, ConfigurationContext.CodeCoverage);
      // When editing returns null, the unedited configuration is returned so the caller still
      // treats the edit as requested.
      return result ?? configuration;
    }

    private void OnProfilerLogDone(LogDoneEventArgs args)
    {
      // Profiler logs are merged into the main log only when verbose logging is on.
      if (!Logger.IsVerboseEnabled())
        return;

      // The merge runs free-threaded under an eternal lifetime, so it is not cut short when the
      // launch ends.
      myThreading.Tasks.StartNew(
        Lifetime.Eternal,
        Scheduling.FreeThreaded,
        () => LoggingUtils.EmbedProfilerLogIntoMainLog(args.LogFile.FullPath, args.LogSource));
    }

    private void OnProfilerSnapshotDone(SnapshotDoneEventArgs args, IUnitTestRun run)
    {
      // After a cancel or abort, incoming snapshots are deleted at once and never recorded, so
      // cleanup finds nothing to process for them.
      if (myCoverageAnalysisCancelledOrAborted)
      {
        myLaunchOutputWithPrefix.InfoFormat("Analysis aborted. Profiler SnapshotDone event was ignored in run {0}", run.Id);
        myCoverageSnapshotManager.TryDelete(new FileSystemStorageDescriptor(args.IndexFile));
        return;
      }

      // Snapshots from Windows 10 Universal projects are moved to a temp file first; all others
      // are used where the profiler wrote them.
      var snapshotfile = run.RuntimeDescriptor is IRuntimeDescriptorWithProject runtimeDescriptorWithProject
                         && runtimeDescriptorWithProject.Project.IsWindows10UniversalProject()
        ? MoveSnapshotToTempFolder(args.IndexFile)
        : args.IndexFile;

      // An empty path comes from a failed move; the snapshot is dropped without recording it.
      if (snapshotfile.IsEmpty)
        return;

      lock (mySnapshotsByRunId)
      {
        mySnapshotsByRunId.AddValue(run.Id, snapshotfile);
        // Only the first snapshot of a run starts processing here; later ones are left for
        // CleanupAfterRunCore, which processes the full list.
        if (mySnapshotsByRunId[run.Id].Count > 1)
          return;
      }

      mySnapshotProcessingTasksByRunId[run.Id] = ProcessSnapshots(run, new[] { snapshotfile });
    }

    private Task ProcessSnapshots(IUnitTestRun run, IReadOnlyCollection<FileSystemPath> snapshots)
    {
      // Group names are taken from the run when processing is scheduled, before the workspace
      // binding completes.
      var snapshotGroupsInfo = mySnapshotGroupsInfoProvider.GetRawSnapshotGroupNamesToElementIdsMap(run);

      // Rebinding before each use makes sure the workspace exists. The continuation runs only if
      // binding ran to completion, on the cumulative snapshot scheduler and bound to the launch
      // lifetime; otherwise it is cancelled and the unwrapped task ends cancelled.
      return mySolutionCoverageWorkspaceController
        .BindToWorkspaceAsync(myWorkspaceFactory)
        .ContinueWith<Task>(_ =>
        {
          // NB: we need to be sure that workspace is available and will not be disposed while the task is running
          Task addDataTask = null;
          mySolutionCoverageWorkspaceController.TryExecuteWithWorkspace(
            workspace =>
            {
              // The task name lists every snapshot path in quotes, separated by commas, and is
              // reused when its result is logged.
              var addDataTaskName = "Processing coverage snapshots: " + StringUtil.Join(
                snapshots.Select(s => $"'{s}'"),
                ", ");
              myLaunchOutputWithPrefix.Verbose(addDataTaskName);

              ICumulativeSnapshotUpdater cumulativeSnapshotUpdater = workspace.GetComponent<ICumulativeSnapshotUpdater>();

              // Conflicts are not allowed to continue test processing, and the launch session id
              // is passed with the snapshot paths.
              addDataTask = cumulativeSnapshotUpdater.AddDataFromRawSnapshotsAsync(
                NullProgressId.Instance,
                snapshots.Select(s => s.FullPath).ToArray(),
                Launch.Session.Id.ToString(),
                snapshotGroupsInfo,
                continueTestsProcessingOnConflict: false);

              addDataTask.ContinueWith(t => LogTaskResult(addDataTaskName, t), TaskContinuationOptions.ExecuteSynchronously);
            });

          // If the workspace was not available, no data task was created and a task faulted with
          // OperationCanceledException is returned, which LogTaskResult reports as canceled
          // instead of failed.
          return addDataTask ?? Task.FromException(new OperationCanceledException());
        }, Launch.Lifetime, TaskContinuationOptions.OnlyOnRanToCompletion, mySolutionCoverageThreading.CumulativeSnapshotTasksScheduler)
        .Unwrap();
    }

    private FileSystemPath MoveSnapshotToTempFolder(FileSystemPath snapshotFilePath)
    {
      try
      {
        var sourceSnapshotFile = new FileSystemStorageDescriptor(snapshotFilePath);

        // The temp file is created with an eternal lifetime, so it is not tied to the launch;
        // removal depends on the cleanup in CleanupAfterRunCore.
        var tempSnapshotFile = DotCoverTempPaths.CreateTemporarySnapshotFile(Lifetime.Eternal);
        var tempSnapshotFilePath = new FileSystemStorageDescriptor(tempSnapshotFile);

        myCoverageSnapshotManager.Move(sourceSnapshotFile, tempSnapshotFilePath, NullProgressIndicator.Create());

        return tempSnapshotFile;
      }
      catch (Exception exception)
      {
        // Any failure during the move is written to the launch output and turned into an empty
        // path, which OnProfilerSnapshotDone treats as no snapshot.
        myLaunchOutputWithPrefix.Error($"Failed to move coverage results to the temp folder. {exception.Message}");
        return FileSystemPath.Empty;
      }
    }

    private void ScheduleAnalysisInProgressNotification()
    {
      // The in-progress notification is shown when the launch stage reaches Disposed. It stays
      // until its task completes, which happens on an Aborted launch status or when the launch
      // lifetime ends.
      var notificationTcs = new TaskCompletionSource<Missing>();
      // The notification is bound to the launch lifetime, so it is shown only while the launch is
      // alive.
      Launch.StageStatus.When(
        Launch.Lifetime, UnitTestLaunchStageStatus.Disposed,
        _ => mySessionNotificationsSink.AddNotification("Coverage analysis is in progress", notificationTcs.Task));
      Launch.Status.When(Launch.Lifetime, status => status.Has(UnitTestLaunchStatus.Aborted),
        _ => notificationTcs.TrySetResult(Missing.Value));
      // Ending the lifetime completes the task, so the notification cannot outlive the launch;
      // TrySetResult keeps a second completion from throwing.
      Launch.Lifetime.OnTermination(() => notificationTcs.TrySetResult(Missing.Value));
    }

    /// <summary>
    /// Writes a task's outcome to the launch output: canceled or done at verbose level, failures as
    /// errors with the base exception message. The full aggregated exception goes to the local log
    /// only.
    /// </summary>
    private void LogTaskResult(string taskName, Task task)
    {
      if (task.IsCanceled)
      {
        myLaunchOutputWithPrefix.Verbose($"{taskName} canceled");
      }
      else if (task.IsFaulted)
      {
        if (task.Exception != null)
        {
          Logger.LogAggregatedException(task.Exception, localOnly: true);
          // A fault caused only by operation cancellation is reported as canceled, matching the
          // OperationCanceledException used in ProcessSnapshots.
          if (task.Exception.IsOperationCanceled())
            myLaunchOutputWithPrefix.Verbose($"{taskName} canceled");
          else
            myLaunchOutputWithPrefix.Error($"{taskName} failed: {task.Exception.GetBaseException().Message}");
        }
        else
        {
          myLaunchOutputWithPrefix.Error($"{taskName} failed");
        }
      }
      else
      {
        myLaunchOutputWithPrefix.Verbose($"{taskName} done");
      }
    }

    /// <summary>
    /// Wraps the launch output so messages logged as log events carry a coverage analysis prefix;
    /// the level-and-message overload passes messages through without the prefix.
    /// </summary>
    private class LaunchOutputWithPrefix : ILogger
    {
      private readonly ILogger myInner;

      public LaunchOutputWithPrefix(ILogger inner)
      {
        myInner = inner;
      }

      public bool IsEnabled(LoggingLevel level) => myInner.IsEnabled(level);
      public string Category => myInner.Category;

      public void Log(LogEvent logEvent)
      {
        myInner.Log(LogEvent.CreateWithMessage(logEvent.Level, logEvent.Category, $"Coverage analysis: {logEvent.FullMessage}"));
      }

      public void Log(LoggingLevel level, string message, Exception exception = null) => myInner.Log(level, message, exception);
    }
  }
}
