using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Session;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util.Tasks;
using JetBrains.Application.Threading;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.ProjectModel;
using JetBrains.Util.Concurrency.Threading;
using Microsoft.Win32.SafeHandles;
using Xunit;
using TaskScheduler = DPA.Core.Util.Tasks.TaskScheduler;

namespace Tests.Part004
{
  public class ActualIssuesTests
  {
    /// <summary>
    /// Opens a solution in the host and waits for the processing scope its entry point creates for
    /// the active configuration.
    /// </summary>
    private static (ISolution Solution, DpaProcessorFacadeProvider Provider, BuildConfigurationInfo Config, ProcessingScope Scope) OpenSolution(Lifetime lifetime)
    {
      var solution = Host.Program.StartShell(lifetime).OpenSolution(lifetime, System.IO.Directory.CreateTempSubdirectory().FullName);
      var provider = solution.GetComponent<DpaProcessorFacadeProvider>();
      Assert.True(SpinWait.SpinUntil(() => provider.ProcessorFacade.Value != null, TimeSpan.FromSeconds(10)));
      var config = new BuildConfigurationInfo { Identity = new BuildConfigurationId("Debug|Any CPU"), Name = "Debug" };
      var solutionScope = (SolutionScope) provider.ProcessorFacade.Value;
      Assert.True(SpinWait.SpinUntil(() => solutionScope.TryGetProcessingScope(config) != null, TimeSpan.FromSeconds(10)));
      return (solution, provider, config, (ProcessingScope) solutionScope.TryGetProcessingScope(config));
    }

    private static int ourLastSessionId;

    /// <summary>
    /// Starts a process through a mediator over the solution's analysis; returns its id and the
    /// stream the collector was handed.
    /// </summary>
    private static (int ProcessId, SessionStream Stream) StartProcess(Lifetime lifetime, ISolution solution, DpaProcessorFacadeProvider provider, BuildConfigurationInfo config)
    {
      var collector = new MediationTests.Collector();
      var mediator = new RiderMediator(new SequentialScheduler("Mediator", System.Threading.Tasks.TaskScheduler.Default),
        new TaskScheduler(lifetime, null, System.Threading.Tasks.TaskScheduler.Default, null), collector, collector,
        new IProcessorFacadeProvider[] { provider }, () => new MediatorSessionId(Interlocked.Increment(ref ourLastSessionId)), collector, new SessionSignals(),
        solution.GetComponent<IdeSolutionStatistics>(), lifetime);
      var listener = new ProcessListenerEvents();
      mediator.OnProcessStarting(config, false, "/work/app/App.exe", new StartingEnvironmentVars(), listener).Wait();
      var processId = Random.Shared.Next(100_000, 1_000_000);
      ((IProcessListener) listener).StartNotified(processId);
      Assert.True(collector.ClrSession.Task.Wait(TimeSpan.FromSeconds(10)));
      return (processId, new SessionStream(lifetime, new SafeFileHandle((IntPtr) collector.ClrSession.Task.Result.Handle.Handle, false)));
    }

    [Fact]
    public void SuspicionsOverTheThresholdOfTwoSessionsBecomeIssuesMergedByKeyAndTheIndicatorCountsThem()
    {
      using var definition = Lifetime.Define();
      var (solution, provider, config, scope) = OpenSolution(definition.Lifetime);
      var issues = scope.Builder.Build<IActualIssuesOverThreshold>().ActualIssues;
      var locks = solution.GetComponent<IShellLocks>();
      var counts = new IndicatorIssuesCount(locks, new IssuesThrottlingCounts(scope.Builder.Build<IActualIssuesOverThreshold>(), locks, definition.Lifetime), definition.Lifetime);

      foreach (var (ordersRecords, clientsRecords) in new[] { (150, 3), (400, 130) })
      {
        var (processId, stream) = StartProcess(definition.Lifetime, solution, provider, config);
        Guid orders = Guid.NewGuid(), clients = Guid.NewGuid();
        stream.AppModule(100)
          .Command(200, orders, 7, "select * from Orders")
          .CommandEnd(210, EventType.SqlClientSqlCommandDataReaderDisposing, orders, 7, ordersRecords)
          .Command(300, clients, 7, "select * from Clients")
          .CommandEnd(310, EventType.SqlClientSqlCommandDataReaderDisposing, clients, 7, clientsRecords)
          .Event(400, EventType.Finished)
          .Publish()
          .Header(processId, CollectFlags.RuntimeMetadata);
        Assert.True(SpinWait.SpinUntil(() => issues.Values.Sum(issue => issue.Metric) >= ordersRecords - 1, TimeSpan.FromSeconds(20)), "no issues");
      }

      Assert.True(SpinWait.SpinUntil(() => counts.Count.Value.IssuesCount == 2, TimeSpan.FromSeconds(20)));
      Assert.Equal(new[] { 129L, 399L }, issues.Values.Select(issue => issue.Metric).OrderBy(metric => metric));
      Assert.Equal((2, 2), (counts.Count.Value.SqlIssuesCount, issues.Keys.Count));
    }

    private static int Line([CallerLineNumber] int line = 0) => line;
    private static int Marked() => Line();

    [Fact]
    public void CommandsAreTimedAgainstMillisecondThresholdsWhileTheIssuesAreProcessingAndMatchedIssuesGetSequencePoints()
    {
      using var definition = Lifetime.Define();
      var (solution, provider, config, scope) = OpenSolution(definition.Lifetime);
      var actual = scope.Builder.Build<IActualIssuesOverThreshold>();
      Assert.Equal(ProcessingState.Ready, actual.State.Value);

      var (processId, stream) = StartProcess(definition.Lifetime, solution, provider, config);
      var session = Assert.Single(scope.Builder.Build<IActiveSessionsEvents>().Sessions);
      Assert.Equal(ProcessingState.Processing, actual.State.Value);
      var published = new List<Suspicion>();
      session.OnSuspicion.Advise(definition.Lifetime, published.Add);
      Guid fast = Guid.NewGuid(), slow = Guid.NewGuid();
      // 1 ms and 400 ms (in ticks): only the second is over the 300 ms default
      stream.AppModule(100)
        .Command(200, fast, 7, "select 1")
        .CommandEnd(10_200, EventType.SqlClientSqlCommandExecuted, fast, 7)
        .Command(20_000, slow, 7, "select * from Reports")
        .CommandEnd(4_020_000, EventType.SqlClientSqlCommandExecuted, slow, 7)
        .Event(5_000_000, EventType.Finished)
        .Publish()
        .Header(processId, CollectFlags.RuntimeMetadata);

      Assert.True(SpinWait.SpinUntil(() => actual.State.Value == ProcessingState.Ready, TimeSpan.FromSeconds(20)), "still processing");
      var issue = Assert.Single(actual.ActualIssues.Values);
      Assert.Equal((IssueType.SqlCommandDuration, TimeSpan.FromMilliseconds(400).Ticks), (issue.Type, issue.Metric));

      // the matcher passes a suspicion under its threshold only when it matches a known issue
      var matcher = scope.Builder.Build<ISuspicionMatcher>();
      var known = Assert.Single(published);
      Assert.True(matcher.PrefilterSuspicion(known, session.Info, false));
      Assert.False(matcher.PrefilterSuspicion(new Suspicion<SqlCommandDurationIssuePayload, SqlCommandDurationOccurrencePayload>(IssueType.SqlCommandDuration,
        known.RuntimeStackTrace, new SqlCommandDurationIssuePayload("select 1"), default), session.Info, false));

      // a frame in a module with a PDB gets the sequence point of its IL offset
      var module = new MetadataModule(2, new Module(ModuleId.Empty, typeof(ActualIssuesTests).Assembly.Location, default));
      var marked = new MetadataMethod(1, module, new MetadataToken((uint) ((Func<int>) Marked).Method.MetadataToken),
        new Method(MethodId.Empty, module.Module, new MethodNameParts(typeof(ActualIssuesTests).FullName, nameof(Marked), "()")), 0x100, 0x100);
      SessionIssue matched = null;
      matcher.OnNewIssue.Advise(definition.Lifetime, sessionIssue => matched = sessionIssue);
      matcher.HandleSuspicion(new Suspicion<SqlCommandDurationIssuePayload, SqlCommandDurationOccurrencePayload>(IssueType.SqlCommandDuration,
        new RuntimeStackTrace { StackFrames = new[] { new RuntimeStackFrame(marked, 0), new RuntimeStackFrame(marked, -1) } }, new SqlCommandDurationIssuePayload("select 2"), default), session);
      var point = matched.Issue.StackTrace.StackFrames[0].SequencePoint;
      Assert.Equal((Marked(), nameof(ActualIssuesTests) + ".cs"), (point.StartLine, System.IO.Path.GetFileName(point.Document.Path)));
      Assert.Null(matched.Issue.StackTrace.StackFrames[1].SequencePoint);
    }
  }
}
