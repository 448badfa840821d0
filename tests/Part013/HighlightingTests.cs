/*
 * Checks the coverage highlighting and the marker tooltips. The first test runs one action twice
 * and compares the printed highlighting state with the stored setting. The other tests build
 * tooltips from a covered launch, from counts, or from lists of statement infos, and compare the
 * resource keys in the text.
 */
using System.IO;
using System.Linq;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;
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

      // Run twice, each time followed by 'coverage', so the printed state goes off and then on,
      // while the setting read between the two runs stays True.
      commands.Run("action 5353");
      commands.Run("coverage");
      commands.Run("get HighlightingSettings.HighlightingEnabled");
      commands.Run("action 5353");
      commands.Run("coverage");

      Assert.Equal(new[] { "Highlighting off", "Highlighting on" }, CoverUnitTestsTests.Lines(output, "Highlighting "));
      Assert.Contains("HighlightingSettings.HighlightingEnabled = True", output.ToString());
    }

    [Fact]
    public void MarkerTooltipsOfTheEditorCountTheUncoveredStatementsAndTheFailedTests()
    {
      using var definition = Lifetime.Define();
      var (commands, _, output) = CoverUnitTestsTests.Start(definition.Lifetime, "1 AddsTwo Tests1 pass App|App.Calc|Add|0 App|App.Calc|Add|1", "2 AddsZero Tests1 fail App|App.Calc|Add|0");
      // Covers test 2 alone, whose one statement is Add 0. Add 1 therefore shows 0 hits, 1 of 2
      // statements count as covered, and the failed test 2 yields the OneTestFailed part.
      commands.Run("launch Cover 2");
      commands.Run("coverage");

      Assert.Contains("App App.Calc.Add #1: 0 hits, tests", CoverUnitTestsTests.Lines(output));
      Assert.Contains("Covered 1 of 2 statements", output.ToString());
      Assert.Contains("Marker App App.Calc.Add: LineMarkerTooltip_OneStatementCovered, LineMarkerTooltip_OneStatementUncovered", output.ToString());
      Assert.Contains("Marker App App.Calc.Add by tests: LineMarkerTooltip_SomeStatementsPartlyCovered | LineMarkerTooltip_StatementICovered LineMarkerTooltip_OneTestFailed" +
        " | LineMarkerTooltip_StatementIUncovered | LineMarkerTooltip_ClickToSeeTheTests", output.ToString());
    }

    [Fact]
    public void SimpleTooltipCountsCoveredAndUncoveredStatements()
    {
      using var definition = Lifetime.Define();
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var builder = solution.GetComponent<ISimpleCoverageMarkerTooltipBuilder>();

      // From the expected texts: (1, 3) gives one covered and some uncovered, (0, 1) a single
      // uncovered statement, and false puts the document-changed note before the previous state.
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
      // Wraps a StatementInfo of the given status with UnitTestsCoverageDetails built from the
      // tests and failed counts.
      StatementCoverageInfo<IUnitTestsCoverageDetails> Statement(StatementRangeStatus status, int tests, int failed = 0) =>
        new StatementCoverageInfo<IUnitTestsCoverageDetails>(new StatementInfo(status), new UnitTestsCoverageDetails(tests, failed, 0, false));

      // The seven statements alternate between even indexes with no tests and odd ones with one
      // failing test. The header therefore says partly covered, and the lines start with an
      // uncovered statement and then a covered one with a failure.
      var lines = builder.BuildTooltip(Enumerable.Range(0, 7).Select(i => Statement(StatementRangeStatus.Normal, i % 2, i % 2)).ToList()).Lines.Select(l => l.Text).ToList();
      Assert.Equal(new[] { "LineMarkerTooltip_SomeStatementsPartlyCovered", "", "LineMarkerTooltip_StatementIUncovered", "LineMarkerTooltip_StatementICovered LineMarkerTooltip_OneTestFailed" },
        lines.Take(4));
      // Not all seven statements are listed: the list ends with '...', then a blank line and the
      // click hint.
      Assert.Equal(new[] { "...", "", "LineMarkerTooltip_ClickToSeeTheTests" }, lines.Skip(lines.Count - 3));

      var added = builder.BuildTooltip(new[] { Statement(StatementRangeStatus.New, 0), Statement(StatementRangeStatus.New, 0) });
      // When every statement is New, the tooltip is the single code-added line.
      Assert.Equal("LineMarkerTooltip_CodeHasBeenAdded", added.ToString());
      var changed = builder.BuildTooltip(new[] { Statement(StatementRangeStatus.Modified, 2), Statement(StatementRangeStatus.New, 0) }).Lines.Select(l => l.Text).ToList();
      // A modified statement among new ones gives the changed-since-build header and the previous
      // state of the covered statement.
      Assert.Equal(new[] { "LineMarkerTooltip_CodeChangedSinceBuild", "", "LineMarkerTooltip_PreviousState LineMarkerTooltip_OneStatementCoveredByTests" }, changed.Take(3));
    }
  }
}
