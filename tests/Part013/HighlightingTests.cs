using System.IO;
using System.Linq;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;
using JetBrains.dotCover.Ide.Core.Workspaces.Model.Interface;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part013
{
  public class HighlightingTests
  {
    [Fact]
    public void ToggleActionFlipsTheSnapshotHighlightingButNotTheSetting()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var output = new StringWriter();
      var commands = new Host.HostCommands(shell, solution, output);

      commands.Run("action 5353");
      commands.Run("get HighlightingSettings.HighlightingEnabled");

      var workspace = shell.Container.GetComponent<IActiveWorkspaceTracker>().ActiveWorkspace.Value;
      Assert.False(workspace.SnapshotContainer.Value.GetComponent<ISnapshotHighlightingState>().HighlightingEnabled.Value);
      Assert.Contains("Action 5353 executed", output.ToString());
      Assert.Contains("HighlightingSettings.HighlightingEnabled = True", output.ToString());
    }

    [Fact]
    public void SimpleTooltipCountsCoveredAndUncoveredStatements()
    {
      using var definition = Lifetime.Define();
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var builder = solution.GetComponent<ISimpleCoverageMarkerTooltipBuilder>();

      Assert.Equal("LineMarkerTooltip_OneStatementCovered, LineMarkerTooltip_SomeStatementsUncovered", builder.BuildTooltip(1, 3, true).ToString());
      Assert.Equal("LineMarkerTooltip_StatementUncovered", builder.BuildTooltip(0, 1, true).ToString());
      Assert.Equal("LineMarkerTooltip_DocumentChangedSinceCoverageAnalysis\n\nLineMarkerTooltip_PreviousState LineMarkerTooltip_SomeStatementsCovered",
        builder.BuildTooltip(2, 0, false).ToString());
    }

    [Fact]
    public void UnitTestTooltipListsAtMostFiveStatementsAndItsTests()
    {
      using var definition = Lifetime.Define();
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var builder = solution.GetComponent<IUnitTestsCoverageMarkerTooltipBuilder>();
      StatementCoverageInfo<IUnitTestsCoverageDetails> Statement(StatementRangeStatus status, int tests, int failed = 0) =>
        new StatementCoverageInfo<IUnitTestsCoverageDetails>(new StatementInfo(status), new UnitTestsCoverageDetails(tests, failed, 0, false));

      var lines = builder.BuildTooltip(Enumerable.Range(0, 7).Select(i => Statement(StatementRangeStatus.Normal, i % 2, i % 2)).ToList()).Lines.Select(l => l.Text).ToList();
      Assert.Equal(new[] { "LineMarkerTooltip_SomeStatementsPartlyCovered", "", "LineMarkerTooltip_StatementIUncovered", "LineMarkerTooltip_StatementICovered LineMarkerTooltip_OneTestFailed" },
        lines.Take(4));
      Assert.Equal(new[] { "...", "", "LineMarkerTooltip_ClickToSeeTheTests" }, lines.Skip(lines.Count - 3));

      var added = builder.BuildTooltip(new[] { Statement(StatementRangeStatus.New, 0), Statement(StatementRangeStatus.New, 0) });
      Assert.Equal("LineMarkerTooltip_CodeHasBeenAdded", added.ToString());
      var changed = builder.BuildTooltip(new[] { Statement(StatementRangeStatus.Modified, 2), Statement(StatementRangeStatus.New, 0) }).Lines.Select(l => l.Text).ToList();
      Assert.Equal(new[] { "LineMarkerTooltip_CodeChangedSinceBuild", "", "LineMarkerTooltip_PreviousState LineMarkerTooltip_OneStatementCoveredByTests" }, changed.Take(3));
    }
  }
}
