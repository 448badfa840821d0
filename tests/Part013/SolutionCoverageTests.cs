using System;
using System.IO;
using System.Linq;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Interactive.Core.Filtering.Actions;
using JetBrains.dotCover.Workspace.Contract.Filtering;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using Xunit;

namespace Tests.Part013
{
  public class SolutionCoverageTests
  {
    [Fact]
    public void BrowserIsActivatedOnceALaunchExecutesAsTheSettingSays()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var commands = new Host.HostCommands(shell, solution, new StringWriter());
      var activator = solution.GetComponent<ISolutionCoverageBrowserActivator>();
      var requests = 0;
      activator.ActivationRequested.Advise(definition.Lifetime, _ => requests++);
      var session = new UnitTestSession(Guid.NewGuid(), definition.Lifetime, c => new IUnitTestElement[0], null);
      void Launch(string activationType)
      {
        commands.Run("set SolutionCoverageSettings.CoverageBrowserActivationType " + activationType);
        var launch = new UnitTestLaunch(definition.Lifetime, solution, session, new IUnitTestElement[0], null);
        activator.ActivateOnUnitTestLaunchStarted(launch, true);
        launch.StageStatus.Value = UnitTestLaunchStageStatus.Executing;
      }

      Launch("Never");
      Launch("FirstTime");
      Assert.Equal(1, requests);
      solution.GetComponent<ISolutionCoverageWorkspaceController>().TryExecuteWithWorkspace(w =>
        w.SnapshotContainer.Value.GetComponent<CoverageSnapshot>().Add("App", "App.Calc", "Add", 0, 1, new string[0]));
      Launch("FirstTime");
      Launch("Always");
      Assert.Equal(2, requests);
    }

    [Fact]
    public void ExcludedNodesLeaveTheSolutionCoverageAtOnceAndGetAFilter()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var output = new StringWriter();
      CoverageSnapshot snapshot = null;
      ExcludeNodesAndCreateCoverageFilterRoutine routine = null;
      solution.GetComponent<ISolutionCoverageWorkspaceController>().TryExecuteWithWorkspace(w =>
      {
        snapshot = w.SnapshotContainer.Value.GetComponent<CoverageSnapshot>();
        routine = w.SnapshotContainer.Value.GetComponent<ExcludeNodesAndCreateCoverageFilterRoutine>();
      });
      snapshot.Add("App", "App.Calc", "Add", 0, 1, new string[0]);
      snapshot.Add("App", "App.Parser", "Parse", 0, 1, new string[0]);

      routine.Execute(new[] { new CoverageNodeId("App", "App.Calc") });
      new Host.HostCommands(shell, solution, output).Run("get FilteringSettings.ExcludeCoverageFilters");
      Assert.Equal(new[] { "App.Parser" }, snapshot.Statements.Select(s => s.Type));
      Assert.Contains("= -:module=App;process=*;class=App.Calc;function=*", output.ToString());
    }
  }
}
