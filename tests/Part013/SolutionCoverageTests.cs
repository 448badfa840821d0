/*
 * Checks solution coverage behaviour after cover launches. One test checks when the browser is
 * asked to show, according to the activation setting. The other checks that excluding a type drops
 * it from the snapshot and adds an exclude filter.
 */
using System.Linq;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part013
{
  public class SolutionCoverageTests
  {
    [Fact]
    public void BrowserIsAskedToShowOnCoverLaunchesAsTheSettingSays()
    {
      using var definition = Lifetime.Define();
      var (commands, _, output) = CoverUnitTestsTests.Start(definition.Lifetime, "1 AddsTwo Tests1 pass App|App.Calc|Add|0");
      commands.Run("model print DotCoverModel.SolutionCoverageBrowser.WorkspaceId");
      // Counts activation requests in the printed model changes by splitting the output on the
      // marker text.
      int Requests() => output.ToString().Split("activationRequested = <unit>").Length - 1;
      void Launch(string host, string activationType)
      {
        commands.Run("set SolutionCoverageSettings.CoverageBrowserActivationType " + activationType);
        commands.Run("launch " + host);
      }

      Launch("Run", "Always");
      Launch("Cover", "FirstTime");
      Launch("Cover", "FirstTime");
      // The three launches above yield one request in total, and Never then Always add exactly one
      // more.
      Assert.Equal(1, Requests());
      Launch("Cover", "Never");
      Launch("Cover", "Always");
      Assert.Equal(2, Requests());
    }

    [Fact]
    public void ExcludedTypeLeavesTheSolutionCoverageAtOnceAndGetsAFilter()
    {
      using var definition = Lifetime.Define();
      var (commands, solution, output) = CoverUnitTestsTests.Start(definition.Lifetime, "1 Adds Tests1 pass App|App.Calc|Add|0", "2 Parses Tests2 pass App|App.Parser|Parse|0");
      commands.Run("launch Cover");

      commands.Run("exclude App App.Calc");
      commands.Run("get FilteringSettings.ExcludeCoverageFilters");
      Assert.Equal(new[] { "App.Parser" }, CoverUnitTestsTests.Snapshot(solution).Statements.Select(s => s.Type));
      // The added filter uses the module and class given to 'exclude', with '*' for process and
      // function.
      Assert.Contains("= -:module=App;process=*;class=App.Calc;function=*", output.ToString());
    }
  }
}
