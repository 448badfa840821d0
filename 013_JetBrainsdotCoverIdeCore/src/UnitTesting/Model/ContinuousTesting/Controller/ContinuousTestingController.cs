/*
 * Keeps a single continuous-testing unit test session, switches it on and off, and starts a
 * build-and-run of it each time a trigger fires. The constructor connects the session repository,
 * the settings store, the triggers and the session's launches to the ContinuousTestingSession
 * property, and only the holder of myReadonlyToken can write that property. A fired trigger starts
 * analysis at once when no launch is tracked. Otherwise it stores its arguments and aborts the
 * running launches, and OnIdle replays the stored arguments once the launch set becomes empty. The
 * session's mode picks the host provider and whether only dirty tests are selected. Most members
 * assert that they run under the unit testing facade's reentrancy guard.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.DataFlow;
using JetBrains.DataFlow.StandardPreconditions;
using JetBrains.Diagnostics;
using JetBrains.dotCover.DataAccess.SettingRepository.EvaluationTracker;
using JetBrains.dotCover.Ide.Core.EvaluationTracker.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build.OnBuild;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build.OnSave;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.OutdatedTestsDetection;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.HostProvider;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting.Settings;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.dotCover.Workspace.External.Infrastructure;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Persistence.LevelDb.Query;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.Session.Serialization;
using JetBrains.Util;
using JetBrains.Util.FileSystem;
using ContinuousTestingMode = JetBrains.ReSharper.UnitTestFramework.Session.ContinuousTestingMode;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.Controller
{
  // All changes should be made within the UnitTestingFacade.Locks threading guard
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class ContinuousTestingController : IContinuousTestingController
  {
    /// <summary>
    /// Selects session tests that UnitTestResultHelper reports as dirty, skipping any test whose
    /// project has document changes in progress. Create wraps each instance in
    /// NotCacheableCriterion before handing it out.
    /// </summary>
    private class DirtyTestCriterion : IUnitTestElementCriterion, ICriterion<IUnitTestElement>
    {
      private readonly IUnitTestSession mySession;
      private readonly IUnitTestResultManager myUnitTestResultManager;
      private readonly SolutionDocumentChangesService myDocumentChangesService;

      public static IUnitTestElementCriterion Create(IUnitTestSession session,
        IUnitTestResultManager resultManager,
        SolutionDocumentChangesService changesService) =>
        new NotCacheableCriterion(
          new DirtyTestCriterion(session, resultManager, changesService));

      private DirtyTestCriterion(IUnitTestSession session,
        IUnitTestResultManager unitTestResultManager, SolutionDocumentChangesService documentChangesService)
      {
        mySession = session;
        myUnitTestResultManager = unitTestResultManager;
        myDocumentChangesService = documentChangesService;
      }

      /// <summary>
      /// The document-change check is evaluated first. A test in a project that HasChanging reports
      /// is therefore never selected, whatever its result state.
      /// </summary>
      public bool Matches(IUnitTestElement element) =>
        !myDocumentChangesService.HasChanging(element.Project)
        && UnitTestResultHelper.IsDirtyTest(element, mySession, myUnitTestResultManager);

      /// <summary>
      /// Evaluates Matches over every session element at this moment and returns a criterion naming
      /// exactly those elements. Later result or document changes do not alter the returned
      /// snapshot.
      /// </summary>
      public IUnitTestElementCriterion CreateSnapshot() =>
        TestElementCriterion.From(mySession.Elements
          .Where(Matches)
          .ToArray());

      /// <summary>
      /// Equality depends only on the type. Any two DirtyTestCriterion instances compare equal
      /// regardless of the session or services they hold, and GetHashCode returns the same constant
      /// for all of them, which keeps the Equals/GetHashCode contract.
      /// </summary>
      public override bool Equals(object obj) => Equals(obj as DirtyTestCriterion);

      public override int GetHashCode() => 3709;

      private static bool Equals(DirtyTestCriterion other) => other != null;
    }

    private readonly Lifetime myLifetime;
    private readonly ILogger myLogger;
    private readonly ISolutionBuilder mySolutionBuilder;
    private readonly IContinuousTestingOwnBuildsRegistry myOwnBuildsRegistry;
    private readonly IContinuousTestingBuildHelper[] myBuildHelpers;
    private readonly ContinuousTestingStartAssistant myStartAssistant;
    private readonly IDotCoverStatistics myStatistics;
    private readonly IUnitTestingFiltersProvider myUnitTestingFiltersProvider;
    private readonly ISolutionCoverageWorkspaceController myWorkspaceController;
    private readonly ISolutionCoverageMissingCoverageInfoTracker myMissingCoverageInfoTracker;
    private readonly SolutionDocumentChangesService myDocumentChangesService;
    private readonly ISolutionCoverageThreading mySolutionCoverageThreading;
    private readonly IEvaluationTrackerFacade myEvaluationTrackerFacade;
    private readonly ISettingsStore mySettingsStore;
    private readonly IUnitTestingFacade myUnitTestingFacade;
    private readonly IHostProvider myRunHostProvider;
    private readonly IHostProvider myCoverHostProvider;

    /// <summary>
    /// Tracks the live launches of the current continuous-testing session. A launch is added when
    /// the session exposes it and removed under the facade locks when its lifetime ends. When this
    /// collection becomes empty, OnIdle runs.
    /// </summary>
    private readonly ICollectionEvents<IUnitTestLaunch> myCurrentLaunches;

    /// <summary>
    /// This token is required for every write to ContinuousTestingSession, because EnsureReadonly
    /// makes the property reject writes made without it.
    /// </summary>
    private readonly ReadonlyToken myReadonlyToken;

    /// <summary>
    /// Holds the arguments of a trigger that fired while launches were running. Each new trigger in
    /// a busy period overwrites it, so only the latest one is replayed by OnIdle, which also resets
    /// it to null.
    /// </summary>
    private ContinuousTestingTriggerEventArgs myLastUnhandledTriggerEventArgs;
    /// <summary>
    /// The private Enable sets this flag. The first trigger after that clears it and may be
    /// consumed by the start assistant instead of starting an analysis.
    /// </summary>
    private bool myFirstTriggerFire;

    public IProperty<IUnitTestSession> ContinuousTestingSession { get; }

    public ContinuousTestingController(Lifetime lifetime,
      [NotNull] ILogger logger,
      [NotNull] IEnumerable<IContinuousTestingTrigger> triggers,
      [NotNull] ISolutionBuilder solutionBuilder,
      [NotNull] IContinuousTestingOwnBuildsRegistry ownBuildsRegistry,
      [NotNull] IEnumerable<IContinuousTestingBuildHelper> buildHelpers,
      [NotNull] IUnitTestingFiltersProvider unitTestingFiltersProvider,
      [NotNull] ISolutionCoverageWorkspaceController workspaceController,
      [NotNull] ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker,
      [NotNull] SolutionDocumentChangesService documentChangesService,
      [NotNull] ISolutionCoverageThreading solutionCoverageThreading,
      [NotNull] IEvaluationTrackerFacade evaluationTrackerFacade,
      [NotNull] ISettingsStore settingsStore,
      [NotNull] IUnitTestingFacade unitTestingFacade,
      [NotNull] ContinuousTestingStartAssistant startAssistant,
      [NotNull] IDotCoverStatistics statistics)
    {
      myLifetime = lifetime;

      myLogger = logger.NotNull(nameof(logger));
      mySolutionBuilder = solutionBuilder.NotNull(nameof(solutionBuilder));
      myOwnBuildsRegistry = ownBuildsRegistry.NotNull(nameof(ownBuildsRegistry));
      myBuildHelpers = buildHelpers.NotNull(nameof(buildHelpers)).ToArray();
      myUnitTestingFiltersProvider = unitTestingFiltersProvider.NotNull(nameof(unitTestingFiltersProvider));
      myWorkspaceController = workspaceController.NotNull(nameof(workspaceController));
      myMissingCoverageInfoTracker = missingCoverageInfoTracker.NotNull(nameof(missingCoverageInfoTracker));
      myDocumentChangesService = documentChangesService.NotNull(nameof(documentChangesService));
      mySolutionCoverageThreading = solutionCoverageThreading.NotNull(nameof(solutionCoverageThreading));
      myEvaluationTrackerFacade = evaluationTrackerFacade.NotNull(nameof(evaluationTrackerFacade));
      mySettingsStore = settingsStore.NotNull(nameof(settingsStore));
      myUnitTestingFacade = unitTestingFacade.NotNull(nameof(unitTestingFacade));
      myStartAssistant = startAssistant.NotNull(nameof(startAssistant));
      myStatistics = statistics;
      // Both host providers are looked up by name once. GetParameters uses the "Cover" provider
      // only in CoverNewAndOutdated mode and the "Run" provider in the other modes.
      myRunHostProvider = UnitTestHost.Instance.GetProvider("Run");
      myCoverHostProvider = UnitTestHost.Instance.GetProvider("Cover");

      myCurrentLaunches =
        new CollectionEvents<IUnitTestLaunch>("ContinuousTestingController.CurrentLaunches");

      myReadonlyToken = new ReadonlyToken("ContinuousTestingController.ContinuousTestingSession.ReadonlyToken");

      ContinuousTestingSession =
        new Property<IUnitTestSession>(
          "ContinuousTestingController.ContinuousTestingSession")
          .EnsureReadonly(myReadonlyToken);

      // When the launch set turns empty, OnIdle replays a trigger that OnTriggerFired deferred
      // while launches were still running.
      myCurrentLaunches
        .CreateIsEmpty(lifetime)
        .WhenTrue(lifetime, _ => { OnIdle(); });

      // Only continuous-testing sessions are handled here. When a session's lifetime ends, the
      // property is cleared, and a session that reports ContinuousTestingIsOn is enabled under the
      // facade locks.
      myUnitTestingFacade.SessionRepository.SessionCreated.Advise(lifetime, (session) =>
      {
        if (!session.IsContinuousTestingSession())
          return;

        var ctLifetime = session.Lifetime;
        ctLifetime.OnTermination(() =>
        {
          // Clearing the property when the session's lifetime ends means a terminated session is
          // never left as the current continuous-testing session.
          ContinuousTestingSession.SetValue(null, myReadonlyToken);
        });

        // If has ContinuousTestingIsOn key in the unit testing store.
        if (session.ContinuousTestingIsOn.GetValue())
        {
          // Enable asserts the facade reentrancy guard, so the call goes through ExecuteOrQueue on
          // the facade locks instead of running directly inside the repository callback.
          myUnitTestingFacade
            .Locks
            .ExecuteOrQueue(lifetime, "ContinuousTestingController.SessionCreated",
              () => { Enable(session); });
        }
      });

      // So we can load UT sessions here manually to find CT session
      myUnitTestingFacade
        .Initialized
        .ContinueWith(_ =>
          {
            // IUnitTestingFacade.SessionRepository haven't AllLoaded callback, SessionCreated callback
            // can happen before of disableCT flag evaluating. So we should query repository.
            if (NeedToLoadUnitTestSessions())
              myUnitTestingFacade.SessionRepository.Query();
          },
          lifetime,
          TaskContinuationOptions.None,
          myUnitTestingFacade.Locks.Tasks.Scheduler);

      // On change CT session
      ContinuousTestingSession.WhenNotNull(
        lifetime,
        (ctLifetime, session) =>
        {
          // Mode
          mySettingsStore
            .BindToContextLive(lifetime, ContextRange.ApplicationWide)
            .GetValueProperty(lifetime, ContinuousTestingSettings.ContinuousTestingModeExpression,
              keyValue: null)
            .FlowInto(lifetime, session.ContinuousTestingMode, mode => ContinuousTestingMode.FromId((int)mode));

          // Triggers
          foreach (var trigger in triggers)
          {
            // These subscriptions are bound to ctLifetime, the lifetime WhenNotNull passes for
            // this session value, rather than to the controller's lifetime.
            trigger.Fired.Advise(ctLifetime, OnTriggerFired);
          }

          // Current launches
          session.Launch.ForEachValue_NotNull(ctLifetime, (launchLifetime, launch) =>
          {
            // myCurrentLaunches is only changed under the guard. OnIdle, which runs when the set
            // becomes empty, asserts the same guard.
            myUnitTestingFacade.Locks.ReentrancyGuard.AssertGuarded();
            myCurrentLaunches.Add(launch);

            // Removal is queued on the facade locks instead of being done inline, which keeps
            // every change to myCurrentLaunches, and therefore every OnIdle call, under the guard.
            launchLifetime.OnTermination(() =>
            {
              // Dispose lifetime was before lifetime.OnTermination, after it
              // we can get exception "Lifetime is not alive..."
              if (!lifetime.IsAlive)
                return;
              myUnitTestingFacade
                .Locks
                .Queue(lifetime, "ContinuousTestingController.RemoveLaunch",
                  () => { myCurrentLaunches.Remove(launch); });
            });
          });
        });
    }

    /// <summary>
    /// Reuses the current continuous-testing session, or gets or creates one from the repository
    /// with a null criterion, and then hands it to the private Enable. The caller must hold the
    /// facade guard.
    /// </summary>
    public void Enable(bool showSession = false)
    {
      myUnitTestingFacade.Locks.ReentrancyGuard.AssertGuarded();

      IUnitTestSession session = ContinuousTestingSession.GetValue();
      if (ContinuousTestingSession.GetValue() == null)
        session = myUnitTestingFacade.SessionRepository.GetOrCreateContinuousTestingSession(null);

      Enable(session, showSession);
    }

    /// <summary>
    /// Does nothing when no session is current. Otherwise it turns the session's flag and mode off
    /// and unpublishes the session.
    /// </summary>
    public void Disable()
    {
      myUnitTestingFacade.Locks.ReentrancyGuard.AssertGuarded();

      IUnitTestSession session = ContinuousTestingSession.GetValue();
      if (session == null)
        return;
      // The SessionCreated handler enables a session only when ContinuousTestingIsOn is true, so
      // clearing the flag keeps this session off on that path as well.
      session.ContinuousTestingIsOn.SetValue(false);
      session.ContinuousTestingMode.SetValue(ContinuousTestingMode.Off);

      // With the property null, OnTriggerFired and OnIdle both return early, so no further
      // analysis starts.
      ContinuousTestingSession.SetValue(value: null, rightTag: myReadonlyToken);
    }

    /// <summary>
    /// Copy the tests from another session into the Continuous Testing Session
    /// </summary>
    public void SetTests(IUnitTestSession session, UnitTestElements elements, bool enableContinuousTesting = false)
    {
      // Replace tests
      IUnitTestSession ctSession = myUnitTestingFacade.GetContinuousTestingSession();
      // A missing session is created from the given criterion. An existing session keeps its
      // identity, but its criterion is replaced wholesale by a snapshot, so tests added earlier
      // are dropped.
      if (ctSession == null)
        ctSession = myUnitTestingFacade.GetOrCreateContinuousTestingSession(elements.Criterion);
      else
        ctSession.Criterion.Value = elements.Criterion.CreateSnapshot();
      // Test results and coverage data are copied only after the session exists. CopyDataFrom
      // looks the continuous-testing session up in the repository and does nothing when there is
      // none.
      CopyDataFrom(session, elements, true, true);

      // Start Continuous Testing
      if (enableContinuousTesting)
        Enable();

      // Focus on Continuous Testing session
      myUnitTestingFacade.SessionManager
        .OpenSession(ctSession, true);
    }

    /// <summary>
    /// Copy the tests from another session into the Continuous Testing Session
    /// </summary>
    public void AppendTests(IUnitTestSession session, UnitTestElements elements, bool enableContinuousTesting = false)
    {
      // Append tests
      IUnitTestSession ctSession = myUnitTestingFacade.GetContinuousTestingSession();
      // Unlike SetTests, an existing session keeps its current tests and gains the elements that
      // match the new criterion.
      if (ctSession == null)
        ctSession = myUnitTestingFacade.GetOrCreateContinuousTestingSession(elements.Criterion);
      else
        ctSession.AddElementsMatching(elements.Criterion);
      // Only the appended elements have their results and coverage copied from the source session.
      CopyDataFrom(session, elements, true, true);

      // Start Continuous Testing
      if (enableContinuousTesting)
        Enable(ctSession);

      // Focus on Continuous Testing session
      myUnitTestingFacade.SessionManager
        .OpenSession(ctSession, true);
    }

    /// <summary>
    /// This value is passed to each BuildStarter that GetParameters creates. The base class returns
    /// null, and derived classes can override it to supply their own build request settings.
    /// </summary>
    protected virtual SolutionBuilderRequestAdvancedSettings GetAdvancedBuildRequestSettings() => null;

    /// <summary>
    /// Runs under the facade locks and does nothing when no session is current. For example, if
    /// trigger A fires while a launch runs, A is stored and the launch is aborted. If trigger B
    /// fires before the launch ends, B replaces A. When the launch set empties, OnIdle starts only
    /// B.
    /// </summary>
    private void OnTriggerFired(ContinuousTestingTriggerEventArgs args)
    {
      myUnitTestingFacade
        .Locks
        .ExecuteOrQueue(myLifetime, "ContinuousTestingController.OnTriggerFired",
          () =>
          {
            IUnitTestSession ctSession = ContinuousTestingSession.GetValue();
            if (ctSession == null)
              return;

            // On the first trigger after Enable, the start assistant may cover the session because
            // coverage info is missing. If it does, this trigger starts nothing else.
            if (myFirstTriggerFire)
            {
              myFirstTriggerFire = false;
              if (myStartAssistant.CoverSessionIfCoverageInfoIsMissing(ctSession))
                return;
            }

            // With no tracked launch, any previously deferred arguments are discarded, because
            // this trigger starts the analysis itself.
            if (myCurrentLaunches.IsEmpty())
            {
              // Run immediately
              myLastUnhandledTriggerEventArgs = null;
              StartAnalysis(ctSession, args);
            }
            else
            {
              // Attempt to stop any running build or launches (the new launch will be triggered later), but the
              // debugged executable (if there is one) will not be killed
              myLastUnhandledTriggerEventArgs = args;
              // Launches that are Initializing or Finishing are not aborted. Those still have to
              // end before the launch set empties and OnIdle replays the stored arguments.
              StopAnalysis();
            }
          });
    }

    /// <summary>
    /// Does nothing unless a session is current and a trigger was deferred. The field is cleared
    /// before the analysis starts, so each deferred trigger is replayed only once.
    /// </summary>
    private void OnIdle()
    {
      myUnitTestingFacade.Locks.ReentrancyGuard.AssertGuarded();

      IUnitTestSession ctSession = ContinuousTestingSession.GetValue();
      if (ctSession == null || myLastUnhandledTriggerEventArgs == null)
        return;

      ContinuousTestingTriggerEventArgs args = myLastUnhandledTriggerEventArgs;
      myLastUnhandledTriggerEventArgs = null;
      StartAnalysis(ctSession, args);
    }

    /// <summary>
    /// Fires the evaluation tracker's usage signal, then gets the host provider and the
    /// dirty-filter flag from GetParameters. When the flag is true, the session criterion is ANDed
    /// with DirtyTestCriterion, so only session tests that are dirty and not in a project with
    /// changing documents are run. Otherwise the whole session criterion is used.
    /// </summary>
    private void StartAnalysis(IUnitTestSession ctSession, ContinuousTestingTriggerEventArgs args)
    {
      myUnitTestingFacade.Locks.ReentrancyGuard.AssertGuarded();

      myEvaluationTrackerFacade.FireEntityUsedSignal();
      (IHostProvider hostProvider, bool useAllTests) = GetParameters(ctSession, args.BuildNeeded);
      IUnitTestElementCriterion criterion = useAllTests
        ? ctSession.Criterion.Value.And(DirtyTestCriterion.Create(ctSession, myUnitTestingFacade.ResultManager,
            myDocumentChangesService))
        : ctSession.Criterion.Value;

      // In the true COntinuous Testing mode use BuildPolicy.ChangedFilesOnly build policy
      myUnitTestingFacade.LaunchManager.BuildAndRunSession(ctSession,
        new UnitTestElements(criterion), hostProvider, BuildPolicy.ChangedFilesOnly);
    }

    /// <summary>
    /// Builds a new BuildStarter and OutputUpdater on each call and maps the session mode to a
    /// wrapped host provider plus a dirty-filter flag. RunAll gives the Run provider without the
    /// filter, and RunNewAndOutdated gives the Run provider with it. CoverNewAndOutdated gives the
    /// Cover provider, with an OutdatedTestsDetector and the filter. Any other mode value throws.
    /// </summary>
    private (IHostProvider, bool) GetParameters(IUnitTestSession session, bool buildNeeded)
    {
      ContinuousTestingMode mode = session.ContinuousTestingMode.GetValue();

      var buildStarter = new BuildStarter(myLifetime, myUnitTestingFacade.Solution, session, myUnitTestingFiltersProvider,
        mySolutionBuilder, GetAdvancedBuildRequestSettings(), myOwnBuildsRegistry, myBuildHelpers,
        myMissingCoverageInfoTracker, mySettingsStore, myUnitTestingFacade.Locks, myLogger);
      var outputUpdater = new OutputUpdater(myLifetime, session, myDocumentChangesService, myUnitTestingFacade.Locks, myLogger);

      if (mode == DotCoverContinuousTestingModes.RunAll)
      {
        return (new ContinuousTestingHostProvider(myRunHostProvider, mySettingsStore, buildStarter, outputUpdater, outdatedTestsDetector: null, buildNeeded, myStatistics),
          false);
      }

      if (mode == DotCoverContinuousTestingModes.RunNewAndOutdated)
      {
        return (new ContinuousTestingHostProvider(myRunHostProvider, mySettingsStore, buildStarter, outputUpdater, outdatedTestsDetector: null, buildNeeded, myStatistics),
          true);
      }

      if (mode == DotCoverContinuousTestingModes.CoverNewAndOutdated)
      {
        var outdatedTestsDetector = new OutdatedTestsDetector(myWorkspaceController, mySolutionCoverageThreading, myUnitTestingFacade.Locks);
        return (new ContinuousTestingHostProvider(myCoverHostProvider, mySettingsStore, buildStarter, outputUpdater, outdatedTestsDetector, buildNeeded, myStatistics),
          true);
      }

      throw new ArgumentOutOfRangeException(
        "Unknown continuous testing mode: " + mode.PresentableName);
    }

    /// <summary>
    /// Aborts only the launches whose status has neither the Finishing nor the Initializing flag.
    /// Launches are never removed here; they leave myCurrentLaunches only when their lifetimes end.
    /// </summary>
    private void StopAnalysis()
    {
      myUnitTestingFacade.Locks.ReentrancyGuard.AssertGuarded();

      // The filtered launches are copied into an array, so the abort loop works on a fixed list
      // instead of the live collection.
      IUnitTestLaunch[] executingLaunches = myCurrentLaunches
        .Where(launch =>
          !launch.Status.Value.HasFlag(UnitTestLaunchStatus.Finishing)
          && !launch.Status.Value.HasFlag(UnitTestLaunchStatus.Initializing))
        .ToArray();

      foreach (IUnitTestLaunch launch in executingLaunches)
        launch.Abort();
    }

    /// <summary>
    /// Reads the persisted session entries directly from the application-wide settings store,
    /// because the repository offers no callback once all sessions are loaded. It returns false
    /// when session persistence is off. It returns true only for an entry whose key parses as a
    /// GUID, matches a continuous-testing session id, and has ContinuousTestingIsOn set.
    /// </summary>
    private bool NeedToLoadUnitTestSessions()
    {
      if (!myUnitTestingFacade.Settings.ShouldPersistSessions.Value)
        return false;

      IContextBoundSettingsStore boundStore = mySettingsStore.BindToContextTransient(ContextRange.ApplicationWide);
      SettingsIndexedEntry sessionStoreEntry = boundStore.Schema.GetIndexedEntry((UnitTestSessionStore store) => store.Sessions);
      IDictionary<object, object> sessionStore = boundStore.EnumIndexedValues(sessionStoreEntry);
      foreach ((object key, object value) in sessionStore)
      {
        // Keys that are not GUID strings are skipped.
        if (!Guid.TryParse((string)key, out Guid id))
          continue;
        if (ContinuousTestingExtension.IsContinuousTestingSessionId(id))
        {
          var state = (SessionState)value;
          if (state.ContinuousTestingIsOn)
          {
            myLogger.Verbose("Find Continuous Testing Session from saved unit testing sessions");
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Arms myFirstTriggerFire, marks the session on, sets the CoverNewAndOutdated mode, and only
    /// then publishes the session. Publishing runs the constructor's WhenNotNull handler, which
    /// subscribes the triggers and starts tracking launches.
    /// </summary>
    private void Enable(IUnitTestSession session, bool showSession = false)
    {
      myFirstTriggerFire = true;

      session.ContinuousTestingIsOn.SetValue(true);
      // The constructor also binds this property to the application-wide mode setting for each
      // current session, so the value set here is not its only source.
      session.ContinuousTestingMode.SetValue(DotCoverContinuousTestingModes.CoverNewAndOutdated);

      ContinuousTestingSession.SetValue(session, myReadonlyToken);

      // Focus on Continuous Testing session
      if (showSession)
        myUnitTestingFacade.SessionManager
          .OpenSession(session, true);
    }

    /// <summary>
    /// Does nothing when there is no continuous-testing session or no source session. Results are
    /// copied per element id through the result manager. Coverage data is copied inside the
    /// workspace's cumulative snapshot updater, keyed by session id strings and test id strings,
    /// and only when TryExecuteWithWorkspace provides a workspace.
    /// </summary>
    private void CopyDataFrom(IUnitTestSession fromSession, UnitTestElements fromElements,
      bool copyTestResult, bool copyCoverageInfo)
    {
      // By default use UnitTestSessionCreateOption.CreateEmpty creation option for continuous testing session.
      // This isn't allow us to get old test statuses
      IUnitTestSession ctSession = myUnitTestingFacade.SessionRepository.GetContinuousTestingSession();
      if (ctSession == null)
        return;

      if (fromSession == null)
        return;

      // Copy tests results (Outcome, LastRunOutput, Duration) from current session to
      // continuous session
      if (copyTestResult)
      {
        foreach (IUnitTestElement element in fromElements.Evaluate())
        {
          myUnitTestingFacade.ResultManager.CopyTestResult(fromSession, element.Id, ctSession, false);
        }
      }

      if (copyCoverageInfo)
      {
        myWorkspaceController.TryExecuteWithWorkspace(workspace =>
          workspace.SnapshotContainer.GetValue()
            .GetComponent<ICumulativeSnapshotUpdater>()
              .CopyElementsDataAsync(NullProgressId.Instance,
                ctSession.Id.ToString(),
                fromSession.Id.ToString(),
                fromElements.Evaluate().Select(element => element.GetTestId().ToString()).ToArray()));
      }
    }
  }
}
