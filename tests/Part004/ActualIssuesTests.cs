using System;
using System.Linq;
using System.Threading;
using DPA.Core.Model;
using JetBrains.Lifetimes;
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
  }
}
