using System.IO;
using System.Threading;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.ViewModel.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part013
{
  public class CoverageIndicatorTests
  {
    [Fact]
    public void IndicatorFollowsTheLastRunWhileContinuousTestingIsOn()
    {
      using var definition = Lifetime.Define();
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var indicator = solution.GetComponent<ICoverageIndicatorViewModel>();
      var maintainer = solution.GetComponent<IContinuousTestingMaintainer>();
      indicator.Enable.Value = true;
      indicator.UseCustomHeader.Value = true;
      maintainer.LastRun.Value = new RunResult(false, 0, 3);
      Assert.Null(indicator.CustomHeader.Value);

      solution.GetComponent<IContinuousTestingController>().Enable();
      Assert.True(SpinWait.SpinUntil(() => indicator.State.Value == CoverageIndicatorState.Success, 20000));
      Assert.Equal("dotCover: StatusBarIndicator_Tooltip_TestsPassed", indicator.Tooltip.Value.ToString());
      Assert.NotNull(indicator.CustomHeader.Value);

      maintainer.IsTestsRunning.Value = true;
      maintainer.LastRun.Value = new RunResult(true, 1, 0);
      Assert.True(SpinWait.SpinUntil(() => indicator.State.Value == CoverageIndicatorState.InProgressFailed, 20000));
      Assert.Equal("dotCover: StatusBarIndicator_Tooltip_BuildFailed", indicator.Tooltip.Value.ToString());
    }
  }
}
