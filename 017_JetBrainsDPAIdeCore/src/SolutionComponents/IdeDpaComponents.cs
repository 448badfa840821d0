using DPA.Core.Assembler;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ActualIssuesService;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.ShellComponents;
using DPA.Core.Util.Tasks;
using JetBrains.Application.Parts;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  /// <summary>
  /// The analysis usage counters of the solution.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IdeDpaUsagesCollector : DpaUsagesCollector
  {
    public IdeDpaUsagesCollector(FeatureUsageLogger featureUsageLogger) : base(featureUsageLogger)
    {
    }
  }

  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IdeSolutionStatistics : DpaSolutionStatistics
  {
    public IdeSolutionStatistics(IDpaUsagesCollector collector) : base(collector)
    {
    }
  }

  /// <summary>
  /// Shows the analysis notifications; the host has no balloons, so they go to the log.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IdeNotificationsPublisher : INotificationsPublisher
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<IdeNotificationsPublisher>();

    public void ShowIssuesNotification(bool allocationIssues, bool sqlIssues, bool aspIssues) =>
      ourLogger.Info($"Dynamic program analysis found issues (allocations: {allocationIssues}, database: {sqlIssues}, ASP.NET: {aspIssues})");

    public void ShowNoEtwHostNotification() => ourLogger.Info("Dynamic program analysis cannot start its collector host");

    public void ShowInsufficientResourceEtwNotification() => ourLogger.Info("Dynamic program analysis has too few system resources for its collector");
  }

  /// <summary>
  /// What the product adds to the scopes beside the IDE services: the shell's scheduler manager,
  /// the priority schedulers and the suspicion cache; and to each processing scope the process
  /// filter, the collector parameters, the thresholds, the sessions, the issues (matcher, merger, archive) and the sessions' scopes;
  /// and to each presentation scope its processing state, the highlighting switch and the completion source.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IdeDpaScopeConfigurator : IDpaScopeConfigurator
  {
    private readonly ITaskSchedulerManager myTaskSchedulerManager;

    public IdeDpaScopeConfigurator(ITaskSchedulerManager taskSchedulerManager)
    {
      myTaskSchedulerManager = taskSchedulerManager;
    }

    public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
    {
      scope.Builder.Treat<ITaskSchedulerManager>().AsInstance(myTaskSchedulerManager);
      scope.Builder.Treat<PrioritySchedulers>().AsIs().AsSingleton(lifetime);
      scope.Builder.Treat<ISuspicionCache>().AsCreated<SuspicionCache>().AsSingleton(lifetime);
    }

    public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
    {
      scope.Builder.Treat<IProcessFilterService>().AsCreated<ProcessFilterService>().AsSingleton(lifetime);
      scope.Builder.Treat<ICollectorParametersService>().AsCreated<CollectorParametersService>().AsSingleton(lifetime);
      scope.Builder.Treat<IInspectingRelevanceThreshold>().AsCreated<InspectingRelevanceThreshold>().AsSingleton(lifetime);
      scope.Builder.Treat<IActiveSessionsEvents>().AsCreated<ActiveSessionsEvents>().AsSingleton(lifetime);
      scope.Builder.Treat<ISuspicionMatcher>().AsCreated<SuspicionMatcher>().AsSingleton(lifetime);
      scope.Builder.Treat<IMerger>().AsCreated<Merger>().AsSingleton(lifetime);
      scope.Builder.Treat<IIssuesArchive>().AsCreated<IssuesArchive>().AsSingleton(lifetime);
      scope.Builder.Treat<IActualIssuesOverThreshold>().AsCreated<ActualIssuesOverThreshold>().AsSingleton(lifetime);
      scope.Builder.Treat<ProcessingScope.SessionScopeFactory>().AsInstance((processInfo, inspections, statistics, clrEvents, controlEvents, sessionLifetime) =>
        new SessionScope(sessionLifetime, scope.Builder, processInfo, inspections, statistics, clrEvents, controlEvents));
    }

    public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
    {
      scope.Builder.Treat<ScopeProcessingState>().AsIs().AsSingleton(lifetime);
      scope.Builder.Treat<IHighlightingSettingsService>().AsCreated<HighlightingSettingsService>().AsSingleton(lifetime);
      scope.Builder.Treat<ICompletionSource>().AsCreated<CompletionSource>().AsSingleton(lifetime);
    }
  }
}
