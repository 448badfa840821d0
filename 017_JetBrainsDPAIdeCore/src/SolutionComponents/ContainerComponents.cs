/*
 * Bundles the IDE and solution services that DPA code needs into one object, so a consumer such as
 * the scope configurator built in IdeDpaEntryPoint can take a single dependency. Most services
 * arrive as lazy handles. Each property resolves its handle when it is read rather than when this
 * component is built. Five dependencies are taken as plain instances and stored directly: the
 * solution statistics, the model container, the solution manager, the notifications publisher and
 * the presentation collector host provider. The constructor rejects a null for every parameter
 * except the optional AI assistant handle.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.changes;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.PersistentMap;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Help;
using JetBrains.Common.Ide.Core.DocumentsMarkup;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.DocumentManagers;
using JetBrains.IDE.StackTrace;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Caches;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.ReSharper.Psi.Caches;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Application.UI.Options.OptionsDialog;
using DPA.Core.Session;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.ShellComponents;
using DPA.Core.Util.Tasks;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  /// <summary>
  /// Registered as a solution component, so the component container creates it for the solution and
  /// supplies every constructor argument.
  /// </summary>
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class ContainerComponents
  {
    /// <summary>
    /// The lazy handles hold services that are fetched only on demand; each public property below
    /// unwraps one of them.
    /// </summary>
    readonly ILazy<IShellLocks> myShellLocks;
    readonly ILazy<ActionGroupHost> myActionGroupHost;
    readonly ILazy<IActionDefs> myActionDefs;
    readonly ILazy<BeControlsDataRuleProvider> myBeControlsDataRuleProvider;
    readonly ILazy<IconHostBase> myIconHostBase;
    readonly ILazy<ISolution> mySolution;
    readonly ILazy<DocumentManager> myDocumentManager;
    readonly ILazy<IDocumentMarkupManager> myDocumentMarkupManager;
    readonly ILazy<ITextControlManager> myTextControlManager;
    readonly ILazy<StackTracePathResolverCache> myStackTracePathResolverCache;
    readonly ILazy<ISettingsStore> mySettingsStore;
    readonly ILazy<HelpSystem> myHelpSystem;
    readonly ILazy<IOptionsDialogViewOwner> myOptionsDialogViewOwner;
    readonly ILazy<ISolutionCaches> mySolutionCaches;
    readonly ILazy<DbDriverManager> myDbDriverManager;
    readonly ILazy<IActiveConfigurationManager> myActiveConfigurationManager;
    readonly ILazy<IDocumentChecksumsCache> myDocumentChecksumsCache;
    readonly ILazy<ISymbolCache> mySymbolCache;
    readonly ILazy<IFilterSettings> myFilterSettings;
    readonly ILazy<IdeCustomization> myIdeCustomization;
    readonly ILazy<PrioritySchedulers> myPrioritySchedulers;
    readonly ILazy<IDpaUsagesCollector> myDpaUsagesCollector;
    readonly ILazy<CompletionComponent> myCompletionComponent;
    readonly ILazy<ChangeManager> myChangeManager;
    /// <summary>
    /// Wrapped in Optional because an assistant implementation may not be present; callers must
    /// check for a value before using it.
    /// </summary>
    readonly ILazy<Optional<IDpaAiAssistant>> myDpaAiAssistant;
    /// <summary>
    /// Held as a plain instance, not a lazy handle, so its property returns this field directly.
    /// </summary>
    readonly SolutionManagerBase mySolutionManagerBase;

    /// <summary>
    /// Parameters without ILazy are needed as concrete objects at construction time and are stored
    /// without deferral.
    /// </summary>
    public ContainerComponents(
      [NotNull] ILazy<IShellLocks> shellLocks,
      [NotNull] ILazy<ActionGroupHost> actionGroupHost,
      [NotNull] ILazy<IActionDefs> actionDefs,
      [NotNull] ILazy<BeControlsDataRuleProvider> beControlsDataRuleProvider,
      [NotNull] ILazy<IconHostBase> iconHostBase,
      [NotNull] ILazy<ISolution> solution,
      [NotNull] ILazy<DocumentManager> documentManager,
      [NotNull] ILazy<IDocumentMarkupManager> documentMarkupManager,
      [NotNull] ILazy<ITextControlManager> textControlManager,
      [NotNull] ILazy<StackTracePathResolverCache> stackTracePathResolverCache,
      [NotNull] ILazy<ISettingsStore> settingsStore,
      [NotNull] ILazy<HelpSystem> helpSystem,
      [NotNull] ILazy<IOptionsDialogViewOwner> optionsDialogViewOwner,
      [NotNull] ILazy<ISolutionCaches> solutionCaches,
      [NotNull] ILazy<DbDriverManager> dbDriverManager,
      [NotNull] ILazy<IActiveConfigurationManager> activeConfigurationManager,
      [NotNull] ILazy<IDocumentChecksumsCache> documentChecksumsCache,
      [NotNull] ILazy<ISymbolCache> symbolCache,
      [NotNull] ILazy<IFilterSettings> filterSettings,
      [NotNull] ILazy<IdeCustomization> ideCustomization,
      [NotNull] ILazy<PrioritySchedulers> prioritySchedulers,
      [NotNull] ISolutionStatistics dpaSolutionStatistics,
      [NotNull] ILazy<IDpaUsagesCollector> dpaUsagesCollector,
      [NotNull] ILazy<CompletionComponent> completionComponent,
      [NotNull] DpaModelContainer dpaModelContainer,
      [NotNull] SolutionManagerBase solutionManagerBase,
      [NotNull] INotificationsPublisher notificationsPublisher,
      [NotNull] ILazy<ChangeManager> changeManager,
      ILazy<Optional<IDpaAiAssistant>> dpaAiAssistant,
      [NotNull] IPresentationCollectorHostProvider presentationCollectorHostProvider)
    {
      // Each guard throws ArgumentNullException naming the offending parameter, so a misconfigured
      // container fails here rather than on a later property read.
      myShellLocks = shellLocks ?? throw new ArgumentNullException(nameof(shellLocks));
      myActionGroupHost = actionGroupHost ?? throw new ArgumentNullException(nameof(actionGroupHost));
      myActionDefs = actionDefs ?? throw new ArgumentNullException(nameof(actionDefs));
      myBeControlsDataRuleProvider = beControlsDataRuleProvider ??
                                     throw new ArgumentNullException(nameof(beControlsDataRuleProvider));
      myIconHostBase = iconHostBase ?? throw new ArgumentNullException(nameof(iconHostBase));
      mySolution = solution ?? throw new ArgumentNullException(nameof(solution));
      myDocumentManager = documentManager ?? throw new ArgumentNullException(nameof(documentManager));
      myDocumentMarkupManager = documentMarkupManager ?? throw new ArgumentNullException(nameof(documentMarkupManager));
      myTextControlManager = textControlManager ?? throw new ArgumentNullException(nameof(textControlManager));
      myStackTracePathResolverCache = stackTracePathResolverCache ??
                                      throw new ArgumentNullException(nameof(stackTracePathResolverCache));
      mySettingsStore = settingsStore ?? throw new ArgumentNullException(nameof(settingsStore));
      myHelpSystem = helpSystem ?? throw new ArgumentNullException(nameof(helpSystem));
      myOptionsDialogViewOwner =
        optionsDialogViewOwner ?? throw new ArgumentNullException(nameof(optionsDialogViewOwner));
      mySolutionCaches = solutionCaches ?? throw new ArgumentNullException(nameof(solutionCaches));
      myDbDriverManager = dbDriverManager ?? throw new ArgumentNullException(nameof(dbDriverManager));
      myActiveConfigurationManager =
        activeConfigurationManager ?? throw new ArgumentNullException(nameof(activeConfigurationManager));
      myDocumentChecksumsCache =
        documentChecksumsCache ?? throw new ArgumentNullException(nameof(documentChecksumsCache));
      mySymbolCache = symbolCache ?? throw new ArgumentNullException(nameof(symbolCache));
      myFilterSettings = filterSettings ?? throw new ArgumentNullException(nameof(filterSettings));
      myIdeCustomization = ideCustomization ?? throw new ArgumentNullException(nameof(ideCustomization));
      myPrioritySchedulers = prioritySchedulers ?? throw new ArgumentNullException(nameof(prioritySchedulers));
      // The eager dependencies go straight into get-only auto-properties, so they cannot change
      // after construction.
      SolutionStatistics = dpaSolutionStatistics ?? throw new ArgumentNullException(nameof(dpaSolutionStatistics));
      myDpaUsagesCollector = dpaUsagesCollector ?? throw new ArgumentNullException(nameof(dpaUsagesCollector));
      myCompletionComponent = completionComponent ?? throw new ArgumentNullException(nameof(completionComponent));
      DpaModelContainer = dpaModelContainer ?? throw new ArgumentNullException(nameof(dpaModelContainer));
      mySolutionManagerBase = solutionManagerBase ?? throw new ArgumentNullException(nameof(solutionManagerBase));
      NotificationsPublisher = notificationsPublisher ?? throw new ArgumentNullException(nameof(notificationsPublisher));
      myChangeManager = changeManager ?? throw new ArgumentNullException(nameof(changeManager));
      // Stored as passed, with no null guard, unlike the other parameters.
      myDpaAiAssistant = dpaAiAssistant;
      PresentationCollectorHostProvider = presentationCollectorHostProvider ??
                                          throw new ArgumentNullException(nameof(presentationCollectorHostProvider));
    }


    /// <summary>
    /// Every lazy-backed property calls GetValueSync on each read, so the service is first obtained
    /// when one of these getters runs.
    /// </summary>
    public IShellLocks Locks => myShellLocks.GetValueSync();
    public ActionGroupHost ActionGroupHost => myActionGroupHost.GetValueSync();
    public IActionDefs ActionDefs => myActionDefs.GetValueSync();
    public BeControlsDataRuleProvider BeControlsDataRuleProvider => myBeControlsDataRuleProvider.GetValueSync();
    public IconHostBase IconHostBase => myIconHostBase.GetValueSync();
    public ISolution Solution => mySolution.GetValueSync();
    public DocumentManager DocumentManager => myDocumentManager.GetValueSync();
    public IDocumentMarkupManager DocumentMarkupManager => myDocumentMarkupManager.GetValueSync();
    public ITextControlManager TextControlManager => myTextControlManager.GetValueSync();
    public StackTracePathResolverCache StackTracePathResolverCache => myStackTracePathResolverCache.GetValueSync();
    public ISettingsStore SettingsStore => mySettingsStore.GetValueSync();
    public HelpSystem HelpSystem => myHelpSystem.GetValueSync();
    public IOptionsDialogViewOwner OptionsDialogViewOwner => myOptionsDialogViewOwner.GetValueSync();
    public ISolutionCaches SolutionCaches => mySolutionCaches.GetValueSync();
    public DbDriverManager DbDriverManager => myDbDriverManager.GetValueSync();
    public IActiveConfigurationManager ActiveConfigurationManager => myActiveConfigurationManager.GetValueSync();
    public IDocumentChecksumsCache DocumentChecksumsCache => myDocumentChecksumsCache.GetValueSync();
    public ISymbolCache SymbolCache => mySymbolCache.GetValueSync();
    public IFilterSettings FilterSettings => myFilterSettings.GetValueSync();
    public IdeCustomization IdeCustomization => myIdeCustomization.GetValueSync();
    public PrioritySchedulers PrioritySchedulers => myPrioritySchedulers.GetValueSync();
    /// <summary>
    /// The five eager members are get-only or field-backed and return the instance given to the
    /// constructor.
    /// </summary>
    public ISolutionStatistics SolutionStatistics { get; }
    public IDpaUsagesCollector DpaUsagesCollector => myDpaUsagesCollector.GetValueSync();
    public CompletionComponent CompletionComponent => myCompletionComponent.GetValueSync();
    public DpaModelContainer DpaModelContainer { get; }
    public INotificationsPublisher NotificationsPublisher { get; }
    public ChangeManager ChangeManager => myChangeManager.GetValueSync();
    public SolutionManagerBase SolutionManagerBase => mySolutionManagerBase;

    /// <summary>
    /// Unwrapped through Value instead of GetValueSync, unlike the other lazy-backed properties.
    /// </summary>
    public Optional<IDpaAiAssistant> DpaAiAssistant => myDpaAiAssistant.Value;
    public IPresentationCollectorHostProvider PresentationCollectorHostProvider { get; }
  }
}
