/*
 * Tests how the backend relays a Roslyn worker to the front end, using an in-process test host.
 * The constructor writes a one-project solution with an analyzer reference, opens it, and turns
 * Roslyn and its analyzers on from the front-end model. Tests then play the worker by filling in a
 * worker session and assert on the front-end model, the analysis pause flag and the tree's
 * diagnostic nodes. Each test gets a fresh solution, which Dispose tears down with the lifetime.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Application;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.ProjectModel.View;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References;
using JetBrains.ReSharper.Daemon;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host.Models;
using Xunit;

namespace Tests.Part021
{
  public class RoslynHostTests : System.IDisposable
  {
    private readonly LifetimeDefinition myLifetime = Lifetime.Define();
    private readonly SolutionImpl mySolution;
    private readonly RiderWorkerHost myWorkerHost;
    private readonly RoslynFrontendModel myFrontend;
    private readonly IProject myProject;
    private readonly Host.HostCommands myHost;
    private readonly StringWriter myOutput = new StringWriter();

    public RoslynHostTests()
    {
      var folder = Directory.CreateTempSubdirectory().FullName;
      // Targets net8.0 and references one analyzer, lib/Checks.dll, which the diagnostic test
      // finds as the single analyzer reference.
      File.WriteAllText(Path.Combine(folder, "App.csproj"),
        "<Project><PropertyGroup><TargetFramework>net8.0</TargetFramework></PropertyGroup><ItemGroup><Analyzer Include='lib/Checks.dll' /></ItemGroup></Project>");
      var shell = Host.Program.StartShell(myLifetime.Lifetime);
      mySolution = shell.OpenSolution(myLifetime.Lifetime, folder);
      myHost = new Host.HostCommands(shell, mySolution, myOutput);
      myWorkerHost = mySolution.GetComponent<RiderWorkerHost>();
      myFrontend = shell.Container.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetRoslynFrontendModel();
      myProject = mySolution.GetAllProjects().Single();
      // Enabling Roslyn and its analyzers from the front end reaches the worker end: a worker is connected.
      myFrontend.RoslynEnabled.Value = true;
      myFrontend.RoslynAnalyzersEnabled.Value = true;
    }

    /// <summary>
    /// Terminating the lifetime closes the shell and the solution opened under it.
    /// </summary>
    public void Dispose() => myLifetime.Terminate();

    /// <summary>
    /// Sets a new worker session holding project 'App' (matched by the project's guid) with net8.0
    /// content marked loaded; each call replaces the previous session.
    /// </summary>
    private RoslynProjectSession OpenWorkerSession()
    {
      var session = new RoslynProjectSession();
      myWorkerHost.WorkerModel.Session.Value = session;
      var project = new RoslynProjectModel(myProject.Guid);
      session.Projects.Add("App", project);
      var content = new RoslynProjectContentModel();
      project.Content.Add("net8.0", content);
      content.LoadComplete.Value = true;
      return session;
    }

    [Fact]
    public void WorkerReadinessPausesAndResumesAnalysis()
    {
      Assert.True(myWorkerHost.RoslynEnabled.Value);
      // The reported worker pid equals this test process's id.
      Assert.Equal(System.Environment.ProcessId, myFrontend.CurrentRoslynProcessPid.Value);
      var analysis = mySolution.GetComponent<SolutionAnalysisConfiguration>();
      var session = OpenWorkerSession();
      // A loaded session whose states are not Ready pauses solution analysis and keeps RoslynReady
      // false.
      Assert.True(analysis.Paused.Value);
      Assert.False(myFrontend.RoslynReady.Value);

      // Once both states are Ready, analysis resumes and the icon is neither busy nor flagged,
      // with the analyzers-present message.
      session.ChangeState.Value = ChangeState.Ready;
      session.ApplyingChangeState.Value = ApplyingChangeState.Ready;
      Assert.True(myFrontend.RoslynReady.Value);
      Assert.False(analysis.Paused.Value);
      Assert.Equal(new RoslynStatusIcon(false, false, "RoslynFrontendHost_RoslynAnalyzersArePresentInSolution"), myFrontend.StatusBarIcon.Value);

      // Going back to Scheduled pauses analysis again and marks the icon busy.
      session.ChangeState.Value = ChangeState.Scheduled;
      Assert.False(myFrontend.RoslynReady.Value);
      Assert.True(analysis.Paused.Value);
      Assert.True(myFrontend.StatusBarIcon.Value.IsBusy);
    }

    [Fact]
    public void TurningAnalyzersOffInTheFrontEndLeavesTheWorkerRunning()
    {
      myFrontend.RoslynAnalyzersEnabled.Value = false;
      // Only the analyzers flag follows the front end; Roslyn stays on and the worker model
      // remains.
      Assert.False(myWorkerHost.RoslynAnalyzersEnabled.Value);
      Assert.True(myWorkerHost.RoslynEnabled.Value);
      Assert.NotNull(myWorkerHost.WorkerModel);
    }

    [Fact]
    public void LoadMessagesReachTheFrontEndUnderTheProjectName()
    {
      var content = OpenWorkerSession().Projects["App"].Content["net8.0"];
      // An Error-severity message becomes one front-end error under project 'App' with its flag
      // true, and it raises HasIssues.
      content.LoadMessages.Add(new RoslynLoadMessage("Missing SDK", RoslynSeverity.Error));
      Assert.Equal(new[] { new RoslynBackendToFrontendError("App", "Missing SDK", true) }, myFrontend.RoslynErrors);
      Assert.True(myFrontend.StatusBarIcon.Value.HasIssues);
      content.LoadMessages.Clear();
      Assert.Empty(myFrontend.RoslynErrors);
    }

    [Fact]
    public void WorkerExitShowsTheIssueAndClearsThePid()
    {
      OpenWorkerSession();
      // Killing the worker clears the pid and sets the issue icon with the unexpected-exit
      // message.
      myWorkerHost.KillWorker();
      Assert.Null(myFrontend.CurrentRoslynProcessPid.Value);
      Assert.Equal(new RoslynStatusIcon(false, true, "RoslynFrontendHost_RoslynWorkerExitedUnexpectedly"), myFrontend.StatusBarIcon.Value);
      // The host's worker commands then report that no worker is connected.
      myHost.Run("worker state Ready");
      // Trim plus exact equality means nothing else was printed.
      Assert.Equal("Error: No worker is connected", myOutput.ToString().Trim());
    }

    [Fact]
    public void SelfProfilingSessionRelaysStatusResultAndStop()
    {
      myHost.Run("worker profile");
      // The test waits for SelfProfilingModelIsReady before calling into the model.
      Assert.True(SpinWait.SpinUntil(() => myFrontend.SelfProfilingModelIsReady.Value, TimeSpan.FromSeconds(30)));
      var session = myFrontend.StartProfilingSession.Sync(new ProfilingSessionArg("Timeline", "/tmp/snapshots"));
      // The relays outlive the call's answer: status, the front end's stop and the result pass.
      Assert.True(SpinWait.SpinUntil(() => session.Status.Value == "Profiling Timeline", TimeSpan.FromSeconds(30)));
      session.Stop.Fire(JetBrains.Core.Unit.Instance);
      // The result is the folder, the profiler name and .snapshot: /tmp/snapshots + /Timeline +
      // .snapshot.
      Assert.True(SpinWait.SpinUntil(() => session.Result.Value == "/tmp/snapshots/Timeline.snapshot", TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public void AnalyzerDiagnosticsFollowTheWorkerAnalyzerMapUnderTheSameKey()
    {
      var session = OpenWorkerSession();
      var view = mySolution.GetComponent<ProjectModelViewHost>();
      var reference = myProject.GetAnalyzerReferences().Single();
      // Builds a new analyzer on each call, tied to this project's guid, name and framework, so
      // re-adding never reuses a removed instance.
      RoslynAnalyzer Analyzer()
      {
        var analyzer = new RoslynAnalyzer("CHK001", "Checks", "Title", "Description", "https://example.org/CHK001");
        analyzer.Projects.Add(new RoslynProjectToTargetFramework(myProject.Guid, "App", "net8.0"));
        return analyzer;
      }
      // Names of the diagnostic nodes under the single analyzer reference from the project file.
      string[] Diagnostics() => view.GetChildrenItems(reference).OfType<IRoslynAnalyzerDiagnostic>().Select(d => d.Name).ToArray();

      // The map key differs from the diagnostic id: removing and adding again must still line up.
      session.Analyzers.Add("Checks:CHK001", Analyzer());
      Assert.Equal(new[] { "CHK001" }, Diagnostics());
      session.Analyzers.Remove("Checks:CHK001");
      Assert.Empty(Diagnostics());
      session.Analyzers.Add("Checks:CHK001", Analyzer());
      Assert.Equal(new[] { "CHK001" }, Diagnostics());
      // A new worker session replaces the map: the old map's diagnostics go, its key is free again,
      // and the old map is no longer followed.
      var next = OpenWorkerSession();
      Assert.Empty(Diagnostics());
      next.Analyzers.Add("Checks:CHK001", Analyzer());
      session.Analyzers.Remove("Checks:CHK001");
      Assert.Equal(new[] { "CHK001" }, Diagnostics());
      // Switching the worker off removes every diagnostic from the tree.
      myWorkerHost.SetRoslynEnabled(false);
      Assert.Empty(Diagnostics());
    }

    [Fact]
    public void AnAnalyzerReferenceAddedOnDiskGetsTheWorkersDiagnosticWhenTheSolutionReadsItsProjects()
    {
      // Enters the worker's map before its reference exists on disk; its second argument, like
      // 'Checks' above, equals the name of the reference it shows under.
      var analyzer = new RoslynAnalyzer("STY001", "Style", "Title", "", "");
      analyzer.Projects.Add(new RoslynProjectToTargetFramework(myProject.Guid, "App", "net8.0"));
      OpenWorkerSession().Analyzers.Add("Style:STY001", analyzer);
      // Adds a second Analyzer item to the project file in place.
      File.WriteAllText(myProject.Location, File.ReadAllText(myProject.Location).Replace("</ItemGroup>", "<Analyzer Include='lib/Style.dll' /></ItemGroup>"));
      // The solution reads its projects again while the worker's map holds the analyzer: the added
      // reference is announced and gets its diagnostic.
      mySolution.GetComponent<SolutionProjects>().Reload();
      var reference = myProject.GetAnalyzerReferences().Single(r => r.Name == "Style");
      Assert.Equal(new[] { "STY001" }, mySolution.GetComponent<ProjectModelViewHost>().GetChildrenItems(reference).OfType<IRoslynAnalyzerDiagnostic>().Select(d => d.Name));
    }
  }
}
