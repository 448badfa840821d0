using System.IO;
using System.Threading;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using Xunit;

namespace Tests.Part013
{
  public class ContinuousTestingTests
  {
    [Fact]
    public void ExplicitTriggerRunsOnlyDirtyTestsInTheDirtyTestsMode()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var commands = new Host.HostCommands(shell, solution, new StringWriter());
      commands.Run("set ContinuousTestingSettings.CoverTestsWithoutCoverageInfo false");
      commands.Run("set ContinuousTestingSettings.ContinuousTestingMode RunNewAndOutdated");
      var provider = new UnitTestProvider("xunit");
      var passed = new UnitTestElement(1, "Passed", provider);
      var failed = new UnitTestElement(2, "Failed", provider) { Fails = true };
      var fresh = new UnitTestElement(3, "Fresh", provider);
      solution.GetComponent<UnitTestElementRepository>().Elements.AddRange(new[] { passed, failed, fresh });
      var facade = solution.GetComponent<IUnitTestingFacade>();
      var session = facade.GetOrCreateContinuousTestingSession(TestElementCriterion.From(new[] { passed, failed, fresh }));
      var results = facade.ResultManager;
      results.SetResult(session, passed.Id, UnitTestResultOutcome.Success);
      results.SetResult(session, failed.Id, UnitTestResultOutcome.Failed);
      solution.GetComponent<IContinuousTestingController>().Enable();
      passed.Fails = true;

      solution.GetComponent<IContinuousTestingExplicitTrigger>().Fire();
      Assert.Equal(UnitTestResultOutcome.Success, results.GetResult(session, fresh.Id));
      Assert.Equal(UnitTestResultOutcome.Success, results.GetResult(session, passed.Id));

      commands.Run("set ContinuousTestingSettings.ContinuousTestingMode RunAll");
      solution.GetComponent<IContinuousTestingExplicitTrigger>().Fire();
      Assert.True(SpinWait.SpinUntil(() => results.GetResult(session, passed.Id) == UnitTestResultOutcome.Failed, 20000));
    }
  }
}
