/*
 * Tests the mediation layer through the test host. Each test opens a shell and solution under its
 * own lifetime and drives them with host commands or direct mediator calls. It then checks the
 * printed output, the front-end monitoring model, the issues built by the processing scope and the
 * usage-statistics records. Output is written from protocol threads, so the tests poll it with
 * SpinWait.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Core.Session.Impl;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using Xunit;

namespace Tests.Part004
{
  public class MediationTests
  {
    /// <summary>
    /// The mediator receives this configuration, and the processing scope is found by it, so both
    /// must name the same identity.
    /// </summary>
    internal static readonly BuildConfigurationInfo ActiveConfiguration = new() { Identity = new BuildConfigurationId("Debug|Any CPU"), Name = "Debug | Any CPU" };

    /// <summary>The shell and the solution as the host opens them, and the host's commands over them.</summary>
    internal static (Shell Shell, SolutionImpl Solution, Host.HostCommands Commands, StringWriter Output) Open(Lifetime lifetime)
    {
      // The shell and the solution live under the given lifetime; a new temp directory keeps each
      // test's solution apart.
      var shell = Host.Program.StartShell(lifetime);
      var solution = shell.OpenSolution(lifetime, Directory.CreateTempSubdirectory().FullName);
      var output = new HostOutput();
      return (shell, solution, new Host.HostCommands(shell, solution, output.Writer), output);
    }

    /// <summary>What the host prints, written from the protocol's threads and read while they write.</summary>
    internal sealed class HostOutput : StringWriter
    {
      /// <summary>
      /// Synchronized returns a wrapper whose members lock on the wrapper itself; ToString locks
      /// the same object, so it never reads the buffer mid-write.
      /// </summary>
      public HostOutput() => Writer = Synchronized(this);

      public TextWriter Writer { get; }

      public override string ToString()
      {
        lock (Writer) return base.ToString();
      }
    }

    /// <summary>
    /// Casts the scope for ActiveConfiguration to its concrete type to reach the builder that
    /// assembles the requested component.
    /// </summary>
    internal static T Build<T>(SolutionImpl solution) =>
      ((ProcessingScope) solution.GetComponent<SolutionScopeComponent>().SolutionScope.TryGetProcessingScope(ActiveConfiguration)).Builder.Build<T>();

    [Fact]
    public void RunStreamsWhatTheEnabledInspectionsAskForAndTheFrontendCountsTheCommandOverTheThreshold()
    {
      using var definition = Lifetime.Define();
      var (shell, solution, commands, output) = Open(definition.Lifetime);
      // Turning off the connection-count inspection makes the connection event below answer 'Not
      // asked for by the analysis'.
      solution.GetComponent<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide)
        .SetIndexedValue(DpaSettings.EnableInspectionsExpr, IssueType.SqlConnectionCount, false);

      // No process is running yet, so this prints the first expected error.
      commands.Run("run exit");
      commands.Run("run App debug");
      commands.Run("collect bogus");
      // 150 records goes over the record-count threshold and 3 does not, as the single issue
      // asserted below shows.
      commands.Run("collect sql App.Orders.Load 150 select * from Orders");
      commands.Run("collect sql App.Orders.Load 3 select * from Clients");
      commands.Run("collect connection App.Db.Open 12");
      commands.Run("run exit 0");

      // the exited process's monitoring session is removed on the front end too
      Assert.True(SpinWait.SpinUntil(() => output.ToString() is var text && text.Contains("issues 1 (allocation 0, sql 1, asp 0)")
        && text.Contains("monitoringToolModel.dotNetSessions.[1] = <null>"), TimeSpan.FromSeconds(20)));
      var lines = output.ToString();
      var at = 0;
      // Each line must appear after the previous match: at becomes the found index plus one, so a
      // missing line gives IndexOf -1, at 0, and the assert fails with that line as its message.
      foreach (var line in new[] { "Error: No process is running", "collecting", "Error: Unknown runtime event 'bogus'", "Collected", "Collected", "Not asked for by the analysis" })
        Assert.True((at = lines.IndexOf(line, at) + 1) > 0, line);
      Assert.Contains("monitoringToolModel.dotNetSessions.[1] = ProtocolDotNetSession", lines);
      var issue = Assert.Single(Build<IActualIssuesOverThreshold>(solution).ActualIssues.Values);
      Assert.Equal((IssueType.SqlRecordCount, 150L), (issue.Type, issue.Metric));
      var initiated = Assert.Single(shell.Container.GetComponent<FeatureUsageLogger>().Records, r => r.EventId == "initiated");
      Assert.Equal(("Debug", "Start"), (initiated.Data["type"].ToString(), initiated.Data["mode"].ToString()));
    }

    [Fact]
    public void ProfilerAttachingToTheRunningProcessStopsItsCollection()
    {
      using var definition = Lifetime.Define();
      var (shell, _, commands, output) = Open(definition.Lifetime);
      var frontend = shell.Container.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetMonitoringToolModel();
      commands.Run("run App");
      // Reads the process id from the host's 'started as N,' text.
      var processId = int.Parse(output.ToString().Split("started as ")[1].Split(',')[0]);
      Assert.NotNull(Collector.Session(processId));
      Assert.Equal(1, frontend.DotNetSessions.Count);

      // Signalling the profiler-attached event for this id must end both the collector session and
      // the front-end session within the timeout.
      Assert.True(ProfilerEventMonitor.ProfilerEvent.Signal(DpaModeDetector.GetProfilerAttachedEventName(processId)));

      Assert.True(SpinWait.SpinUntil(() => Collector.Session(processId) == null && frontend.DotNetSessions.Count == 0, TimeSpan.FromSeconds(20)));
    }

    [Fact]
    public void ProcessAttachedUnderTheIdOfAnExitedOneGetsACollectorOfItsOwn()
    {
      using var definition = Lifetime.Define();
      var (_, solution, commands, output) = Open(definition.Lifetime);
      commands.Run("run App");
      var processId = int.Parse(output.ToString().Split("started as ")[1].Split(',')[0]);
      commands.Run("run exit");

      // Attaching under the exited process's id must give a session that is not dependent on the
      // old collector.
      var result = Host.HostCommands.Mediator(solution).OnProcessAttach(ActiveConfiguration, false, processId, "App.exe", false, new ProcessListenerEvents()).Result;
      Assert.False(result.IsDependent);
    }

    [Fact]
    public void FilteredProcessGetsNoAnalysisSessionAndTheFilteringIsCounted()
    {
      using var definition = Lifetime.Define();
      var (shell, solution, _, _) = Open(definition.Lifetime);
      solution.GetComponent<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide)
        .SetIndexedValue(DpaSettings.ExcludeFiltersExpr, "excluded.*", true);
      var mediator = Host.HostCommands.Mediator(solution);

      // With the exclude filter set, this start must create no session and log DpaProcessFiltered
      // with reason ProcessFilter.
      mediator.OnProcessStarting(ActiveConfiguration, false, "/work/app/Excluded.exe", new StartingEnvironmentVars(), new ProcessListenerEvents()).Wait();

      Assert.Empty(Build<IActiveSessionsEvents>(solution).Sessions);
      var filtered = Assert.Single(shell.Container.GetComponent<FeatureUsageLogger>().Records, r => r.EventId == "DpaProcessFiltered");
      Assert.Equal("ProcessFilter", filtered.Data["reason"]);
    }

    [Fact]
    public void NavigatingFromAStackTraceIsCountedApartFromExcludingAnIssue()
    {
      using var definition = Lifetime.Define();
      var (shell, solution, _, _) = Open(definition.Lifetime);

      // One navigation must add its own record and no IgnoreByFilterAction record.
      solution.GetComponent<ISolutionStatistics>().NavigateFromStacktraceAction(IssueType.SqlRecordCount);

      var records = shell.Container.GetComponent<FeatureUsageLogger>().Records;
      Assert.Single(records, r => r.EventId == "NavigateFromStacktraceAction");
      Assert.DoesNotContain(records, r => r.EventId == "IgnoreByFilterAction");
    }
  }
}
