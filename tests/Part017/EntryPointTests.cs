/*
 * Checks the profiler's start-up and shut-down paths against a real shell and solution. The
 * analysis and mediation scopes must appear after the solution opens and go away when the setting
 * is turned off. Closing a solution at varying moments during setup must log no registration or
 * cancellation errors. The throttled issue count must publish zero crossings at once. Background
 * work is awaited by polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BeatyBit.Armature;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part017
{
  public class EntryPointTests
  {
    private static void WaitFor(Func<bool> condition)
    {
      // Polls up to 200 times, 50 ms apart, about ten seconds at most; the final assert makes a
      // timeout fail the test.
      for (var i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
      Assert.True(condition());
    }

    [Fact]
    public void OpeningTheSolutionRunsTheAnalysisAndMediationScopesAndSwitchingItOffEndsThem()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var facade = solution.GetComponent<DpaProcessorFacadeProvider>().ProcessorFacade;
      var settings = solution.GetComponent<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide);

      var scopes = solution.GetComponent<SolutionScopeComponent>();

      WaitFor(() => facade.Value != null && scopes.ControllerScope != null);
      // Once setup is done, the processor facade and the solution scope are the same object.
      Assert.Same(facade.Value, scopes.SolutionScope);
      Assert.NotNull(scopes.Mediator);

      // Turning analysis off must tear down both the facade and the mediator.
      settings.SetValue(DpaSettings.IsEnabledExpr, false);
      WaitFor(() => facade.Value == null && scopes.Mediator == null);
    }

    private sealed class RegistrationErrors : ILogEventListener
    {
      public readonly List<string> Messages = new List<string>();

      public void OnLogEvent(LogEvent logEvent)
      {
        // Keeps messages of events whose innermost exception is an ArmatureException or an
        // OperationCanceledException; the lock covers log calls from other threads.
        if (logEvent.Exception?.GetBaseException() is ArmatureException or OperationCanceledException)
          lock (Messages) Messages.Add(logEvent.Message);
      }
    }

    [Fact]
    public void ClosingTheSolutionWhileItsScopesAreSetUpStopsTheSetupWithoutErrors()
    {
      using var logging = Lifetime.Define();
      var errors = new RegistrationErrors();
      LogManager.Instance.AddOmnipresentLogger(logging.Lifetime, errors, LoggingLevel.WARN);
      // Each pass opens a solution and the using ends its lifetime after the delay, so shutdown
      // hits setup at a different point each time.
      foreach (var delay in new[] { 0, 10, 30, 60, 100, 150, 250, 400, 700, 1000, 1300 })
      {
        using var definition = Lifetime.Define();
        Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
        Thread.Sleep(delay);
      }
      // Gives setup work still unwinding from the last pass time to log before the check.
      Thread.Sleep(1000);
      lock (errors.Messages) Assert.Empty(errors.Messages);
    }

    [Fact]
    public void IssueCountCrossingZeroIsPublishedAtOnceOtherChangesAfterTheInterval()
    {
      using var definition = Lifetime.Define();
      var issues = new CollectionEvents<string>("Issues");
      var count = issues.ThrottlingCountController(definition.Lifetime, new ShellLocks(), TimeSpan.FromMilliseconds(300));

      issues.Add("first");
      Assert.Equal(1, count.Value);
      // One to two is not a zero crossing, so the value stays 1 until the 300 ms interval passes.
      issues.Add("second");
      Assert.Equal(1, count.Value);
      WaitFor(() => count.Value == 2);
      issues.Remove("first");
      // Reaching zero is published at once, even within the interval.
      issues.Remove("second");
      Assert.Equal(0, count.Value);
    }
  }
}
