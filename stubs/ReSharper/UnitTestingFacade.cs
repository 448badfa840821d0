// Stand-in for the IDE's unit testing services (JetBrains.ReSharper.UnitTestFramework and its
// Session, Execution, Persistence namespaces): the sessions of the solution (one of them the
// continuous testing session), the launches that build and run them, and the tests' last results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.Settings;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.ReSharper.UnitTestFramework
{
  /// <summary>The elements a criterion picks out of the given ones.</summary>
  public class UnitTestElements
  {
    private readonly IEnumerable<IUnitTestElement> myElements;

    public UnitTestElements(IUnitTestElementCriterion criterion, IEnumerable<IUnitTestElement> elements = null)
    {
      Criterion = criterion;
      myElements = elements ?? Enumerable.Empty<IUnitTestElement>();
    }

    public IUnitTestElementCriterion Criterion { get; }
    public IEnumerable<IUnitTestElement> Evaluate() => myElements.Where(Criterion.Matches);
  }

  public interface IUnitTestingFacade
  {
    ISolution Solution { get; }
    IShellLocks Locks { get; }
    Task Initialized { get; }
    UnitTestingSettings Settings { get; }
    IUnitTestSessionRepository SessionRepository { get; }
    UnitTestSessionManager SessionManager { get; }
    UnitTestLaunchManager LaunchManager { get; }
    IUnitTestResultManager ResultManager { get; }
  }

  [SolutionComponent]
  public class UnitTestingFacade : IUnitTestingFacade
  {
    public UnitTestingFacade(ISolution solution, IShellLocks locks, IUnitTestSessionRepository sessionRepository, UnitTestLaunchManager launchManager, IUnitTestResultManager resultManager)
    {
      Solution = solution;
      Locks = locks;
      SessionRepository = sessionRepository;
      LaunchManager = launchManager;
      ResultManager = resultManager;
    }

    public ISolution Solution { get; }
    public IShellLocks Locks { get; }
    /// <summary>
    /// This is already complete in this stub; in the IDE it completes only once the unit testing
    /// services have loaded.
    /// </summary>
    public Task Initialized => Task.CompletedTask;
    public UnitTestingSettings Settings { get; } = new UnitTestingSettings();
    public IUnitTestSessionRepository SessionRepository { get; }
    public UnitTestSessionManager SessionManager { get; } = new UnitTestSessionManager();
    public UnitTestLaunchManager LaunchManager { get; }
    public IUnitTestResultManager ResultManager { get; }
  }

  public static class UnitTestingFacadeEx
  {
    public static IUnitTestSession GetContinuousTestingSession(this IUnitTestingFacade facade) => facade.SessionRepository.GetContinuousTestingSession();

    public static IUnitTestSession GetOrCreateContinuousTestingSession(this IUnitTestingFacade facade, IUnitTestElementCriterion criterion) =>
      facade.SessionRepository.GetOrCreateContinuousTestingSession(criterion);
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Session
{
  public interface IUnitTestSessionRepository
  {
    ISignal<IUnitTestSession> SessionCreated { get; }
    IProperty<bool> SessionsLoaded { get; }
    IEnumerable<IUnitTestSession> Query();
    IUnitTestSession GetContinuousTestingSession();
    IUnitTestSession GetOrCreateContinuousTestingSession(IUnitTestElementCriterion criterion);
  }

  /// <summary>The sessions of the solution over the tests of its element repository.</summary>
  [SolutionComponent]
  public class UnitTestSessionRepository : IUnitTestSessionRepository
  {
    private readonly Lifetime myLifetime;
    private readonly UnitTestElementRepository myElements;
    private readonly List<IUnitTestSession> mySessions = new List<IUnitTestSession>();

    public UnitTestSessionRepository(Lifetime lifetime, UnitTestElementRepository elements)
    {
      myLifetime = lifetime;
      myElements = elements;
    }

    public ISignal<IUnitTestSession> SessionCreated { get; } = new Signal<IUnitTestSession>("UnitTestSessionRepository.SessionCreated");
    /// <summary>
    /// This starts true in this stub because no sessions are read from storage. In the IDE it
    /// becomes true only after the persisted sessions have been loaded.
    /// </summary>
    public IProperty<bool> SessionsLoaded { get; } = new Property<bool>("UnitTestSessionRepository.SessionsLoaded", true);
    public IEnumerable<IUnitTestSession> Query() { lock (mySessions) return mySessions.ToList(); }
    public IUnitTestSession GetContinuousTestingSession() => Query().FirstOrDefault(s => s.IsContinuousTestingSession());

    public IUnitTestSession GetOrCreateContinuousTestingSession(IUnitTestElementCriterion criterion) =>
      GetContinuousTestingSession() ?? CreateSession(ContinuousTestingExtension.ContinuousTestingSessionId, criterion);

    public IUnitTestSession CreateSession(Guid id, IUnitTestElementCriterion criterion)
    {
      var session = new UnitTestSession(id, Lifetime.Define(myLifetime).Lifetime, c => myElements.Elements.Where(c.Matches), criterion);
      lock (mySessions) mySessions.Add(session);
      session.Lifetime.OnTermination(() => { lock (mySessions) mySessions.Remove(session); });
      SessionCreated.Fire(session);
      return session;
    }
  }

  public class UnitTestSessionManager
  {
    public IUnitTestSession OpenedSession { get; private set; }
    /// <summary>
    /// The focus argument is ignored and nothing is shown; the session is only recorded, whereas
    /// the IDE opens the session's window.
    /// </summary>
    public void OpenSession(IUnitTestSession session, bool focus) => OpenedSession = session;
  }

  public static class ContinuousTestingExtension
  {
    public static readonly Guid ContinuousTestingSessionId = new Guid("c0c0c0c0-0000-4000-8000-000000000001");
    public static bool IsContinuousTestingSessionId(Guid id) => id == ContinuousTestingSessionId;
    public static bool IsContinuousTestingSession(this IUnitTestSession session) => IsContinuousTestingSessionId(session.Id);
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Session.Serialization
{
  public class SessionState
  {
    public bool ContinuousTestingIsOn { get; set; }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Persistence
{
  [SettingsKey(typeof(System.Reflection.Missing), "UnitTestSessionStore")]
  public class UnitTestSessionStore
  {
    [SettingsEntry(null, "Sessions")]
    public readonly IDictionary<string, Session.Serialization.SessionState> Sessions;
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Persistence.LevelDb.Query { internal static class NamespaceMarker { } }

namespace JetBrains.ReSharper.UnitTestFramework.Execution
{
  public interface IUnitTestResultManager
  {
    UnitTestResultOutcome? GetResult(IUnitTestSession session, Int32<IUnitTestElement> elementId);
    void SetResult(IUnitTestSession session, Int32<IUnitTestElement> elementId, UnitTestResultOutcome? outcome);
    void CopyTestResult(IUnitTestSession fromSession, Int32<IUnitTestElement> elementId, IUnitTestSession toSession, bool markOutdated);
  }

  [SolutionComponent]
  public class UnitTestResultManager : IUnitTestResultManager
  {
    private readonly Dictionary<(Guid, Int32<IUnitTestElement>), UnitTestResultOutcome?> myResults = new Dictionary<(Guid, Int32<IUnitTestElement>), UnitTestResultOutcome?>();

    public UnitTestResultOutcome? GetResult(IUnitTestSession session, Int32<IUnitTestElement> elementId)
    {
      lock (myResults) return myResults.TryGetValue((session.Id, elementId), out var result) ? result : null;
    }

    public void SetResult(IUnitTestSession session, Int32<IUnitTestElement> elementId, UnitTestResultOutcome? outcome)
    {
      lock (myResults) myResults[(session.Id, elementId)] = outcome;
    }

    public void CopyTestResult(IUnitTestSession fromSession, Int32<IUnitTestElement> elementId, IUnitTestSession toSession, bool markOutdated) =>
      SetResult(toSession, elementId, markOutdated ? null : GetResult(fromSession, elementId));
  }

  public static class UnitTestResultHelper
  {
    /// <summary>A test is dirty until it passes in the session: not run yet, failed, or outdated.</summary>
    public static bool IsDirtyTest(IUnitTestElement element, IUnitTestSession session, IUnitTestResultManager resultManager) =>
      resultManager.GetResult(session, element.Id) != UnitTestResultOutcome.Success;
  }

  public interface IUnitTestSolutionBuilder
  {
    bool IsOwnBuild(SolutionBuilderRequest request);
  }

  /// <summary>The builds that test runs start, and the wait of a run for the build running now.</summary>
  [SolutionComponent]
  public class UnitTestSolutionBuilder : IUnitTestSolutionBuilder
  {
    private readonly HashSet<SolutionBuilderRequest> myRequests = new HashSet<SolutionBuilderRequest>();
    private readonly Lifetime myLifetime;
    private readonly ISolutionBuilder mySolutionBuilder;

    public UnitTestSolutionBuilder(Lifetime lifetime, ISolutionBuilder solutionBuilder)
    {
      myLifetime = lifetime;
      mySolutionBuilder = solutionBuilder;
    }

    public bool IsOwnBuild(SolutionBuilderRequest request) { lock (myRequests) return myRequests.Contains(request); }

    /// <summary>Builds the projects of the tests; false when one fails.</summary>
    public bool Build(IEnumerable<IUnitTestElement> tests)
    {
      var request = new SolutionBuilderRequest(BuildSessionTarget.Build, tests.Select(t => t.Project).Where(p => p != null).Distinct());
      lock (myRequests) myRequests.Add(request);
      mySolutionBuilder.Build(request);
      return request.Projects.All(p => p.Succeeded);
    }

    /// <summary>Ends once no build is running.</summary>
    public Task WaitForRunningBuild()
    {
      var ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
      var definition = Lifetime.Define(myLifetime);
      mySolutionBuilder.RunningRequest.Advise(definition.Lifetime, request =>
      {
        if (request != null) return;
        ended.TrySetResult(true);
        definition.Terminate();
      });
      return ended.Task;
    }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch
{
  public enum BuildPolicy { Automatic, Always, Never, ChangedFilesOnly }

  /// <summary>Runs a session's elements, building their projects first where the policy and the host
  /// ask for it; their results become the session's.</summary>
  [SolutionComponent]
  public class UnitTestLaunchManager
  {
    private readonly Lifetime myLifetime;
    private readonly ISolution mySolution;
    private readonly IUnitTestResultManager myResultManager;
    private readonly UnitTestSolutionBuilder myBuilder;

    public UnitTestLaunchManager(Lifetime lifetime, ISolution solution, IUnitTestResultManager resultManager, UnitTestSolutionBuilder builder)
    {
      myLifetime = lifetime;
      mySolution = solution;
      myResultManager = resultManager;
      myBuilder = builder;
    }

    public Task BuildAndRunSession(IUnitTestSession session, UnitTestElements elements, IHostProvider hostProvider, BuildPolicy buildPolicy)
    {
      var launch = new UnitTestLaunch(myLifetime, mySolution, session, session.Elements.Where(elements.Criterion.Matches), hostProvider);
      // The results are the session's once the launch finishes, before the session lets it go.
      launch.Status.When(launch.Lifetime, status => status.Has(UnitTestLaunchStatus.Finished), _ =>
      {
        foreach (var (test, outcome) in launch.Results) myResultManager.SetResult(session, test.Id, outcome);
      });
      // no document changes here: only a policy that builds in any case builds
      return launch.RunAsync(myBuilder, (buildPolicy == BuildPolicy.Automatic || buildPolicy == BuildPolicy.Always) && !hostProvider.SuppressBuild());
    }
  }
}
