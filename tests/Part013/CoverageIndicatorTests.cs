/*
 * Follows the coverage indicator through continuous testing. Each 'indicator' command prints one
 * line, expected to go from normal, to passed after the run triggered by the build, to build
 * failed after a failing build and after the explicit run that follows. It also watches the custom
 * header's last-run label until the label reports the build error count.
 */
using System.Linq;
using System.Threading;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.ViewModel.Interface;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using Xunit;

namespace Tests.Part013
{
  public class CoverageIndicatorTests
  {
    [Fact]
    public void IndicatorShowsTheContinuousTestingRunsAndTheFailedBuildsThatAbortThem()
    {
      using var definition = Lifetime.Define();
      var (commands, solution, output) = CoverUnitTestsTests.Start(definition.Lifetime, "1 Adds Tests1 pass App|App.Calc|Add|0", "2 Parses Tests2 pass App|App.Parser|Parse|0");
      commands.Run("set ContinuousTestingSettings.TriggerOnBuild true");
      commands.Run("indicator");
      var indicator = solution.GetComponent<ICoverageIndicatorViewModel>();
      indicator.UseCustomHeader.Value = true;
      commands.Run("continuous on");
      commands.Run("build");
      commands.Run("indicator");
      // the header's last run tells the errors of the build that failed (a later build state shows "-")
      var lastRun = (BeLabel) ((BeGrid) ((BeGrid) indicator.CustomHeader.Value).Items[0].Content).Items[2].Content;
      var lastRunTexts = new System.Collections.Concurrent.ConcurrentQueue<string>();
      // Each text the label takes is queued, because a later state may overwrite the error message
      // before the spin checks it.
      lastRun.Text.Advise(definition.Lifetime, lastRunTexts.Enqueue);
      commands.Run("build Tests2");
      commands.Run("indicator");
      Assert.True(SpinWait.SpinUntil(() => lastRunTexts.Contains("Last Run: 1 build errors."), 20000), string.Join("|", lastRunTexts));
      commands.Run("continuous run");
      commands.Run("indicator");

      Assert.Equal(new[] { "Indicator Normal: dotCover", "Indicator Success: dotCover: StatusBarIndicator_Tooltip_TestsPassed",
          "Indicator Failed: dotCover: StatusBarIndicator_Tooltip_BuildFailed", "Indicator Failed: dotCover: StatusBarIndicator_Tooltip_BuildFailed" },
        CoverUnitTestsTests.Lines(output, "Indicator"));
    }
  }
}
