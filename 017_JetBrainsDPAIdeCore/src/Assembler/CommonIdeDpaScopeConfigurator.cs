/*
 * Configures the dependency-injection scopes of the performance analysis engine for the IDE host,
 * wrapping another IDpaScopeConfigurator and working around a call to it at each stage. For the
 * solution scope it first maps IDE services from a ContainerComponents holder into the builder. It
 * then registers host services and per-issue-type threshold settings, delegates, and only
 * afterwards builds the services it creates eagerly. The presentation scope follows the same
 * register, delegate, build order, but defers creating the tool windows until the model reports
 * them visible. The processing stage only forwards, and the session stage does nothing.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using IThresholdSettings = DPA.Core.Presentation.IThresholdSettings;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.PersistentMap;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Application.changes;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Ide.Core.DocumentsMarkup;
using JetBrains.DocumentManagers;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.IDE.StackTrace;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Caches;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.ReSharper.Psi.Caches;
using JetBrains.Rider.Model;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.Assembler;

/// <summary>
/// Acts as a decorator: each stage except the session one passes the same scope to the wrapped
/// configurator, so registrations made here and there land in one builder per scope.
/// </summary>
[UsedImplicitly]
public class CommonIdeDpaScopeConfigurator : IDpaScopeConfigurator
{
  /// <summary>
  /// Wrapped configurator; its Setup calls run in the middle of each stage, after this class's
  /// registrations and before its eager builds.
  /// </summary>
  private readonly IDpaScopeConfigurator myConfigurator;
  /// <summary>
  /// IDE-side instances that InjectComponents exposes to the container; most are read from their
  /// properties through factory lambdas rather than at registration.
  /// </summary>
  private readonly ContainerComponents myComponents;

  public CommonIdeDpaScopeConfigurator(IDpaScopeConfigurator configurator, ContainerComponents components)
  {
    myConfigurator = configurator;
    myComponents = components;
  }

  /// <summary>
  /// InjectComponents runs first because Build creates FrontendStatisticsSubscription immediately,
  /// so anything it depends on from the IDE must already be registered.
  /// </summary>
  public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
  {
    var builder = scope.Builder;

    InjectComponents(builder, myComponents);
    builder.Treat<FrontendStatisticsSubscription>().AsIs().AsSingleton(lifetime);
    builder.Build<FrontendStatisticsSubscription>();

    // Interface-to-implementation mappings, each a single instance tied to the scope lifetime;
    // nothing here is created until it is resolved or built.
    builder.Treat<ISqlDisableDevartMonitor>().AsCreated<SqlDisableDevartMonitor>().AsSingleton(lifetime);
    builder.Treat<IStorageLocation>().AsCreated<StorageLocation>().AsSingleton(lifetime);
    builder.Treat<DpaHost>().AsIs().AsSingleton(lifetime);
    builder.Treat<ActiveConfigurationManagerService>().AsIs().AsSingleton(lifetime);

    builder.Treat<IThresholdSettings>().AsCreated<ThresholdSettings>().AsSingleton(lifetime);
    builder.Treat<IOutdateSettings>().AsCreated<OutdateSettings>().AsSingleton(lifetime);
    builder.Treat<IEnableInspectionsSettings>().AsCreated<EnableInspectionsSettings>().AsSingleton(lifetime);
    builder.Treat<IAspAutoDisabledSettings>().AsCreated<AspAutoDisabledSettings>().AsSingleton(lifetime);

    // Registers the IIssueThresholdSettings locator, then, through the
    // IssueTypeScopesRegistrations extension, one settings class per issue type in that type's own
    // scope builder.
    scope.RegisterIssueTypeServiceLocator<IIssueThresholdSettings>(lifetime);
    scope.RegisterSolutionScopeIssueComponents(lifetime);

    // Delegation comes after the local registrations so the wrapped configurator sees them, and
    // before the builds below so its registrations are in place when those instances are created.
    myConfigurator.SetupSolutionScope(scope, lifetime);
    
    // Forces these singletons into existence at setup instead of on first resolution.
    builder.Build<DpaHost>();
    builder.Build<ActiveConfigurationManagerService>();
    builder.Build<IEnableInspectionsSettings>();
  }

  /// <summary>
  /// Maps IIssueThresholdSettings to TIssueThresholdSettings inside the child scope of a single
  /// issue type, so each issue type resolves its own threshold settings;
  /// RegisterSolutionScopeIssueComponents calls it once per type.
  /// </summary>
  public static void RegisterIssueTypeServices<TIssueThresholdSettings>(SolutionScope scope, Lifetime lifetime, IssueType issueType)
  {
    var builder = scope.GetIssueTypeScopeBuilder(issueType).Builder;
    builder
      .Treat<IIssueThresholdSettings>().AsCreated<TIssueThresholdSettings>()
      .AsSingleton(lifetime);
  }

  /// <summary>
  /// Adds no registrations of its own at the processing level.
  /// </summary>
  public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
  {
    myConfigurator.SetupProcessingScope(scope, lifetime);
  }

  /// <summary>
  /// Same register, delegate, build sequence as the solution scope; most presentation services are
  /// built eagerly at the end, while the four tool windows wait until the tool window is visible.
  /// </summary>
  public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
  {
    var builder = scope.Builder;
    builder.Treat<HighlightingsSettingsSubscription>().AsIs().AsSingleton(lifetime);
    builder.Treat<HighlightingService>().AsIs().AsSingleton(lifetime);
    builder.Treat<HighlightingServiceStateUpdater>().AsIs().AsSingleton(lifetime);
    builder.Treat<SqlDisableDevartWarning>().AsIs().AsSingleton(lifetime);

    builder.Treat<AllocationIssuesToolWindow>().AsIs().AsSingleton(lifetime);
    builder.Treat<SqlIssuesToolWindow>().AsIs().AsSingleton(lifetime);
    builder.Treat<AspIssuesToolWindow>().AsIs().AsSingleton(lifetime);
    builder.Treat<ThresholdsToolWindow>().AsIs().AsSingleton(lifetime);

    builder.Treat<IssuesThrottlingCounts>().AsIs().AsSingleton(lifetime);
    builder.Treat<IndicatorIssuesCount>().AsIs().AsSingleton(lifetime);

    builder.Treat<UIEventsStatistics>().AsIs().AsSingleton(lifetime);

    builder.Treat<IPresentationCollectorHost>().AsCreated<DpaPresentationCollectorHost>().AsSingleton(lifetime);
    builder.Treat<IndicatorUpdater>().AsIs().AsSingleton(lifetime);
    builder.Treat<PresentingProcessingStateProvider>().AsIs().AsSingleton(lifetime);
    builder.Treat<DpaNotificationsService>().AsIs().AsSingleton(lifetime);
    builder.Treat<ControllerNotificationsService>().AsIs().AsSingleton(lifetime);

    builder.Treat<IIssuePayloadFilterMatcher>().AsCreated<IssuePayloadFilterMatcher>().AsSingleton(lifetime);

    myConfigurator.SetupPresentationScope(scope, lifetime);

    // AdviseUntil keeps the subscription while the handler returns false and drops it after the
    // first true, so the four tool windows are built at most once, the first time
    // IsToolWindowVisible is true; otherwise the subscription ends with this scope's lifetime.
    builder.Build<DpaModel>().IsToolWindowVisible.AdviseUntil(builder.Build<Lifetime>(), isVisible =>
    {
      ourLogger.Verbose($"IsToolWindowVisible: {isVisible}");
      if (isVisible)
      {
        builder.Build<AllocationIssuesToolWindow>();
        builder.Build<SqlIssuesToolWindow>();
        builder.Build<AspIssuesToolWindow>();
        builder.Build<ThresholdsToolWindow>();
      }

      return isVisible;
    });

    // Created now so they exist from setup onward, whether or not anything else requests them.
    builder.Build<UIEventsStatistics>();
    builder.Build<IndicatorUpdater>();
    builder.Build<HighlightingService>();
    builder.Build<DpaNotificationsService>();
    builder.Build<ControllerNotificationsService>();
    builder.Build<HighlightingsSettingsSubscription>();
    builder.Build<HighlightingServiceStateUpdater>();
    // Gives the completion component supplied by the IDE through InjectComponents the completion
    // source resolved from this scope.
    builder.Build<CompletionComponent>().CompletionSource = builder.Build<ICompletionSource>();
  }

  /// <summary>
  /// Used by the visibility handler above to trace each IsToolWindowVisible change.
  /// </summary>
  private readonly static ILogger ourLogger = Logger.GetLogger<CommonIdeDpaScopeConfigurator>();

  /// <summary>
  /// Registers nothing and does not call the wrapped configurator.
  /// </summary>
  public void SetupSessionScope(SessionScope scope)
  {
  }

  /// <summary>
  /// Presentation-scope counterpart of the threshold overload: maps IIssuePayloadFilterMatcher to
  /// TIssuePayloadMatcher in one issue type's scope, alongside the scope-wide
  /// IssuePayloadFilterMatcher registration made in SetupPresentationScope.
  /// </summary>
  public static void RegisterIssueTypeServices<TIssuePayloadMatcher>(
    PresentationScope scope,
    Lifetime lifetime,
    IssueType issueType)
  {
    var builder = scope.GetIssueTypeScopeBuilder(issueType).Builder;
    builder
      .Treat<IIssuePayloadFilterMatcher>().AsCreated<TIssuePayloadMatcher>()
      .AsSingleton(lifetime);
  }

  /// <summary>
  /// AsCreatedWith registers a factory, so each lambda reads its ContainerComponents property only
  /// when the service is needed; DpaModel instead uses AsInstance, which reads
  /// DpaModelContainer.Model right here, so the model must already exist when the solution scope is
  /// set up.
  /// </summary>
  private void InjectComponents(Builder builder, ContainerComponents components)
  {
    builder.Treat<IShellLocks>().AsCreatedWith(() => components.Locks);
    builder.Treat<ActionGroupHost>().AsCreatedWith(() => components.ActionGroupHost);
    builder.Treat<IActionDefs>().AsCreatedWith(() => components.ActionDefs);
    builder.Treat<BeControlsDataRuleProvider>().AsCreatedWith(() => components.BeControlsDataRuleProvider);
    builder.Treat<IconHostBase>().AsCreatedWith(() => components.IconHostBase);
    
    builder.Treat<ISolution>().AsCreatedWith(() => components.Solution);
    builder.Treat<SolutionManagerBase>().AsCreatedWith(() => components.SolutionManagerBase);
    builder.Treat<DocumentManager>().AsCreatedWith(() => components.DocumentManager);
    
    builder.Treat<IDocumentMarkupManager>().AsCreatedWith(() => components.DocumentMarkupManager);
    builder.Treat<ITextControlManager>().AsCreatedWith(() => components.TextControlManager);
    builder.Treat<StackTracePathResolverCache>().AsCreatedWith(() => components.StackTracePathResolverCache);
    
    builder.Treat<ISettingsStore>().AsCreatedWith(() => components.SettingsStore);
    builder.Treat<HelpSystem>().AsCreatedWith(() => components.HelpSystem);
    builder.Treat<IOptionsDialogViewOwner>().AsCreatedWith(() => components.OptionsDialogViewOwner);
    
    builder.Treat<ISymbolCache>().AsCreatedWith(() => components.SymbolCache);
    builder.Treat<ISolutionCaches>().AsCreatedWith(() => components.SolutionCaches);
    builder.Treat<DbDriverManager>().AsCreatedWith(() => components.DbDriverManager);
    
    builder.Treat<IActiveConfigurationManager>().AsCreatedWith(() => components.ActiveConfigurationManager);
    builder.Treat<INotificationsPublisher>().AsCreatedWith(() => components.NotificationsPublisher);
    builder.Treat<ChangeManager>().AsCreatedWith(() => components.ChangeManager);
    builder.Treat<IDocumentChecksumsCache>().AsCreatedWith(() => components.DocumentChecksumsCache);
    
    builder.Treat<IFilterSettings>().AsCreatedWith(() => components.FilterSettings);
    builder.Treat<IdeCustomization>().AsCreatedWith(() => components.IdeCustomization);
    builder.Treat<PrioritySchedulers>().AsCreatedWith(() => components.PrioritySchedulers);
    builder.Treat<CompletionComponent>().AsCreatedWith(() => components.CompletionComponent);
    builder.Treat<DpaModel>().AsInstance(components.DpaModelContainer.Model);
    
    builder.Treat<ISolutionStatistics>().AsCreatedWith(() => components.SolutionStatistics);
    builder.Treat<IDpaUsagesCollector>().AsCreatedWith(() => components.DpaUsagesCollector);

    builder.Treat<IPresentationCollectorHostProvider>().AsCreatedWith(() => components.PresentationCollectorHostProvider);
    // The AI assistant is registered under Optional<IDpaAiAssistant>, so consumers must ask for
    // that wrapped type rather than the interface itself.
    builder.Treat<Optional<IDpaAiAssistant>>().AsCreatedWith(() => components.DpaAiAssistant);
  }
}
