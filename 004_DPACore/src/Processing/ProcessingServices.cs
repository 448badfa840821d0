using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Processing.Impl.ActualIssuesService;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Presentation;
using DPA.Core.Session;
using DPA.Core.Settings;
using JetBrains.Application.Settings;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Processing
{
  /// <summary>
  /// Collects what the enabled inspections read: runtime metadata always, and the events of each
  /// enabled inspection; allocation inspections under a debugger only when that is switched on.
  /// </summary>
  public class CollectorParametersService : ICollectorParametersService
  {
    private readonly IEnableInspectionsSettings myEnableInspectionsSettings;

    public CollectorParametersService(IEnableInspectionsSettings enableInspectionsSettings)
    {
      myEnableInspectionsSettings = enableInspectionsSettings;
    }

    public CollectorParameters GetCollectorParameters(bool underDebugging, bool isAttach, out ICollection<IssueType> activeInspections)
    {
      var allocationsAllowed = !underDebugging || myEnableInspectionsSettings.EnableAllocationsUnderDebugging.Value;
      activeInspections = myEnableInspectionsSettings.EnabledInspections.Value
        .Where(pair => pair.Value && (allocationsAllowed || !pair.Key.ToString().StartsWith("Allocation")))
        .Select(pair => pair.Key).ToList();
      return new CollectorParameters(activeInspections.Aggregate(CollectFlags.RuntimeMetadata, (flags, type) => flags | GetFlags(type)));
    }

    public CollectorParameters GetChildSessionCollectorParameters(CollectorParameters collectorParameters) => collectorParameters;

    private static CollectFlags GetFlags(IssueType issueType) => issueType switch
    {
      IssueType.AllocationClosure or IssueType.AllocationLoh or IssueType.AllocationTopSoh => CollectFlags.AllocationSampling,
      IssueType.SqlConnectionCount => CollectFlags.SystemSqlConnection | CollectFlags.MicrosoftSqlConnection,
      IssueType.AspControllerActionDuration => CollectFlags.AspController,
      IssueType.AspHandlerDuration => CollectFlags.AspHandler,
      IssueType.AspViewComponentDuration => CollectFlags.AspViewComponent,
      _ => CollectFlags.SystemSqlCommandBefore | CollectFlags.SystemSqlCommandAfter | CollectFlags.MicrosoftSqlCommandBefore | CollectFlags.MicrosoftSqlCommandAfter
    };
  }

  /// <summary>
  /// The thresholds of the settings, each issue type's default where none is set; the call tree is
  /// resolved accurately, with no tree threshold.
  /// </summary>
  public class InspectingRelevanceThreshold : IInspectingRelevanceThreshold
  {
    private readonly IThresholdSettings myThresholdSettings;
    private readonly IIssueTypeServiceLocator<IIssueThresholdSettings> myIssueThresholdSettings;

    public InspectingRelevanceThreshold(IThresholdSettings thresholdSettings, IIssueTypeServiceLocator<IIssueThresholdSettings> issueThresholdSettings)
    {
      myThresholdSettings = thresholdSettings;
      myIssueThresholdSettings = issueThresholdSettings;
    }

    public int IssuesCount => 100;

    public IReadOnlyDictionary<IssueType, long> GetThresholds() => System.Enum.GetValues<IssueType>().ToDictionary(type => type,
      type => myThresholdSettings.Thresholds.Value.TryGetValue(type, out var threshold) ? threshold : myIssueThresholdSettings[type].DefaultValue);
    public long? ResolveTreeThreshold => null;
  }

  /// <summary>
  /// The sessions of the processing scope, added when they start and removed when they finish.
  /// </summary>
  public class ActiveSessionsEvents : IActiveSessionsEvents
  {
    public ICollectionEvents<ISession> Sessions { get; } = new CollectionEvents<ISession>("Sessions");
    public IViewableProperty<int> ActiveSubscriptionsCount { get; } = new ViewableProperty<int>(0);
  }

  /// <summary>
  /// The issues over threshold of the scope, by issue id: the suspicions of its sessions (published
  /// only over their threshold) matched into issues, archived and merged by the merger; Processing
  /// while any session is active.
  /// </summary>
  public class ActualIssuesOverThreshold : IActualIssuesOverThreshold
  {
    public ActualIssuesOverThreshold(Lifetime lifetime, IActiveSessionsEvents activeSessions, ISuspicionMatcher matcher, IMerger merger, IIssuesArchive archive)
    {
      ActualIssues = merger.ActualIssues;
      void OnIssue(SessionIssue issue)
      {
        archive.AddIssue(issue);
        merger.AddIssue(issue);
      }
      matcher.OnNewIssue.Advise(lifetime, OnIssue);
      matcher.OnExistingIssue.Advise(lifetime, OnIssue);
      archive.OnIssueOutdated.Advise(lifetime, merger.OutdateIssue);
      activeSessions.Sessions.View(lifetime, (sessionLifetime, session) =>
      {
        myState.Value = ProcessingState.Processing;
        sessionLifetime.OnTermination(() => myState.Value = activeSessions.Sessions.Count == 0 ? ProcessingState.Ready : ProcessingState.Processing);
        session.OnSuspicion.Advise(sessionLifetime, suspicion => matcher.HandleSuspicion(suspicion, session));
        session.EvSessionFinished += () => merger.OnSessionFinished(session.Id);
      });
    }

    public IDictionaryEvents<IssueId, Issue> ActualIssues { get; }
    private readonly IAsyncDataController<ProcessingState> myState = DataProviders.CreateAsync(ProcessingState.Ready);
    public IAsyncDataProvider<ProcessingState> State => myState;
  }

  /// <summary>
  /// The editor highlighting switch, kept in the settings.
  /// </summary>
  public class HighlightingSettingsService : IHighlightingSettingsService
  {
    public HighlightingSettingsService(Lifetime lifetime, ISettingsStore settingsStore)
    {
      HighlightingsEnabled = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide).GetValueProperty(lifetime, DpaSettings.IsHighlightingsOnExpr);
    }

    public IProperty<bool> HighlightingsEnabled { get; }
  }

  /// <summary>
  /// The file names of the processes the scope's sessions were started for, each once.
  /// </summary>
  public class CompletionSource : ICompletionSource
  {
    private readonly CollectionEvents<string> myLaunchedProcesses = new CollectionEvents<string>("LaunchedProcesses");

    public CompletionSource(Lifetime lifetime, IActiveSessionsEvents activeSessions)
    {
      activeSessions.Sessions.View(lifetime, (_, session) => myLaunchedProcesses.Add(FileSystemPath.TryParse(session.Info.ExePath).Name));
    }

    public IReadonlyCollectionEvents<string> LaunchedProcesses => myLaunchedProcesses;
  }
}
