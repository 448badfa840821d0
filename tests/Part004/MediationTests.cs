using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using DPA.Core.ShellComponents;
using DPA.Core.Util.Tasks;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.Util.Concurrency.Threading;
using Microsoft.Win32.SafeHandles;
using Xunit;
using TaskScheduler = DPA.Core.Util.Tasks.TaskScheduler;

namespace Tests.Part004
{
  public class MediationTests
  {
    /// <summary>
    /// What the product gives the scopes: the IDE's locks, statistics and schedulers, and for
    /// processing a process filter, the collector parameters, the thresholds and the sessions list.
    /// </summary>
    private sealed class Configurator : IDpaScopeConfigurator
    {
      public FeatureUsageLogger UsageLogger;
      public Shell Shell;
      public readonly IActiveSessionsEvents Active = new ActiveSessionsEvents();
      public ISolutionStatistics Statistics;

      public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
      {
        UsageLogger = Shell.Container.GetComponent<FeatureUsageLogger>();
        scope.Builder.Treat<IShellLocks>().AsInstance(Shell.Container.GetComponent<IShellLocks>());
        scope.Builder.Treat<ISolutionStatistics>().AsInstance(Statistics = new DpaSolutionStatistics(new DpaUsagesCollector(UsageLogger)));
        scope.Builder.Treat<ITaskSchedulerManager>().AsInstance(Shell.Container.GetComponent<ITaskSchedulerManager>());
        scope.Builder.Treat<PrioritySchedulers>().AsIs().AsSingleton(lifetime);
        scope.Builder.Treat<ISuspicionCache>().AsCreated<SuspicionCache>().AsSingleton(lifetime);
      }

      public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
      {
        var settings = Shell.Container.GetComponent<ISettingsStore>();
        settings.BindToContextLive(lifetime, ContextRange.ApplicationWide).SetIndexedValue(DpaSettings.ExcludeFiltersExpr, "excluded.*", true);
        scope.Builder.Treat<IProcessFilterService>().AsInstance(new ProcessFilterService(lifetime, settings));
        scope.Builder.Treat<ICollectorParametersService>().AsInstance(new ParametersService());
        scope.Builder.Treat<IInspectingRelevanceThreshold>().AsInstance(new StreamDecodingTests.Thresholds(new() { [IssueType.SqlRecordCount] = 5, [IssueType.SqlCommandCount] = 10 }));
        scope.Builder.Treat<IActiveSessionsEvents>().AsInstance(Active);
        scope.Builder.Treat<ProcessingScope.SessionScopeFactory>().AsInstance((processInfo, inspections, statistics, clrEvents, controlEvents, sessionLifetime) =>
          new SessionScope(sessionLifetime, scope.Builder, processInfo, inspections, statistics, clrEvents, controlEvents));
      }

      public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
      {
      }
    }

    private sealed class ParametersService : ICollectorParametersService
    {
      public CollectorParameters GetCollectorParameters(bool underDebugging, bool isAttach, out ICollection<IssueType> activeInspections)
      {
        activeInspections = new[] { IssueType.SqlRecordCount, IssueType.SqlCommandCount };
        return new CollectorParameters(CollectFlags.RuntimeMetadata | CollectFlags.SystemSqlCommandBefore | CollectFlags.SystemSqlCommandAfter);
      }

      public CollectorParameters GetChildSessionCollectorParameters(CollectorParameters collectorParameters) => collectorParameters;
    }

    /// <summary>
    /// A monitoring facade beside the analysis: it asks for process events every 5 seconds.
    /// </summary>
    private sealed class MonitoringFacade : IProcessorFacade
    {
      public Task<CollectorParameters> SessionStarting(MediatorSessionId sessionId, BuildConfigurationInfo buildConfigurationInfo, ProcessInfo processInfo,
        bool underDebug, bool isChild, bool monitoringOnly, IClrEvents clrEvents, IControlEvents controlEvents, ISessionStatistics sessionStatistics) =>
        Task.FromResult(new CollectorParameters(CollectFlags.ProcessEvents, 5));
    }

    private sealed class FacadeProvider : IProcessorFacadeProvider
    {
      public FacadeProvider(IProcessorFacade facade) => ProcessorFacade = new ViewableProperty<IProcessorFacade>(facade);
      public IReadonlyProperty<IProcessorFacade> ProcessorFacade { get; }
    }

    /// <summary>
    /// The collector: it remembers the sessions it is asked to start.
    /// </summary>
    internal sealed class Collector : IAsyncCollectorController, ICollectorControllerProvider, ICollectorControllerMode, IChildProcessesMonitor
    {
      public readonly TaskCompletionSource<(CollectorParameters Parameters, int Pid, InterProcessHandle Handle)> ClrSession = new();

      public CollectorControllerMode Mode => CollectorControllerMode.EventPipe;
      public IProperty<bool> IsAvailable { get; } = new Property<bool>("IsAvailable", true);
      public IReadonlyProperty<bool> IsStopped { get; } = new ViewableProperty<bool>(false);
      public IReadonlyProperty<IAsyncCollectorController> CollectorController => new ViewableProperty<IAsyncCollectorController>(this);
      public IReadonlyProperty<bool> IsReady { get; } = new ViewableProperty<bool>(true);

      public Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
        CollectorParameters collectorParameters, int targetPid, InterProcessHandle streamingFileHandle)
      {
        ClrSession.TrySetResult((collectorParameters, targetPid, streamingFileHandle));
        return Task.CompletedTask;
      }

      public Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
        CollectorParameters collectorParameters, int targetPid, int handleOwnerPid, int handle) => throw new NotSupportedException();

      public Task CreateProcessSessionAsync(Lifetime lifetime, SafeFileHandle streamingFileHandle, IReadonlyProperty<CollectorSessionStopReason> stopReason) => throw new NotSupportedException();
      public Task WriteCancelHeaderAsync(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags) => Task.CompletedTask;
      public Task WriteDebuggerBreakAsync(int pid, DateTime timestamp) => Task.CompletedTask;
      public Task WriteDebuggerContinueAsync(int pid, DateTime timestamp) => Task.CompletedTask;
      public MonitoringProcessInfo StartChildProcessesMonitoring(int processId, Lifetime lifetime, Func<MonitoringProcessInfo, bool> onChildProcess, Action onSubscriptionFinished) => null;
      public void RequestProcessing(Lifetime lifetime) { }
    }

    private static (RiderMediator Mediator, Configurator Configurator, Collector Collector, BuildConfigurationInfo Config) Start(Lifetime lifetime)
    {
      // The shell creates the IDE's components of the part and the platform, as the host does.
      var shell = new Shell(lifetime, new[] { typeof(SolutionScope).Assembly, typeof(ShellLocks).Assembly, typeof(FeatureUsageLogger).Assembly });
      var configurator = new Configurator { Shell = shell };
      var solutionScope = new SolutionScope(lifetime, configurator);
      solutionScope.Run();
      var config = new BuildConfigurationInfo { Identity = new BuildConfigurationId("Debug|Any CPU"), Name = "Debug" };
      Assert.NotNull(Task.Run(() => solutionScope.GetOrCreateProcessingScopeImpl(config)).Result);
      var collector = new Collector();
      var mediator = new RiderMediator(new SequentialScheduler("Mediator", System.Threading.Tasks.TaskScheduler.Default),
        new TaskScheduler(lifetime, null, System.Threading.Tasks.TaskScheduler.Default, null), collector, collector,
        new IProcessorFacadeProvider[] { new FacadeProvider(solutionScope), new FacadeProvider(new MonitoringFacade()) }, CreateSessionId,
        collector, new SessionSignals(), configurator.Statistics, lifetime);
      return (mediator, configurator, collector, config);
    }

    private static int ourLastSessionId;
    private static MediatorSessionId CreateSessionId() => new(Interlocked.Increment(ref ourLastSessionId));

    [Fact]
    public void StartedProcessGetsMergedParametersAndItsSessionReportsOnlyTheCommandOverTheThreshold()
    {
      using var definition = Lifetime.Define();
      var (mediator, configurator, collector, config) = Start(definition.Lifetime);
      var listener = new ProcessListenerEvents();

      var result = mediator.OnProcessStarting(config, false, "/work/app/App.exe", new StartingEnvironmentVars(), listener).Result;

      Assert.True(result.CollectorParameters.IsEmpty);
      var session = Assert.Single(configurator.Active.Sessions);
      var suspicions = new List<Suspicion>();
      session.OnSuspicion.Advise(definition.Lifetime, suspicions.Add);
      var finished = new TaskCompletionSource();
      session.EvSessionFinished += () => finished.TrySetResult();

      var processId = Random.Shared.Next(100_000, 1_000_000);
      ((IProcessListener) listener).StartNotified(processId);
      Assert.True(collector.ClrSession.Task.Wait(TimeSpan.FromSeconds(10)));
      var (parameters, pid, handle) = collector.ClrSession.Task.Result;
      Assert.Equal(processId, pid);
      Assert.Equal(CollectFlags.RuntimeMetadata | CollectFlags.RundownMetadata | CollectFlags.SystemSqlCommandBefore | CollectFlags.SystemSqlCommandAfter
                   | CollectFlags.ProcessEvents, parameters.Flags);
      Assert.Equal(5, parameters.RefreshInterval);

      Guid many = Guid.NewGuid(), few = Guid.NewGuid();
      new SessionStream(definition.Lifetime, new SafeFileHandle((IntPtr) handle.Handle, false)).AppModule(100)
        .Command(200, many, 7, "select * from Orders")
        .CommandEnd(210, EventType.SqlClientSqlCommandDataReaderDisposing, many, 7, 12)
        .CommandEnd(211, EventType.SqlClientSqlCommandExecuted, many, 7)
        .Command(300, few, 7, "select * from Clients")
        .CommandEnd(310, EventType.SqlClientSqlCommandDataReaderDisposing, few, 7, 3)
        .Event(400, EventType.Finished)
        .Publish()
        .Header(processId, CollectFlags.RuntimeMetadata);

      Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(20)), "the session did not finish");
      var suspicion = Assert.IsType<Suspicion<SqlRecordCountIssuePayload, SqlRecordCountOccurrencePayload>>(Assert.Single(suspicions));
      Assert.Equal("select * from Orders", suspicion.IssuePayload.CommandText);
      Assert.Equal(11, suspicion.Metric);
      Assert.Contains(configurator.UsageLogger.Records, r => r.EventId == "SuspicionPublished" && (string) r.Data["issue_type_id"] == "SqlRecordCount");
    }

    [Fact]
    public void ProcessStartedInTheHostGetsTheParametersOfTheEnabledInspections()
    {
      using var definition = Lifetime.Define();
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, System.IO.Directory.CreateTempSubdirectory().FullName);
      solution.GetComponent<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide)
        .SetIndexedValue(DpaSettings.EnableInspectionsExpr, IssueType.SqlConnectionCount, false);
      var provider = solution.GetComponent<DpaProcessorFacadeProvider>();
      Assert.True(SpinWait.SpinUntil(() => provider.ProcessorFacade.Value != null, TimeSpan.FromSeconds(10)));
      var config = new BuildConfigurationInfo { Identity = new BuildConfigurationId("Release|Any CPU"), Name = "Release" };
      Assert.NotNull(Task.Run(() => ((SolutionScope) provider.ProcessorFacade.Value).GetOrCreateProcessingScopeImpl(config)).Result);
      var collector = new Collector();
      var mediator = new RiderMediator(new SequentialScheduler("Mediator", System.Threading.Tasks.TaskScheduler.Default),
        new TaskScheduler(definition.Lifetime, null, System.Threading.Tasks.TaskScheduler.Default, null), collector, collector,
        new IProcessorFacadeProvider[] { provider }, CreateSessionId, collector, new SessionSignals(), solution.GetComponent<IdeSolutionStatistics>(), definition.Lifetime);
      var listener = new ProcessListenerEvents();

      mediator.OnProcessStarting(config, false, "/work/app/App.exe", new StartingEnvironmentVars(), listener).Wait();
      ((IProcessListener) listener).StartNotified(Random.Shared.Next(100_000, 1_000_000));

      Assert.True(collector.ClrSession.Task.Wait(TimeSpan.FromSeconds(10)));
      var flags = collector.ClrSession.Task.Result.Parameters.Flags;
      Assert.True(flags.HasFlag(CollectFlags.AllocationSampling | CollectFlags.SystemSqlCommandBefore | CollectFlags.AspController));
      Assert.False(flags.HasFlag(CollectFlags.SystemSqlConnection));
    }

    [Fact]
    public void FilteredProcessGetsNoAnalysisSessionAndTheFilteringIsCounted()
    {
      using var definition = Lifetime.Define();
      var (mediator, configurator, collector, config) = Start(definition.Lifetime);

      var result = mediator.OnProcessStarting(config, true, "/work/app/Excluded.exe", new StartingEnvironmentVars(), new ProcessListenerEvents()).Result;

      Assert.True(result.CollectorParameters.IsEmpty);
      Assert.Empty(configurator.Active.Sessions);
      var filtered = Assert.Single(configurator.UsageLogger.Records, r => r.EventId == "DpaProcessFiltered");
      Assert.Equal("ProcessFilter", filtered.Data["reason"]);
    }
  }
}
