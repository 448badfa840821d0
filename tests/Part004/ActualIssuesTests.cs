using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Session;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using Xunit;

namespace Tests.Part004
{
  public class ActualIssuesTests
  {
    [Fact]
    public void SuspicionsOverTheThresholdOfTwoRunsBecomeIssuesMergedByKeyAndTheIndicatorCountsThem()
    {
      using var definition = Lifetime.Define();
      var (_, solution, commands, output) = MediationTests.Open(definition.Lifetime);

      foreach (var (ordersRecords, clientsRecords) in new[] { (150, 3), (400, 130) })
      {
        commands.Run("run App");
        commands.Run($"collect sql App.Orders.Load {ordersRecords} select * from Orders");
        commands.Run($"collect sql App.Clients.Load {clientsRecords} select * from Clients");
        commands.Run("run exit 0");
      }

      var issues = MediationTests.Build<DPA.Core.Processing.IActualIssuesOverThreshold>(solution).ActualIssues;
      Assert.True(SpinWait.SpinUntil(() => issues.Values.Sum(issue => issue.Metric) == 129 + 399, TimeSpan.FromSeconds(20)));
      Assert.Equal(new[] { 129L, 399L }, issues.Values.Select(issue => issue.Metric).OrderBy(metric => metric));
      Assert.All(issues.Values, issue => Assert.Equal(IssueType.SqlRecordCount, issue.Type));
      Assert.True(SpinWait.SpinUntil(() => output.ToString().Split('\n').Last(line => line.Contains("statusBarInfo")).Contains("issues 2 (allocation 0, sql 2, asp 0)"),
        TimeSpan.FromSeconds(20)));
    }

    private static int Line([CallerLineNumber] int line = 0) => line;
    private static int Marked() => Line();

    [Fact]
    public void CommandsAreTimedAgainstMillisecondThresholdsWhileTheIssuesAreProcessingAndMatchedIssuesGetSequencePoints()
    {
      using var definition = Lifetime.Define();
      var (_, solution, commands, output) = MediationTests.Open(definition.Lifetime);
      commands.Run("run App");
      var actual = MediationTests.Build<IActualIssuesOverThreshold>(solution);
      var collector = Collector.Session(int.Parse(output.ToString().Split("started as ")[1].Split(',')[0]));
      var session = Assert.Single(MediationTests.Build<IActiveSessionsEvents>(solution).Sessions);
      Assert.Equal(ProcessingState.Processing, actual.State.Value);
      var published = new List<Suspicion>();
      session.OnSuspicion.Advise(definition.Lifetime, published.Add);
      // 1 ms and 400 ms: only the second is over the 300 ms default
      collector.SqlCommand("App.Reports.Ping", 1, "select 1", TimeSpan.FromMilliseconds(1));
      collector.SqlCommand("App.Reports.Load", 1, "select * from Reports", TimeSpan.FromMilliseconds(400));
      commands.Run("run exit 0");

      Assert.True(SpinWait.SpinUntil(() => actual.State.Value == ProcessingState.Ready, TimeSpan.FromSeconds(20)), "still processing");
      var issue = Assert.Single(actual.ActualIssues.Values);
      Assert.Equal(IssueType.SqlCommandDuration, issue.Type);
      Assert.InRange(issue.Metric, TimeSpan.FromMilliseconds(400).Ticks, TimeSpan.FromMilliseconds(400).Ticks + 2); // the collector's events are a tick apart

      // the matcher passes a suspicion under its threshold only when it matches a known issue
      var matcher = MediationTests.Build<ISuspicionMatcher>(solution);
      var known = Assert.Single(published, suspicion => suspicion.Type == IssueType.SqlCommandDuration);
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
