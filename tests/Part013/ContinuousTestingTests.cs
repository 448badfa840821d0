/*
 * Checks which tests an explicit continuous run picks. After a full run, a test added later does
 * get run. A test that passed and was not touched keeps its earlier Success even though it now
 * fails. Switching the mode to RunAll reruns that test and records the failure.
 */
using System;
using System.Linq;
using System.Threading;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using Xunit;

namespace Tests.Part013
{
  public class ContinuousTestingTests
  {
    [Fact]
    public void ExplicitRunRunsOnlyDirtyTestsInTheDirtyTestsMode()
    {
      using var definition = Lifetime.Define();
      var (commands, solution, _) = CoverUnitTestsTests.Start(definition.Lifetime, "1 Passed Tests1 pass", "2 Failed Tests1 fail");
      commands.Run("set ContinuousTestingSettings.CoverTestsWithoutCoverageInfo false");
      commands.Run("set ContinuousTestingSettings.ContinuousTestingMode RunNewAndOutdated");
      commands.Run("launch Run");
      commands.Run("test 3 Fresh Tests2 pass");
      commands.Run("continuous on");
      var tests = solution.GetComponent<UnitTestElementRepository>().Elements.Cast<UnitTestElement>().ToList();
      // Makes the first test fail from now on, so any rerun of it turns its result to Failed.
      tests[0].Fails = true;

      commands.Run("continuous run");
      var facade = solution.GetComponent<IUnitTestingFacade>();
      UnitTestResultOutcome? Result(int test) => facade.ResultManager.GetResult(facade.GetContinuousTestingSession(), tests[test].Id);
      Assert.True(SpinWait.SpinUntil(() => Result(2) == UnitTestResultOutcome.Success, TimeSpan.FromSeconds(20)));
      // Still Success, which shows this mode did not rerun the first test.
      Assert.Equal(UnitTestResultOutcome.Success, Result(0));

      commands.Run("set ContinuousTestingSettings.ContinuousTestingMode RunAll");
      commands.Run("continuous run");
      // Under RunAll the first test is rerun and its new failure shows within twenty seconds.
      Assert.True(SpinWait.SpinUntil(() => Result(0) == UnitTestResultOutcome.Failed, TimeSpan.FromSeconds(20)));
    }
  }
}
