/*
 * Tests the coverage browser model that the backend exposes to the front end through the protocol
 * host's solution model. The first test checks that the workspace id is published, and that saving
 * writes the open snapshot to the path read from the front-end dialog input; it returns null on
 * success and an error text when no snapshot is open. The second test checks that each statistics
 * type selected on the front end sets the tree configurator's group, session id or selected
 * element ids, following the active unit test session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Application.UI.Controls;
using JetBrains.Core;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.Lifetimes;
using JetBrains.Rider.Backend.Features.UnitTesting.Sessions;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part008
{
  public class SolutionCoverageBrowserPresenterTests
  {
    [Fact]
    public void FrontEndSeesTheWorkspaceAndSavesItsSnapshotWhereTheDialogSays()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      // The browser is reached through the protocol host's front-end model for the current
      // solution, as a front end would see it.
      var browser = shell.Container.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetDotCoverModel().SolutionCoverageBrowser;
      // A freshly opened solution is expected to hold exactly one workspace.
      var workspace = solution.GetComponent<IWorkspacesRegistry>().Workspaces.Single();
      Assert.Equal(workspace.GetComponent<WorkspaceId>().ToString(), browser.WorkspaceId.Value);

      var file = Path.Combine(solution.SolutionDirectory, "saved.dcvr");
      // Adds one record; the saved file is expected to hold its fields as tab-separated text, with
      // the single trailing value "7".
      workspace.SnapshotContainer.Value.GetComponent<CoverageSnapshot>().Add("App", "App.Calc", "Add", 0, 2, new[] { "7" });
      // The dialog answer is read from this reader as one line, so the path is followed by a
      // newline.
      shell.Container.GetComponent<FrontEndDialogs>().Input = new StringReader(file + "\n");
      // A null answer means the save succeeded; the file is then checked for the record.
      Assert.Null(browser.SaveData.Sync(Unit.Instance));
      Assert.Equal("App\tApp.Calc\tAdd\t0\t2\t7", File.ReadAllText(file).Trim());

      workspace.SnapshotContainer.SetValue(null);
      shell.Container.GetComponent<FrontEndDialogs>().Input = new StringReader(file + "\n");
      // With no snapshot open, the call returns an error text instead of a fault.
      Assert.Equal("Snapshot is not open", browser.SaveData.Sync(Unit.Instance));
    }

    [Fact]
    public void StatisticsScopeFollowsTheTypeAndTheTestsSelectedInTheActiveSession()
    {
      using var definition = Lifetime.Define();
      var (commands, solution, _) = Tests.Part013.CoverUnitTestsTests.Start(definition.Lifetime, "1 A Tests1 pass", "2 B Tests1 pass", "3 C Tests2 pass");
      var browser = solution.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetDotCoverModel().SolutionCoverageBrowser;
      // Cast to the concrete type to read its active group, session id and element ids.
      var configurator = (UnitTestsCoverageTreeConfigurator) solution.GetComponent<IWorkspacesRegistry>().Workspaces.Single()
        .SnapshotContainer.Value.GetComponent<IUnitTestsCoverageTreeConfigurator>();
      // Launching the tests creates the session that becomes the active one.
      commands.Run("launch Run");
      var descriptor = (RiderUnitTestSessionDescriptor) solution.GetComponent<RiderUnitTestSessionConductor>().ActiveSession.Value;

      browser.StatisticsType.Value = RdDotCoverCoverageTreeStatisticsType.TotalInUnitTestSession;
      Assert.Equal(("Session", descriptor.Session.Id.ToString()), (configurator.ActiveGroup, configurator.ActiveSessionId));
      browser.StatisticsType.Value = RdDotCoverCoverageTreeStatisticsType.SelectedInUnitTestSession;
      // Selecting nodes 1 and 3 in the session's tree shows up as the string ids "1" and "3" in
      // the configurator, waited for up to 20 seconds.
      descriptor.RdSession.TreeDescriptor.SelectedNodes.Value = new List<int> { 1, 3 };
      SpinWait.SpinUntil(() => configurator.ActiveElementIds.Count == 2, 20000);
      Assert.Equal(new[] { "1", "3" }, configurator.ActiveElementIds);
      // A second launch makes a new active session, and the configurator must switch to its id.
      commands.Run("launch Run 2");
      Assert.True(SpinWait.SpinUntil(() => configurator.ActiveSessionId == solution.GetComponent<RiderUnitTestSessionConductor>().ActiveSession.Value.Session.Id.ToString(), 20000));
      browser.StatisticsType.Value = RdDotCoverCoverageTreeStatisticsType.Total;
      // Switching back to Total sets the group to "Total".
      Assert.Equal("Total", configurator.ActiveGroup);
    }
  }
}
