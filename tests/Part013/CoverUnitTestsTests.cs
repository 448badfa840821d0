/*
 * Holds shared helpers for the coverage tests, plus tests of launching, covering and command
 * errors. Start builds a two-project solution, opens it in a shell and registers the given tests
 * through the host's 'test' command; the other test classes call Start, Lines and Snapshot. Tests
 * drive the host with text commands. They read results from the output, the coverage snapshot, the
 * raw snapshot files on disk and the session notifications.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Application.UI.Controls;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.Rider.Backend.Features.UnitTesting.Sessions;
using Xunit;

namespace Tests.Part013
{
  public class CoverUnitTestsTests
  {
    /// <summary>The host on a solution of two test projects, with the tests given as the test framework discovers them.</summary>
    internal static (Host.HostCommands Commands, JetBrains.ProjectModel.SolutionImpl Solution, StringWriter Output) Start(Lifetime lifetime, params string[] tests)
    {
      // Each test string reads id, name, project, pass or fail, then statements as
      // Module|Type|Method|Index, as the error messages checked in
      // MistakesInTheCommandsAreToldAndChangeNothing show.
      var folder = FiltersAndCommentsTests.Solution(("Tests1", "", ""), ("Tests2", "", ""));
      var shell = Host.Program.StartShell(lifetime);
      var solution = shell.OpenSolution(lifetime, folder);
      var output = new StringWriter();
      var commands = new Host.HostCommands(shell, solution, output);
      foreach (var test in tests) commands.Run("test " + test);
      return (commands, solution, output);
    }

    /// <summary>The lines the host printed that begin with the text.</summary>
    internal static string[] Lines(StringWriter output, string start = "") => output.ToString().Replace("\r", "").Split('\n').Where(l => l.StartsWith(start)).ToArray();

    /// <summary>
    /// Returns the workspace's CoverageSnapshot, or null if TryExecuteWithWorkspace does not run
    /// the callback.
    /// </summary>
    internal static CoverageSnapshot Snapshot(JetBrains.ProjectModel.ISolution solution)
    {
      CoverageSnapshot snapshot = null;
      solution.GetComponent<ISolutionCoverageWorkspaceController>().TryExecuteWithWorkspace(w => snapshot = w.SnapshotContainer.Value.GetComponent<CoverageSnapshot>());
      return snapshot;
    }

    [Fact]
    public void CoverLaunchMergesTheSnapshotsOfEachProcessDeletesThemAndTheReportShowsThem()
    {
      using var definition = Lifetime.Define();
      var rawFiles = new RawSnapshotFiles(Path.Combine(Path.GetTempPath(), "JetBrainsHost", "Snapshots"));
      // Expected merge: statement Add 0 is hit by tests 1 and 2, giving 2 hits, and Add 1 by test
      // 1 alone; the System.Runtime statement does not appear in the snapshot.
      var (commands, solution, output) = Start(definition.Lifetime, "1 AddsTwo Tests1 pass App|App.Calc|Add|0 App|App.Calc|Add|1 System.Runtime|System.Math|Max|0",
        "2 AddsZero Tests2 fail App|App.Calc|Add|0");

      commands.Run("launch Cover");
      Assert.Contains(": AddsTwo Success, AddsZero Failed", output.ToString());
      Assert.Equal(new[] { "Add 0 2 1,2", "Add 1 1 1" }, Snapshot(solution).Statements.Select(s => $"{s.Method} {s.Index} {s.Hits} {string.Join(",", s.Tests)}"));
      // The raw files written during this launch must be deleted; RawSnapshotFiles ignores any
      // that existed before the test.
      Assert.True(SpinWait.SpinUntil(() => rawFiles.New().Length == 0, 20000));
      // the launch has ended: its coverage analysis is no longer shown as in progress
      var notifications = solution.GetComponent<IUnitTestSessionNotificationSinksRegistry>()
        .GetOrCreateNotificationsSink(solution.GetComponent<RiderUnitTestSessionConductor>().ActiveSession.Value.Session);
      Assert.True(SpinWait.SpinUntil(() => notifications.Notifications.Count == 0, 20000));

      var report = Path.Combine(solution.SolutionDirectory, "report.html");
      var dialogs = solution.GetComponent<FrontEndDialogs>();
      (dialogs.Input, dialogs.Output) = (new StringReader(report + "\nn\n"), output);
      commands.Run("action ExportHtmlReportAction");
      Assert.Contains("<td>App.Calc</td><td>Add</td><td>2</td><td>2</td>", File.ReadAllText(report));
    }

    [Fact]
    public void LaunchBuildsFirstAndAFailedBuildRunsNoTests()
    {
      using var definition = Lifetime.Define();
      var (commands, _, output) = Start(definition.Lifetime, "1 AddsTwo Tests1 pass");
      commands.Run("build Tests1");
      output.GetStringBuilder().Clear();

      commands.Run("launch Run");
      // The output must start with 'Build failed', followed by the session line with the test not
      // run.
      Assert.Matches("^Build failed\r?\nSession .*: AddsTwo not run", output.ToString());
    }

    [Fact]
    public void MistakesInTheCommandsAreToldAndChangeNothing()
    {
      using var definition = Lifetime.Define();
      var (commands, solution, output) = Start(definition.Lifetime, "1 AddsTwo Tests1 pass");
      foreach (var command in new[] { "test 1 Again Tests1 pass", "test 2 Bad Tests1 pass App|App.Calc|Add", "launch Run 9", "continuous of", "build NoSuch" })
        commands.Run(command);

      Assert.Equal(new[] { "Error: Test 1 is already known", "Error: 'App|App.Calc|Add' is no statement: Module|Type|Method|Index", "Error: No test 9",
        "Error: No continuous testing mode 'of': on, off or run", "Error: No project 'NoSuch'" }, Lines(output)[1..^1]);
      // Only the test from Start remains registered, and no continuous session was created.
      Assert.Single(solution.GetComponent<UnitTestElementRepository>().Elements);
      Assert.Null(solution.GetComponent<IUnitTestingFacade>().GetContinuousTestingSession());
    }

    [Fact]
    public void CoverHostIsNotAvailableForOldDotNetCoreOutsideWindows()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var cover = shell.Container.GetComponent<UnitTestHost>().GetProvider("Cover");
      var provider = new UnitTestProvider("xunit");
      HostProviderAvailability For(string framework) =>
        cover.GetAvailability(new UnitTestElement(1, "T", provider, targetFrameworkId: JetBrains.Util.Dotnet.TargetFrameworkIds.TargetFrameworkId.Create(framework)));

      Assert.Equal(HostProviderAvailability.Available, For("net8.0"));
      Assert.Equal(HostProviderAvailability.Available, For("netcoreapp2.1"));
      // netcoreapp1.1 is available to the Cover host on Windows alone; the newer frameworks are
      // available on any system.
      Assert.Equal(OperatingSystem.IsWindows() ? HostProviderAvailability.Available : HostProviderAvailability.NotAvailable, For("netcoreapp1.1"));
    }

    /// <summary>
    /// Remembers the *.raw files present at construction so that New returns just those that
    /// appeared later; a missing folder counts as no files.
    /// </summary>
    private class RawSnapshotFiles
    {
      private readonly string myFolder;
      private readonly string[] myOld;
      public RawSnapshotFiles(string folder) { myFolder = folder; myOld = Files(); }
      private string[] Files() => Directory.Exists(myFolder) ? Directory.GetFiles(myFolder, "*.raw") : new string[0];
      public string[] New() => Files().Except(myOld).ToArray();
    }
  }
}
