using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util.Tasks;
using JetBrains.Application.Threading;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.Util.Concurrency.Threading;
using Microsoft.Win32.SafeHandles;
using Xunit;
using TaskScheduler = DPA.Core.Util.Tasks.TaskScheduler;

namespace Tests.Part004
{
  public class ActualIssuesTests
  {
    [Fact]
    public void SuspicionsOverTheThresholdOfTwoSessionsBecomeIssuesMergedByKeyAndTheIndicatorCountsThem()
    {
      using var definition = Lifetime.Define();
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, System.IO.Directory.CreateTempSubdirectory().FullName);
      var provider = solution.GetComponent<DpaProcessorFacadeProvider>();
      Assert.True(SpinWait.SpinUntil(() => provider.ProcessorFacade.Value != null, TimeSpan.FromSeconds(10)));
      var config = new BuildConfigurationInfo { Identity = new BuildConfigurationId("Debug|Any CPU"), Name = "Debug" };
      // the solution's active configuration: its entry point creates the scope
      var solutionScope = (DPA.Core.Assembler.SolutionScope) provider.ProcessorFacade.Value;
      Assert.True(SpinWait.SpinUntil(() => solutionScope.TryGetProcessingScope(config) != null, TimeSpan.FromSeconds(10)));
      var scope = (DPA.Core.Assembler.ProcessingScope) solutionScope.TryGetProcessingScope(config);
      var issues = scope.Builder.Build<IActualIssuesOverThreshold>().ActualIssues;
      var locks = solution.GetComponent<IShellLocks>();
      var counts = new IndicatorIssuesCount(locks, new IssuesThrottlingCounts(scope.Builder.Build<IActualIssuesOverThreshold>(), locks, definition.Lifetime), definition.Lifetime);
      var sessionId = 0;

      foreach (var (ordersRecords, clientsRecords) in new[] { (150, 3), (400, 130) })
      {
        var collector = new MediationTests.Collector();
        var mediator = new RiderMediator(new SequentialScheduler("Mediator", System.Threading.Tasks.TaskScheduler.Default),
          new TaskScheduler(definition.Lifetime, null, System.Threading.Tasks.TaskScheduler.Default, null), collector, collector,
          new IProcessorFacadeProvider[] { provider }, () => new MediatorSessionId(++sessionId), collector, new SessionSignals(),
          solution.GetComponent<IdeSolutionStatistics>(), definition.Lifetime);
        var listener = new ProcessListenerEvents();
        mediator.OnProcessStarting(config, false, "/work/app/App.exe", new StartingEnvironmentVars(), listener).Wait();
        var processId = Random.Shared.Next(100_000, 1_000_000);
        ((IProcessListener) listener).StartNotified(processId);
        Assert.True(collector.ClrSession.Task.Wait(TimeSpan.FromSeconds(10)));

        Guid orders = Guid.NewGuid(), clients = Guid.NewGuid();
        new SessionStream(definition.Lifetime, new SafeFileHandle((IntPtr) collector.ClrSession.Task.Result.Handle.Handle, false)).AppModule(100)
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
  }
}
