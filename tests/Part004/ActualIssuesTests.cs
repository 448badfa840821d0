/*
 * Drives the DPA console through MediationTests commands and checks how collected suspicions
 * become actual issues. The tests use threshold settings, repeated runs that merge issues by key,
 * the processing state, the suspicion matcher and editor highlighting at a frame's sequence point.
 * Processing is asynchronous, so results are polled with SpinWait for up to 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part004
{
  public class ActualIssuesTests
  {
    [Fact]
    public void SuspicionsOverTheThresholdsOfTwoRunsBecomeIssuesMergedByKeyThatTheIndicatorCountsAndTheNotificationNames()
    {
      using var definition = Lifetime.Define();
      var (_, solution, commands, output) = MediationTests.Open(definition.Lifetime);
      // Both the set and the get echo the value, which gives the two identical lines checked
      // below.
      commands.Run("set DpaSettings.Thresholds[SqlRecordCount] 20");
      commands.Run("get DpaSettings.Thresholds[SqlRecordCount]");
      commands.Run("model print NotificationsModel");

      // With the record threshold at 20, run one has only Orders over it (150, not 3), and run two
      // has both over it (400 and 21).
      foreach (var (ordersRecords, clientsRecords) in new[] { (150, 3), (400, 21) })
      {
        commands.Run("run App");
        commands.Run($"collect sql App.Orders.Load {ordersRecords} select * from Orders");
        commands.Run($"collect sql App.Clients.Load {clientsRecords} select * from Clients");
        commands.Run("collect alloc App.Cache.Fill System.Byte[] 20000000");
        commands.Run("run exit 0");
      }

      // Orders merges into one issue whose metric becomes 400 and Clients adds 21, so the record
      // metrics total 421 once both runs are processed.
      var issues = MediationTests.Build<DPA.Core.Processing.IActualIssuesOverThreshold>(solution).ActualIssues;
      long[] Records() => issues.Values.Where(issue => issue.Type == IssueType.SqlRecordCount).Select(issue => issue.Metric).OrderBy(metric => metric).ToArray();
      Assert.True(SpinWait.SpinUntil(() => Records().Sum() == 21 + 400, TimeSpan.FromSeconds(20)));
      Assert.Equal(new[] { 21L, 400L }, Records());
      Assert.StartsWith("DpaSettings.Thresholds[SqlRecordCount] = 20\nDpaSettings.Thresholds[SqlRecordCount] = 20\n", output.ToString());
      // The last statusBarInfo line counts three issues: the two SQL record issues and one
      // allocation issue formed from both runs' 20000000-byte allocations.
      Assert.True(SpinWait.SpinUntil(() => output.ToString().Split('\n').Last(line => line.Contains("statusBarInfo")).Contains("issues 3 (allocation 1, sql 2, asp 0)"),
        TimeSpan.FromSeconds(20)));
      // the first run's notification, once its state is ready, names both kinds of its issues
      Assert.Contains("Body = Issues found (allocations: True, database: True, ASP.NET: False)", Assert.Single(output.ToString().Split('\n'), line => line.Contains("notification =")));
    }

    private static int Line([CallerLineNumber] int line = 0) => line;
    /// <summary>
    /// Returns its own line; the slow command is attributed to this method, so the issue's sequence
    /// point must be this line in this file.
    /// </summary>
    private static int Marked() => Line();
    private static string Source([CallerFilePath] string path = null) => path;

    [Fact]
    public void CommandsAreTimedAgainstMillisecondThresholdsWhileTheIssuesAreProcessingAndShownAtTheirSequencePoints()
    {
      using var definition = Lifetime.Define();
      var (_, solution, commands, output) = MediationTests.Open(definition.Lifetime);
      // The test assembly and its PDB are copied in as Tests.*, so frames in this class resolve
      // sequence points from the PDB beside the module.
      foreach (var extension in new[] { ".dll", ".pdb" })
        File.Copy(Path.ChangeExtension(typeof(ActualIssuesTests).Assembly.Location, extension), Path.Combine(solution.SolutionDirectory, "Tests" + extension));
      commands.Run("run App");
      var actual = MediationTests.Build<IActualIssuesOverThreshold>(solution);
      // The collector session is found by the process id printed after "started as " and before
      // the next comma.
      var collector = Collector.Session(int.Parse(output.ToString().Split("started as ")[1].Split(',')[0]));
      var session = Assert.Single(MediationTests.Build<IActiveSessionsEvents>(solution).Sessions);
      // While the run is still live, the issue set is Processing.
      Assert.Equal(ProcessingState.Processing, actual.State.Value);
      var published = new List<Suspicion>();
      session.OnSuspicion.Advise(definition.Lifetime, published.Add);
      // 1 ms and 400 ms: only the second is over the 300 ms default
      collector.SqlCommand("App.Reports.Ping", 1, "select 1", TimeSpan.FromMilliseconds(1));
      collector.SqlCommand(typeof(ActualIssuesTests).FullName + "." + nameof(Marked), 1, "select * from Reports", TimeSpan.FromMilliseconds(400));
      commands.Run("run exit 0");

      Assert.True(SpinWait.SpinUntil(() => actual.State.Value == ProcessingState.Ready, TimeSpan.FromSeconds(20)), "still processing");
      var issue = Assert.Single(actual.ActualIssues.Values);
      Assert.Equal(IssueType.SqlCommandDuration, issue.Type);
      Assert.InRange(issue.Metric, TimeSpan.FromMilliseconds(400).Ticks, TimeSpan.FromMilliseconds(400).Ticks + 2); // the collector's events are a tick apart

      // the matcher passes a suspicion under its threshold only when it matches a known issue
      var matcher = MediationTests.Build<ISuspicionMatcher>(solution);
      var known = Assert.Single(published, suspicion => suspicion.Type == IssueType.SqlCommandDuration);
      Assert.True(matcher.PrefilterSuspicion(known, session.Info, false));
      // Same stack, but the payload "select 1" matches no known issue, so it is filtered out.
      Assert.False(matcher.PrefilterSuspicion(new Suspicion<SqlCommandDurationIssuePayload, SqlCommandDurationOccurrencePayload>(IssueType.SqlCommandDuration,
        known.RuntimeStackTrace, new SqlCommandDurationIssuePayload("select 1"), default), session.Info, false));

      // the method's frame gets the sequence point of its IL offset from the PDB beside its module, and the editor shows the issue there
      var point = Assert.Single(issue.StackTrace.StackFrames).SequencePoint;
      Assert.Equal((Marked(), Source()), (point.StartLine, point.Document.Path));
      commands.Run("daemon " + Source());
      commands.Run("set DpaSettings.IsHighlightingsOn false");
      commands.Run("daemon " + Source());
      // The output is split at the echo of turning highlighting off: before it the tooltip appears
      // at the marked line, after it no tooltip appears.
      var shown = output.ToString().Split("IsHighlightingsOn = False");
      Assert.Contains($"{nameof(ActualIssuesTests)}.cs:{Marked()}: Tooltip", shown[0]);
      Assert.DoesNotContain($"{nameof(ActualIssuesTests)}.cs:{Marked()}: Tooltip", shown[1]);
    }
  }
}
