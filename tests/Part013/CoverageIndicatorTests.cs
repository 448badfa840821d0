using System.Linq;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part013
{
  public class CoverageIndicatorTests
  {
    [Fact]
    public void IndicatorShowsTheContinuousTestingRunsAndTheFailedBuildsThatAbortThem()
    {
      using var definition = Lifetime.Define();
      var (commands, _, output) = CoverUnitTestsTests.Start(definition.Lifetime, "1 Adds Tests1 pass App|App.Calc|Add|0", "2 Parses Tests2 pass App|App.Parser|Parse|0");
      commands.Run("set ContinuousTestingSettings.TriggerOnBuild true");
      commands.Run("indicator");
      commands.Run("continuous on");
      commands.Run("build");
      commands.Run("indicator");
      commands.Run("build Tests2");
      commands.Run("indicator");
      commands.Run("continuous run");
      commands.Run("indicator");

      Assert.Equal(new[] { "Indicator Normal: dotCover", "Indicator Success: dotCover: StatusBarIndicator_Tooltip_TestsPassed",
          "Indicator Failed: dotCover: StatusBarIndicator_Tooltip_BuildFailed", "Indicator Failed: dotCover: StatusBarIndicator_Tooltip_BuildFailed" },
        CoverUnitTestsTests.Lines(output, "Indicator"));
    }
  }
}
