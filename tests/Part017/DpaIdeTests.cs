/*
 * Exercises the profiler analysis services of the IDE against a solution opened in a shared shell,
 * with both the backend and the frontend end of the same protocol model at hand. A value fired or
 * set on one end is asserted on the other. Most tests build the service under test by hand from
 * small stubs and from proxies that record calls, so only the wiring between the service, the
 * settings and the model is checked. The class lifetime owns the shell, the solution and every
 * subscription made under it, and Dispose ends them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Model.Id;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Settings;
using DPA.Core.ShellComponents;
using JetBrains.Application.Threading;
using JetBrains.Application.Settings;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part017
{
  public class DpaIdeTests : IDisposable
  {
    /// <summary>
    /// Parent of all lifetimes in the class; xUnit builds a new instance for each test, so each
    /// test gets its own shell and solution.
    /// </summary>
    private readonly LifetimeDefinition myLifetime = Lifetime.Define();
    private readonly SolutionImpl mySolution;
    /// <summary>
    /// Backend end of the model, where the services under test subscribe; myFrontend is the far end
    /// that assertions read and fire.
    /// </summary>
    private readonly DpaModel myBackend;
    private readonly DpaModel myFrontend;

    public DpaIdeTests()
    {
      var shell = Host.Program.StartShell(myLifetime.Lifetime);
      // analysis off: no solution scope of the solution's own writes to the models these tests read
      shell.Container.GetComponent<ISettingsStore>().BindToContextLive(myLifetime.Lifetime, ContextRange.ApplicationWide).SetValue(DpaSettings.IsEnabledExpr, false);
      mySolution = shell.OpenSolution(myLifetime.Lifetime, Directory.CreateTempSubdirectory().FullName);
      myFrontend = shell.Container.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetDpaModel();
      myBackend = mySolution.GetComponent<DpaModelContainer>().Model;
    }

    public void Dispose() => myLifetime.Terminate();

    /// <summary>Records the calls made to the interface it stands for.</summary>
    public class Recorder : DispatchProxy
    {
      /// <summary>
      /// Entries look like "Name(arg1, arg2)", with each argument written by its ToString, so enums
      /// print as member names, e.g. "DpaRunCancelled(Run, UserRequest)".
      /// </summary>
      public readonly List<string> Calls = new List<string>();

      protected override object Invoke(MethodInfo method, object[] args)
      {
        Calls.Add(method.Name + "(" + string.Join(", ", args) + ")");
        // Every call returns null, so nothing flows back from the proxy to the caller.
        return null;
      }
    }

    /// <summary>
    /// Does no thread switching: signals and properties pass through unchanged, a bound property is
    /// created at once, and OnRun actions run at once on the calling thread.
    /// </summary>
    private sealed class ScopeRunner : IScopeRunner
    {
      public void Run() { }
      public JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(JetBrains.Collections.Viewable.ISignal<T> sourceSignal) => sourceSignal;
      public IViewableProperty<T> GetMainThreadProperty<T>(IViewableProperty<T> sourceProperty) => sourceProperty;
      public IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default) => bind();
      public void OnRun(Action action) => action();
    }

    private sealed class ScopeFactory : IPresentationScopeFactory
    {
      public readonly List<(Lifetime Lifetime, BuildConfigurationInfo Info)> Scopes = new List<(Lifetime, BuildConfigurationInfo)>();
      /// <summary>
      /// Locked because the service may create scopes off the test thread, which polls Scopes while
      /// it waits.
      /// </summary>
      public void CreatePresentationScope(Lifetime lifetime, BuildConfigurationInfo info) { lock (Scopes) Scopes.Add((lifetime, info)); }
    }

    [Fact]
    public void EachActiveConfigurationGetsItsOwnPresentationScope()
    {
      var configurations = mySolution.GetComponent<IActiveConfigurationManager>();
      var factory = new ScopeFactory();
      // The service is not kept; it stays subscribed through myLifetime and is expected to open a
      // scope for the current configuration, possibly on another thread, hence the polling with a
      // 20 second limit.
      new ActiveConfigurationManagerService(configurations, factory, mySolution.GetComponent<IShellLocks>(), new ScopeRunner(), myLifetime.Lifetime);
      Assert.True(System.Threading.SpinWait.SpinUntil(() => factory.Scopes.Count == 1, 20000));
      // Switching the active configuration must open a second scope and end the first one's
      // lifetime.
      configurations.ActiveConfigurationAndPlatform.Value = SolutionConfigurationsEx.CreateSolutionConfigurationAndPlatform(new RdConfigurationAndPlatform("Release", "x64"));
      Assert.True(System.Threading.SpinWait.SpinUntil(() => factory.Scopes.Count == 2, 20000));

      // Names put " | " between configuration and platform, while the identity uid below joins
      // them with a bare "|".
      Assert.Equal(new[] { "Debug | Any CPU", "Release | x64" }, factory.Scopes.ConvertAll(s => s.Info.Name));
      Assert.Equal("Release|x64", factory.Scopes[1].Info.Identity.Uid);
      Assert.False(factory.Scopes[0].Lifetime.IsAlive);
      Assert.True(factory.Scopes[1].Lifetime.IsAlive);
    }

    [Fact]
    public void MissingConfigurationsMapToNullAndAPlaceholderName()
    {
      // A null configuration maps to the shared missing singleton, and converting that back gives
      // null, so the missing case round-trips.
      var missing = SolutionConfigurationsEx.CreateSolutionConfigurationAndPlatform(null);
      Assert.Same(MissingSolutionConfigurationAndPlatform.Instance, missing);
      Assert.Null(SolutionConfigurationsEx.CreateRdConfigurationAndPlatform(missing));
      Assert.Equal("Unknown configuration", missing.CreateName());
      // CreateName also accepts a null receiver and returns the same placeholder.
      Assert.Equal("Unknown configuration", ((RdConfigurationAndPlatform) null).CreateName());
    }

    [Fact]
    public void FrontendStatisticsReachTheUsagesCollector()
    {
      var collector = DispatchProxy.Create<IDpaUsagesCollector, Recorder>();
      // The subscription listens on the backend, while the events below fire on the frontend, so
      // they must cross the protocol to reach the collector.
      new FrontendStatisticsSubscription(myBackend, collector, myLifetime.Lifetime);

      myFrontend.Statistics.Value.IssuesNotificationShown.Fire(Unit.Instance);
      myFrontend.Statistics.Value.ReportDpaCancelled.Fire(new DpaCancelledArgs(RunType.Debug, JetBrains.Rider.Model.DpaCancelReason.EtwSessionIsNoMoreAvailable));
      myFrontend.Statistics.Value.ReportDpaCancelled.Fire(new DpaCancelledArgs(RunType.Run, JetBrains.Rider.Model.DpaCancelReason.UserRequest));

      // Order and arguments follow the firing order, with each run type and cancel reason passed
      // through unchanged.
      Assert.Equal(new[] { "IssuesNotificationShown()", "DpaRunCancelled(Debug, EtwSessionIsNoMoreAvailable)", "DpaRunCancelled(Run, UserRequest)" },
        ((Recorder) collector).Calls);
    }

    private sealed class HighlightingSettings : IHighlightingSettingsService
    {
      public IProperty<bool> HighlightingsEnabled { get; } = new Property<bool>("HighlightingsEnabled", true);
    }

    [Fact]
    public void HighlightingSettingFollowsTheFrontendBothWays()
    {
      var settings = new HighlightingSettings();
      new HighlightingsSettingsSubscription(settings, myBackend, myLifetime.Lifetime);
      // Checked before any change, so the settings' initial true must already have been pushed to
      // the frontend.
      Assert.True(myFrontend.HighlightigsEnabled.Value);

      // A frontend write must reach the settings property; the reverse direction is checked next.
      myFrontend.HighlightigsEnabled.Value = false;
      Assert.False(settings.HighlightingsEnabled.Value);
      settings.HighlightingsEnabled.Value = true;
      Assert.True(myFrontend.HighlightigsEnabled.Value);
    }

    /// <summary>
    /// Issue source driven by hand: issues are added to ActualIssues, and State starts at
    /// Processing and is moved by casting it to IDataController.
    /// </summary>
    private sealed class IssuesOverThreshold : IActualIssuesOverThreshold
    {
      public IssuesOverThreshold(Lifetime lifetime) { ActualIssues = new DictionaryEvents<IssueId, Issue>(lifetime, "ActualIssues"); }
      public IDictionaryEvents<IssueId, Issue> ActualIssues { get; }
      public IAsyncDataProvider<ProcessingState> State { get; } = DataProviders.CreateAsync(ProcessingState.Processing);
    }

    private sealed class CollectorHost : IPresentationCollectorHost
    {
      /// <summary>
      /// Starts true; tests set it false to drive the host-not-running paths.
      /// </summary>
      public ViewableProperty<bool> Running { get; } = new ViewableProperty<bool>(true);
      public IReadonlyProperty<bool> HostIsRunning => Running;
      public void RunEtwHost() { }
      public void ScheduleStatusUpdates() { }
    }

    [Fact]
    public void IndicatorShowsIssueCountsAndStateAtTheFrontend()
    {
      // Child of the class lifetime, so the test can end the indicator pipeline alone and check
      // the frontend's reset state.
      using var scope = Lifetime.Define(myLifetime.Lifetime);
      var locks = mySolution.GetComponent<IShellLocks>();
      var issues = new IssuesOverThreshold(scope.Lifetime);
      var host = new DpaHost(scope.Lifetime, myBackend, new IconHostBase(), mySolution);
      var collector = new CollectorHost();
      // Issues flow from IssuesOverThreshold through the throttling counts into
      // IndicatorIssuesCount, and the updater combines those counts, the processing state and the
      // collector's running flag into the frontend's status bar info.
      new IndicatorUpdater(new IndicatorIssuesCount(locks, new IssuesThrottlingCounts(issues, locks, scope.Lifetime), scope.Lifetime),
        new PresentingProcessingStateProvider(issues), host, collector, mySolution.GetComponent<ISettingsStore>(), scope.Lifetime);
      // Right after creation the bar shows in progress, zero issues and four icons.
      Assert.Equal((StatusBarState.IN_PROGRESS, 0, 4), (myFrontend.StatusBarInfo.Value.State, myFrontend.StatusBarInfo.Value.IssuesCount, myFrontend.StatusBarInfo.Value.Icons.Count));

      // The counts are read right after Add with no wait, so the step from zero to one is expected
      // at the frontend at once.
      issues.ActualIssues.Add(new IssueId(1), new Issue(new IssueId(1), IssueType.AllocationLoh, null, null, 100));
      var info = myFrontend.StatusBarInfo.Value;
      // The single LOH allocation issue counts in the total and in the allocation bucket only.
      Assert.Equal((StatusBarState.IN_PROGRESS, 1, 1, 0, 0), (info.State, info.IssuesCount, info.AllocationIssuesCount, info.SqlIssuesCount, info.AspIssuesCount));

      ((IDataController<ProcessingState>) issues.State).Value = ProcessingState.Ready;
      // Ready with an issue present gives ERROR and a single icon whose name contains
      // FinishedErrors.
      Assert.Equal(StatusBarState.ERROR, myFrontend.StatusBarInfo.Value.State);
      Assert.Contains("FinishedErrors", Assert.Single(myFrontend.StatusBarInfo.Value.Icons).Name);
      collector.Running.Value = false;
      // A stopped collector host overrides the finished state.
      Assert.Equal(StatusBarState.DISABLED_BY_REMOTE_OR_ADMIN, myFrontend.StatusBarInfo.Value.State);

      // Ending the scope must reset the frontend to DISABLED with no issues.
      scope.Terminate();
      Assert.Equal((StatusBarState.DISABLED, 0), (myFrontend.StatusBarInfo.Value.State, myFrontend.StatusBarInfo.Value.IssuesCount));
    }

    [Fact]
    public void IssuesNotificationIsPublishedOnceWhenAFinishedRunHasIssues()
    {
      var locks = mySolution.GetComponent<IShellLocks>();
      var settings = mySolution.GetComponent<ISettingsStore>();
      var issues = new IssuesOverThreshold(myLifetime.Lifetime);
      var publisher = DispatchProxy.Create<INotificationsPublisher, Recorder>();
      var counts = new IndicatorIssuesCount(locks, new IssuesThrottlingCounts(issues, locks, myLifetime.Lifetime), myLifetime.Lifetime);
      new DpaNotificationsService(settings, new ScopeProcessingState(issues), counts, publisher, myLifetime.Lifetime);
      var state = (IDataController<ProcessingState>) issues.State;

      // This run finishes with no issues and must publish nothing.
      state.Value = ProcessingState.Ready;
      state.Value = ProcessingState.Processing;
      issues.ActualIssues.Add(new IssueId(1), new Issue(new IssueId(1), IssueType.SqlCommandCount, null, null, 5));
      // Processing then Ready with one SQL issue is the only transition expected to publish.
      state.Value = ProcessingState.Ready;
      state.Value = ProcessingState.Processing;
      // Another finished run over the same issue set must not publish again.
      state.Value = ProcessingState.Ready;
      // A second service created over a state already at Ready must not publish either.
      new DpaNotificationsService(settings, new ScopeProcessingState(issues), counts, publisher, myLifetime.Lifetime);

      Assert.Equal(new[] { "ShowIssuesNotification(False, True, False)" }, ((Recorder) publisher).Calls);
    }

    [Fact]
    public void CollectorNoticesAreShownOnceEachAndOnlyForTheirCause()
    {
      var publisher = DispatchProxy.Create<INotificationsPublisher, Recorder>();
      var collector = new CollectorHost();
      var signals = new DPA.Core.Processing.Impl.SessionSignals();
      new ControllerNotificationsService(mySolution.GetComponent<ISettingsStore>(), collector, signals, publisher, myLifetime.Lifetime);

      // Two start errors with different codes are fired, and only one insufficient-resource notice
      // is expected from them.
      signals.SessionStartErrorSignal.Fire(5);
      signals.SessionStartErrorSignal.Fire(1450);
      collector.Running.Value = false;
      collector.Running.Value = true;
      // The host stops, restarts and stops again, yet only one no-host notice is expected.
      collector.Running.Value = false;

      Assert.Equal(new[] { "ShowInsufficientResourceEtwNotification()", "ShowNoEtwHostNotification()" }, ((Recorder) publisher).Calls);
    }

    [Fact]
    public void EveryIssueKindHasATextHelpTopicAndIcon()
    {
      foreach (var type in Enum.GetValues<IssueType>())
      {
        // Called only to show it does not throw for any defined kind; its result is not checked.
        type.HelpKeyword();
        Assert.NotNull(type.PresentDescription());
        Assert.NotNull(type.IconId());
      }
      // The test expects zero not to be a defined kind and IconId to reject it with
      // ArgumentOutOfRangeException.
      Assert.Throws<ArgumentOutOfRangeException>(() => ((IssueType) 0).IconId());
    }
  }
}
