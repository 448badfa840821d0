// The host's coverage commands: they play the unit test framework's discovery, the IDE front end's
// unit test and status bar windows, and the editor, over the components the solution created.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Application.Threading;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.ViewModel.Interface;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.Ide.Core.Filtering.Model.Interface;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Interactive.Core.Filtering.Actions;
using JetBrains.dotCover.Workspace.Contract.Filtering;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Backend.Features.UnitTesting.Sessions;
using JetBrains.UI.RichText;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace Host
{
  public partial class HostCommands
  {
    private static readonly UnitTestProvider ourTestProvider = new UnitTestProvider("xunit");

    /// <summary>"test Id Name Project pass|fail [Module|Type|Method|Index ...]": the test framework
    /// discovers a test of the project that executes the statements.</summary>
    private void AddTest(string[] words)
    {
      var project = mySolution.GetAllProjects().FirstOrDefault(p => p.Name == words[3]) ?? throw new ArgumentException($"No project '{words[3]}'");
      if (mySolution.GetComponent<UnitTestElementRepository>().Elements.Any(t => t.Id.Value.ToString() == words[1]))
        throw new ArgumentException($"Test {words[1]} is already known");
      var malformed = words.Skip(5).FirstOrDefault(statement => statement.Split('|').Length != 4 || !int.TryParse(statement.Split('|')[3], out _));
      if (malformed != null)
        throw new ArgumentException($"'{malformed}' is no statement: Module|Type|Method|Index");
      var test = new UnitTestElement(int.Parse(words[1]), words[2], ourTestProvider, project: project) { Fails = words[4] == "fail" };
      foreach (var statement in words.Skip(5)) test.Executes.Add(statement);
      mySolution.GetComponent<UnitTestElementRepository>().Elements.Add(test);
      myOut.WriteLine($"Test {test.Id} '{test.ShortName}' in {project.Name}");
    }

    /// <summary>"launch Run|Cover [Id ...]": the front end runs the tests (all when none are named) in a
    /// new session that it makes the active one, and shows their outcomes.</summary>
    private void Launch(string[] words)
    {
      var provider = myShell.Container.GetComponent<UnitTestHost>().GetProvider(words[1]) ?? throw new ArgumentException($"No host '{words[1]}'");
      var tests = Tests(words.Skip(2));
      var session = mySolution.GetComponent<UnitTestSessionRepository>().CreateSession(Guid.NewGuid(), TestElementCriterion.From(tests));
      mySolution.GetComponent<RiderUnitTestSessionConductor>().ActiveSession.Value = new RiderUnitTestSessionDescriptor(session);
      var facade = mySolution.GetComponent<IUnitTestingFacade>();
      ReportBuilds(() => facade.LaunchManager.BuildAndRunSession(session, new UnitTestElements(session.Criterion.Value), provider, BuildPolicy.Automatic).Wait());
      myOut.WriteLine($"Session {session.Id}: {string.Join(", ", tests.Select(t => $"{t} {facade.ResultManager.GetResult(session, t.Id)?.ToString() ?? "not run"}"))}");
    }

    /// <summary>"continuous on|off|run": puts the known tests into continuous testing and turns it on,
    /// turns it off, or runs it now and waits until its launches end.</summary>
    private void Continuous(string mode)
    {
      if (mode != "on" && mode != "off" && mode != "run")
        throw new ArgumentException($"No continuous testing mode '{mode}': on, off or run");
      var controller = mySolution.GetComponent<IContinuousTestingController>();
      var tests = Tests(new string[0]);
      WaitForContinuousTesting(mode == "run", () => mySolution.GetComponent<IUnitTestingFacade>().Locks.ExecuteOrQueue("Continuous testing", () =>
      {
        if (mode == "on")
          controller.SetTests(mySolution.GetComponent<RiderUnitTestSessionConductor>().ActiveSession.Value?.Session, new UnitTestElements(TestElementCriterion.From(tests), tests), true);
        else if (mode == "off")
          controller.Disable();
        else
          mySolution.GetComponent<IContinuousTestingExplicitTrigger>().Fire();
      }));
      myOut.WriteLine($"Continuous testing {(controller.ContinuousTestingSession.Value == null ? "off" : "on")}");
    }

    /// <summary>"build [Project ...]": the user builds the solution; the named projects fail to compile,
    /// now and in later builds, until the next build command. Waits until the continuous testing
    /// launches the build starts end.</summary>
    private void Build(string[] words)
    {
      var unknown = words.Skip(1).FirstOrDefault(name => mySolution.GetAllProjects().All(p => p.Name != name));
      if (unknown != null)
        throw new ArgumentException($"No project '{unknown}'");
      var builder = mySolution.GetComponent<SolutionBuilder>();
      builder.Fails = project => words.Skip(1).Contains(project.Name);
      ReportBuilds(() => WaitForContinuousTesting(true, () => builder.Build(new SolutionBuilderRequest(BuildSessionTarget.Build, mySolution.GetAllProjects()))));
    }

    /// <summary>Runs the action and prints how each build that ends meanwhile went.</summary>
    private void ReportBuilds(Action action)
    {
      using var definition = Lifetime.Define(myShell.Lifetime);
      mySolution.GetComponent<SolutionBuilder>().RunningRequest.Change.Advise(definition.Lifetime, args =>
      {
        if (args.New == null && args.Old != null)
          myOut.WriteLine($"Build {(args.Old.Projects.All(p => p.Succeeded) ? "succeeded" : "failed")}");
      });
      action();
    }

    /// <summary>"daemon File": the editor shows a file of the solution and prints its highlightings, those of the
    /// daemon stages and those of the runtime analysis's issues at their sequence points.</summary>
    private void Daemon(string file)
    {
      var path = Path.GetFullPath(Path.Combine(mySolution.SolutionDirectory, file));
      var highlightings = mySolution.GetComponent<CSharpDaemon>().Highlight(path).Concat(IssueHighlightings(path)).ToList();
      myOut.WriteLine($"{file}: {highlightings.Count} highlightings");
      foreach (var info in highlightings)
        myOut.WriteLine($"{file}:{info.Range.StartOffset.ToDocumentCoords().Line.Value + 1}: {info.Highlighting.ToolTip}");
    }

    /// <summary>"exclude Module [Type]": the coverage tree's exclude action on a node of the solution coverage.</summary>
    private void Exclude(string[] words)
    {
      mySolution.GetComponent<ISolutionCoverageWorkspaceController>().TryExecuteWithWorkspace(workspace =>
        workspace.SnapshotContainer.Value.GetComponent<ExcludeNodesAndCreateCoverageFilterRoutine>().Execute(new[] { new CoverageNodeId(words[1], words.Length > 2 ? words[2] : null) }));
      ShowCoverage();
    }

    /// <summary>"coverage": the solution coverage's statements, the tests the browser's statistics count,
    /// whether the editor highlights the snapshot, and its marker tooltips of each method.</summary>
    private void ShowCoverage()
    {
      mySolution.GetComponent<ISolutionCoverageWorkspaceController>().TryExecuteWithWorkspace(workspace =>
      {
        var snapshot = workspace.SnapshotContainer.Value.GetComponent<CoverageSnapshot>();
        foreach (var s in snapshot.Statements)
          myOut.WriteLine($"{s.Module} {s.Type}.{s.Method} #{s.Index}: {s.Hits} hits, tests {string.Join(",", s.Tests)}".TrimEnd());
        var statistics = (UnitTestsCoverageTreeConfigurator) workspace.SnapshotContainer.Value.GetComponent<IUnitTestsCoverageTreeConfigurator>();
        myOut.WriteLine($"Covered {snapshot.CoveredStatements} of {snapshot.TotalStatements} statements; statistics: {statistics.ActiveGroup} {statistics.ActiveSessionId} {string.Join(",", statistics.ActiveElementIds)}".TrimEnd());
        myOut.WriteLine($"Highlighting {(workspace.SnapshotContainer.Value.GetComponent<ISnapshotHighlightingState>().HighlightingEnabled.Value ? "on" : "off")}");
        foreach (var method in snapshot.Statements.GroupBy(s => $"{s.Module} {s.Type}.{s.Method}"))
          ShowMarkerTooltips(method.Key, method.ToList());
      });
    }

    /// <summary>The editor's tooltips of a method's marker: its statements covered and not, and the
    /// tests that cover each, failed as their last result says.</summary>
    private void ShowMarkerTooltips(string method, System.Collections.Generic.IReadOnlyList<StatementCoverage> statements)
    {
      var results = mySolution.GetComponent<IUnitTestingFacade>().ResultManager;
      var sessions = mySolution.GetComponent<UnitTestSessionRepository>().Query().Reverse().ToList();
      bool Failed(string test) =>
        sessions.Select(session => results.GetResult(session, new Int32<IUnitTestElement>(int.Parse(test)))).FirstOrDefault(outcome => outcome != null) == UnitTestResultOutcome.Failed;
      string Text(RichTextBlock tooltip) => string.Join(" | ", tooltip.Lines.Select(line => line.Text).Where(text => text.Length > 0));
      var simple = mySolution.GetComponent<ISimpleCoverageMarkerTooltipBuilder>().BuildTooltip(statements.Count(s => s.Covered), statements.Count(s => !s.Covered), true);
      var unitTests = mySolution.GetComponent<IUnitTestsCoverageMarkerTooltipBuilder>().BuildTooltip(statements.Select(s => new StatementCoverageInfo<IUnitTestsCoverageDetails>(
        new StatementInfo(StatementRangeStatus.Normal), new UnitTestsCoverageDetails(s.Tests.Count, s.Tests.Count(Failed), 0, false))).ToList());
      myOut.WriteLine($"Marker {method}: {Text(simple)}");
      myOut.WriteLine($"Marker {method} by tests: {Text(unitTests)}");
    }

    /// <summary>"startup": the IDE's run that covers the startup project asks for its filters.</summary>
    private void ShowStartupProjectFilters()
    {
      var provider = mySolution.GetComponent<ICoverStartupProjectFiltersProvider>();
      var filters = provider.GetCoverageFilters();
      foreach (var filter in filters.IncludeFilters.Concat(filters.ExcludeFilters))
        myOut.WriteLine($"Startup project filter {CoverageFilterSettingsStringParser.ToSettingsString(filter)}");
      myOut.WriteLine($"Startup project attribute filters {string.Join(", ", provider.GetAttributeFilters().AttributeMasks)}");
    }

    /// <summary>"indicator": the status bar shows the coverage indicator and prints its state.</summary>
    private void ShowIndicator()
    {
      var indicator = mySolution.GetComponent<ICoverageIndicatorViewModel>();
      indicator.Enable.Value = true;
      // the indicator groups its updates over 100 ms: read it once a run in progress has ended
      SpinWait.SpinUntil(() => (indicator.State.Value & CoverageIndicatorState.InProgressNormal) == 0, TimeSpan.FromSeconds(20));
      Thread.Sleep(500);
      myOut.WriteLine($"Indicator {indicator.State.Value}: {indicator.Tooltip.Value}");
    }

    private IUnitTestElement[] Tests(System.Collections.Generic.IEnumerable<string> ids)
    {
      var tests = mySolution.GetComponent<UnitTestElementRepository>().Elements;
      return ids.Any() ? ids.Select(id => tests.FirstOrDefault(t => t.Id.Value.ToString() == id) ?? throw new ArgumentException($"No test {id}")).ToArray() : tests.ToArray();
    }

    /// <summary>Runs the action; where it may start continuous testing, waits until a launch has
    /// started (three seconds at most) and the session has had none for half a second since.</summary>
    private void WaitForContinuousTesting(bool mayStart, Action action)
    {
      var session = mySolution.GetComponent<IUnitTestingFacade>().GetContinuousTestingSession();
      using var definition = Lifetime.Define(myShell.Lifetime);
      var started = 0;
      session?.Launch.Change.Advise(definition.Lifetime, args => { if (args.New != null) Interlocked.Increment(ref started); });
      action();
      var start = DateTime.Now;
      for (var idle = 0; mayStart && session != null && idle < 10 && DateTime.Now < start.AddMinutes(1); Thread.Sleep(50))
        idle = session.Launch.Value == null && (started > 0 || DateTime.Now > start.AddSeconds(3)) ? idle + 1 : 0;
    }
  }
}
