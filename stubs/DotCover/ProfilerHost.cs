// Stand-in for the profiler engine and its unit test host (JetBrains.Profiler.*, JetBrains.ProfilingInstance,
// JetBrains.Common.UnitTesting.HostController): a profiled test process records the statements its
// tests execute that the configuration's filters cover, and those of its code they leave with no hits,
// and on exit writes them as a raw snapshot (the engine's snapshot file form) for the results handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Application.Processes;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Profiler;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Features.Base.Results.Handling;
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Profile;
using JetBrains.Profiler.Windows.Options;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Settings;
using JetBrains.Util;

namespace JetBrains.Profiler
{
  public enum ProfilerMode { COVERAGE, PERFORMANCE, MEMORY }

  public enum ClrEngine { Unknown, Framework, Core, Mono }

  public static class ClrEngineHelper
  {
    public static ClrEngine GetClrEngine(IUnitTestRun run) =>
      run.Elements.FirstOrDefault()?.TargetFrameworkId.IsNetFramework == true ? ClrEngine.Framework : ClrEngine.Core;
  }

  public interface IHostManager
  {
  }

  [ShellComponent]
  public class HostManager : IHostManager
  {
  }
}

namespace JetBrains.Profiler.Identities { internal static class NamespaceMarker { } }

namespace JetBrains.Profiler.Windows.Options
{
  public enum ControlKind { None, Api, Remote }

  public class ControlKindSettings
  {
    public ControlKindSettings(ControlKind controlKind, string remoteEndPoint = null)
    {
      ControlKind = controlKind;
      RemoteEndPoint = remoteEndPoint;
    }

    public ControlKind ControlKind { get; }
    public string RemoteEndPoint { get; }
  }
}

namespace JetBrains.Profiler.Launcher
{
  public class ChainCoreInfo
  {
    public ChainCoreInfo(string profilerPath) { ProfilerPath = profilerPath; }
    public string ProfilerPath { get; }
  }
}

namespace JetBrains.Profiler.Configuration
{
  /// <summary>What the profiler runs and records: the process, and the code it covers.</summary>
  public class ProfileConfiguration
  {
    public ProfilerMode Mode { get; set; }
    public string Executable { get; set; }
    public string Arguments { get; set; }
    public string WorkingDirectory { get; set; }
    public CoverageFilterSet Filters { get; set; }
    public IDictionary<string, string> Environment { get; set; } = new Dictionary<string, string>();
  }
}

namespace JetBrains.Profiler.Features.Base.Results.Handling
{
  public class LogDoneEventArgs
  {
    public LogDoneEventArgs(FileSystemPath logFile, string logSource)
    {
      LogFile = logFile;
      LogSource = logSource;
    }

    public FileSystemPath LogFile { get; }
    public string LogSource { get; }
  }

  public class SnapshotDoneEventArgs
  {
    public SnapshotDoneEventArgs(FileSystemPath indexFile) { IndexFile = indexFile; }
    public FileSystemPath IndexFile { get; }
  }

  public interface IProfilerResultsHandler
  {
    void OnSnapshotDone(SnapshotDoneEventArgs args);
  }

  public class DelegateResultHandler : IProfilerResultsHandler
  {
    private readonly Action<SnapshotDoneEventArgs, object> mySnapshotDone;

    public DelegateResultHandler(object owner, Action<object, object, object> started, Action<object, object> progress,
      Action<LogDoneEventArgs, object> logDone, Action<SnapshotDoneEventArgs, object> snapshotDone, Action<object> finished)
    {
      mySnapshotDone = snapshotDone;
    }

    public void OnSnapshotDone(SnapshotDoneEventArgs args) => mySnapshotDone(args, null);
  }

  public interface IResultsHandlersModifier
  {
    IReadOnlyList<IProfilerResultsHandler> Handlers { get; }
  }

  public class ResultsHandlersModifier : IResultsHandlersModifier
  {
    public ResultsHandlersModifier(params IProfilerResultsHandler[] handlers) { Handlers = handlers; }
    public IReadOnlyList<IProfilerResultsHandler> Handlers { get; }
  }
}

namespace JetBrains.Profiler.Profile
{
  public interface IMeasureProfilingInstance
  {
    /// <summary>Runs the process under the profiler; the process reports each statement it executes and the test executing it,
    /// and with no test each statement of its code that it loads.</summary>
    T Profile<T>(Func<Action<string, string>, T> process);
  }
}

namespace JetBrains.ProfilingInstance
{
  public class NoHostUI
  {
    public static readonly NoHostUI Instance = new NoHostUI();
  }

  public class MeasureProfilingInstance : IMeasureProfilingInstance
  {
    private readonly ProfileConfiguration myConfiguration;
    private readonly IResultsHandlersModifier myResultsModifier;

    public MeasureProfilingInstance(ProfileConfiguration configuration, bool toggleTimeMeasureOnStart, IHostManager hostManager, NoHostUI hostUi,
      IThreading threading, IProgressIndicator progress, object extension, IResultsHandlersModifier resultsModifier)
    {
      myConfiguration = configuration;
      myResultsModifier = resultsModifier;
    }

    public T Profile<T>(Func<Action<string, string>, T> process)
    {
      var snapshot = new CoverageSnapshot();
      var result = process((statement, test) =>
      {
        var parts = statement.Split('|');
        if (parts.Length == 4 && (myConfiguration.Filters?.IsCovered(parts[0], parts[1], parts[2]) ?? true))
          snapshot.Add(parts[0], parts[1], parts[2], int.Parse(parts[3]), test == null ? 0 : 1, test == null ? new string[0] : new[] { test });
      });
      var folder = Path.Combine(Path.GetTempPath(), "JetBrainsHost", "Snapshots");
      Directory.CreateDirectory(folder);
      var file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".raw");
      snapshot.Save(file);
      foreach (var handler in myResultsModifier.Handlers)
        handler.OnSnapshotDone(new SnapshotDoneEventArgs(FileSystemPath.Parse(file)));
      return result;
    }
  }
}

namespace JetBrains.Common.UnitTesting.HostController
{
  using JetBrains.Threading;

  /// <summary>
  /// The controller of a profiling host: each run's tests execute in one process per project, each
  /// process profiled with the configuration the host gives for it.
  /// </summary>
  public abstract class ProfilerTaskRunnerHostController : ITaskRunnerHostController
  {
    protected ProfilerTaskRunnerHostController(ILogger logger, IUnitTestLaunch launch, IProcessStartInfoPatcher processStartInfoPatcher, IThreading threading)
    {
      Logger = logger;
      Launch = launch;
    }

    protected ILogger Logger { get; }
    protected IUnitTestLaunch Launch { get; }
    public abstract string HostId { get; }
    protected abstract ProfilerMode ProfilerMode { get; }

    public virtual IEnumerable<Type> GetSupplementaryContainerAttributeTypes() => Enumerable.Empty<Type>();
    void ITaskRunnerHostController.CustomizeSettingsFor(IUnitTestLaunch launch, IUnitTestingSettings settings) => CustomizeSettingsFor(launch, settings);
    protected virtual void CustomizeSettingsFor(IUnitTestLaunch launch, IUnitTestingSettings settings) { }

    public Task AfterLaunchStarted() => AfterLaunchStartedCore();
    public Task PrepareForRun(IUnitTestRun run) => PrepareForRunCore(run);
    public void OnRunAborted(IUnitTestRun run) => BeforeRunAborted(run);
    public Task CleanupAfterRun(IUnitTestRun run) => CleanupAfterRunCore(run);
    public Task BeforeLaunchFinished() => BeforeLaunchFinishedCore();

    protected virtual Task AfterLaunchStartedCore() => Task.CompletedTask;
    protected virtual Task PrepareForRunCore(IUnitTestRun run) => Task.CompletedTask;
    protected virtual Task CleanupAfterRunCore(IUnitTestRun run) => Task.CompletedTask;
    protected virtual void BeforeRunCancelled(IUnitTestRun run) { }
    protected virtual void BeforeRunAborted(IUnitTestRun run) { }
    protected virtual Task BeforeLaunchFinishedCore() => Task.CompletedTask;

    protected abstract ProfileConfiguration GetProcessProfileConfiguration(IUnitTestRun run, string executable, string arguments, string workingDirectory,
      ControlKindSettings controlKindSettings, IDictionary<string, string> additionalEnvironment, ChainCoreInfo chainProfiler);
    protected abstract ProfileConfiguration GetUwpTestsProfileConfiguration(IUnitTestRun run, string packageFullName, ControlKindSettings controlKindSettings);
    protected abstract IMeasureProfilingInstance StartProfilingInstance(ProfileConfiguration profileConfiguration, IResultsHandlersModifier resultsModifier);
    protected abstract bool AdviceOnProcessProfilingResultsImmediately(IUnitTestRun run);
    protected abstract IProfilerResultsHandler CreateProfilerResultsHandler(IUnitTestRun run);

    protected void ForceAbortLaunch() => Launch.Abort();

    public Task<IReadOnlyList<(IUnitTestElement Test, UnitTestResultOutcome Outcome)>> RunTests(IUnitTestRun run)
    {
      var results = new List<(IUnitTestElement, UnitTestResultOutcome)>();
      foreach (var process in run.Elements.GroupBy(e => e.Project?.Location ?? ""))
      {
        var directory = Path.GetDirectoryName(process.Key) ?? "";
        var configuration = GetProcessProfileConfiguration(run, "dotnet", "test " + process.Key, directory, new ControlKindSettings(ControlKind.None),
          new Dictionary<string, string>(), null);
        var instance = StartProfilingInstance(configuration, new ResultsHandlersModifier(CreateProfilerResultsHandler(run)));
        results.AddRange(instance.Profile(executed =>
        {
          // the project's code: the statements that its known tests execute
          foreach (var statement in Launch.Solution.GetComponent<UnitTestElementRepository>().Elements.OfType<UnitTestElement>().Where(t => t.Project?.Location == process.Key).SelectMany(t => t.Executes))
            executed(statement, null);
          return TestProcess.Run(process, (test, statement) => executed(statement, test.Id.ToString()));
        }));
      }
      return Task.FromResult<IReadOnlyList<(IUnitTestElement, UnitTestResultOutcome)>>(results);
    }
  }
}
