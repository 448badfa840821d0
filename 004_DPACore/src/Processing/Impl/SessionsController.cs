/*
 * Starts, tracks and detaches data-processing sessions for profiled processes and, on request, for
 * the child processes they spawn. Each entry point first checks the process filter and whether the
 * collector host is running. It then creates a session whose lifetime is nested in the
 * controller's own lifetime, and registers a detach action keyed by session id in a shared
 * dictionary. Child and root-process monitors hang off a separately replaceable monitoring
 * lifetime, so stopping monitoring ends those watchers without ending sessions already running.
 * Much of the follow-up work, such as starting, aborting and detaching sessions, is posted to an
 * STA thread dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Etw;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class SessionsController : ISessionsController
  {
    /// <summary>
    /// Factory that CreateSession calls to build each session, passing the process, its statistics
    /// and the session's own nested lifetime.
    /// </summary>
    public delegate IDataProcessingSession SessionScopeFactory(
      ProcessInfo processInfo,
      ISessionStatistics statistics,
      Lifetime lifetime);

    private static readonly ILogger ourLogger = Logger.GetLogger<SessionsController>();

    /// <summary>
    /// Every session and monitoring lifetime is defined under this one, so terminating the injected
    /// lifetime ends them all.
    /// </summary>
    private readonly Lifetime myLifetime;

    [NotNull] private readonly ISessionsControllerEvents mySessionsControllerEvents;
    /// <summary>
    /// Current window for child and root-process monitoring. It is replaced with a fresh definition
    /// on construction and after every StopMonitoringAsync, so it is never left terminated.
    /// </summary>
    private LifetimeDefinition myCurrentMonitoringLifetimeDefinition;

    private readonly Func<IChildProcessesMonitor> myChildProcessesMonitor;
    private readonly Func<IDataGatheringController> myEtwSessionController;
    private readonly SessionScopeFactory mySessionScopeFactory;
    private readonly IProcessFilterService myProcessFilterService;
    private readonly IStaThreadDispatcher myStaThreadDispatcher;

    [NotNull] private readonly ISuspicionCache mySuspicionCache;
    private readonly IEtwCollectorStatus myEtwCollectorStatus;
    [NotNull] private readonly ISolutionStatistics myStatistics;

    /// <summary>
    /// Latest value of the collector's host-running flag, read by IsCollectorRunning after it asks
    /// the status to refresh.
    /// </summary>
    private readonly IDataSink<bool> myEtwHostIsRunningSink;
    /// <summary>
    /// Detach callback per session id, called with the process-terminating flag. Entries are added
    /// by OnDetach and CreateEmptySession, and removed by DetachSession or when a session's
    /// lifetime ends.
    /// </summary>
    private readonly Dictionary<SessionId, Action<bool>> myDetachActions = new Dictionary<SessionId, Action<bool>>();

    public SessionsController(Lifetime lifetime,
      [NotNull] ISessionsControllerEvents sessionsControllerEvents,
      [NotNull] Func<IChildProcessesMonitor> childProcessesMonitor,
      [NotNull] Func<IDataGatheringController> etwSessionController,
      [NotNull] SessionScopeFactory sessionScopeFactory,
      [NotNull] IProcessFilterService processFilterService,
      [NotNull] IStaThreadDispatcher staThreadDispatcher,
      [NotNull] ISuspicionCache suspicionCache,
      [NotNull] IEtwCollectorStatus etwCollectorStatus,
      [NotNull] ISolutionStatistics statistics)
    {
      myLifetime = Lifetime.Define(lifetime, "SessionsController").Lifetime;
      if (etwCollectorStatus == null) throw new ArgumentNullException(nameof(etwCollectorStatus));
      mySessionsControllerEvents =
        sessionsControllerEvents ?? throw new ArgumentNullException(nameof(sessionsControllerEvents));
      myChildProcessesMonitor = childProcessesMonitor ?? throw new ArgumentNullException(nameof(childProcessesMonitor));
      myEtwSessionController = etwSessionController ?? throw new ArgumentNullException(nameof(etwSessionController));
      mySessionScopeFactory = sessionScopeFactory ?? throw new ArgumentNullException(nameof(sessionScopeFactory));
      myProcessFilterService =
        processFilterService ?? throw new ArgumentNullException(nameof(processFilterService));
      myStaThreadDispatcher = staThreadDispatcher ?? throw new ArgumentNullException(nameof(staThreadDispatcher));
      mySuspicionCache = suspicionCache ?? throw new ArgumentNullException(nameof(suspicionCache));
      myEtwCollectorStatus = etwCollectorStatus ?? throw new ArgumentNullException(nameof(etwCollectorStatus));
      myStatistics = statistics ?? throw new ArgumentNullException(nameof(statistics));

      myEtwHostIsRunningSink = myEtwCollectorStatus.HostIsRunning.ToSink(lifetime);

      // Creates the first monitoring lifetime so CurrentMonitoringLifetime is usable before any
      // stop call.
      SetNextMonitoringLifetime();
    }

    public Task StopMonitoringAsync()
    {
      // Terminating the old definition ends every child and root monitor started under it, while
      // sessions bound to myLifetime keep running. A new definition is created right after, so
      // later starts can monitor again.
      myCurrentMonitoringLifetimeDefinition.Terminate();
      SetNextMonitoringLifetime();
      return Task.CompletedTask;
    }

    private Lifetime CurrentMonitoringLifetime => myCurrentMonitoringLifetimeDefinition.Lifetime;

    private void SetNextMonitoringLifetime()
    {
      myCurrentMonitoringLifetimeDefinition = Lifetime.Define(myLifetime, "MonitoringLifetime");
    }

    public Task<SuspendedRunSessionStartResult>
      StartSuspendedRunSessionAsync(ProcessInfo processInfo, CollectFlags flags, bool attachChildren,
        bool createDetacher, ISessionStatistics sessionStatistics)
    {
      // The work runs synchronously, so the returned task is already completed and exceptions
      // propagate from the call itself rather than through the task.
      return Task.FromResult(StartSuspendedRunSession(processInfo, flags, attachChildren, createDetacher, sessionStatistics))!;
    }

    private bool IsCollectorRunning()
    {
      // Refreshes first, so the sink reflects the host's current state rather than the last
      // reported one.
      myEtwCollectorStatus.UpdateIsRunning();
      return myEtwHostIsRunningSink.Value;
    }

    private SuspendedRunSessionStartResult StartSuspendedRunSession(ProcessInfo processInfo,
      CollectFlags flags, bool attachChildren,
      bool createDetacher, ISessionStatistics sessionStatistics)
    {
      ourLogger.Info("TryStartSuspendedRunSession {0}, attachChildren: {1}", processInfo, attachChildren);
      // Each statistics call marks a stage reached: initiated, not filtered, host running,
      // started. A start that returns early therefore shows which check it stopped at.
      sessionStatistics.SuspendedSessionInitiated();

      if (!PassProcessFilter(processInfo.ExePath))
      {
        ourLogger.Info("TryStartSuspendedRunSession filtered {0}", processInfo);
        return new SuspendedRunSessionStartResult(SessionStartStatus.ProcessFiltered);
      }
      sessionStatistics.SuspendedSessionNotFiltered();

      if (!IsCollectorRunning())
      {
        ourLogger.Info("TryStartSuspendedRunSession no etw host running");
        return new SuspendedRunSessionStartResult(SessionStartStatus.NoEtwHost);
      }
      sessionStatistics.EtwHostRunning();

      // The session lives under the controller's lifetime, not the monitoring lifetime, so
      // StopMonitoringAsync does not end it.
      var session = CreateSession(myLifetime, processInfo, sessionStatistics, out var sessionLifetime);

      ourLogger.Verbose("Started, SessionId:{0}", session.Id);
      IDetacher detacher = null;
      // With a detacher, a detach with processTerminating true triggers the detacher and false
      // notifies the data provider that the process is terminating. Without one, every detach
      // notifies the provider.
      if (createDetacher)
      {
        detacher = session.Detacher;
        OnDetach(session.Id, sessionLifetime, terminating =>
        {
          if (terminating)
          {
            detacher.Detach();
          }
          else
          {
            session.ClrDataProvider.OnProcessTerminating();
          }
        });
      }
      else
      {
        OnDetach(session.Id, sessionLifetime, _ => { session.ClrDataProvider.OnProcessTerminating(); });
      }

      // Captured now, before the header arrives. If monitoring is stopped in between,
      // MonitorChildren sees a terminated lifetime and returns without watching.
      var monitoringLifetime = CurrentMonitoringLifetime;
      if (attachChildren)
      {
        // Child monitoring waits for a session header with StatusCode.OK and takes the process id
        // from that header. Any exception while wiring this up is logged and ignored, so the
        // session still starts.
        ourLogger.CatchIgnore(() =>
        {
          InitChildProcessMonitor();
          session.ClrDataProvider.OnSessionHeader.Advise(sessionLifetime, header =>
          {
            if (header.ErrorCode == StatusCode.OK)
              MonitorChildren(monitoringLifetime, session.Id, header.ProcessId, flags, sessionStatistics);
          });
        });
      }

      session.Start();

      sessionStatistics.SuspendedSessionStarted();
      // The storage file handle is wrapped for the current process, and DetachEventName stays null
      // when no detacher was requested.
      return new SuspendedRunSessionStartResult(new StartedSessionInfo
      {
        SessionId = session.Id,
        Handle = InterProcessHandle.CreateForCurrentProcess(session.StreamingStorage.StorageFileHandle),
        DetachEventName = detacher?.EventName
      });
    }


    public Task<SessionStartResult> StartSessionAsync(
      ProcessInfo processInfo,
      CollectFlags flags,
      SessionStartOptions sessionStartOptions,
      MonitoringProcessFilter rootProcessFilter,
      ISessionStatistics sessionStatistics)
    {
      // Unpacks the options into StartProcessTreeSession. Like the suspended variant, it finishes
      // synchronously and returns a completed task.
      return Task.FromResult(StartProcessTreeSession(processInfo, flags,
        sessionStartOptions.WithRundown,
        sessionStartOptions.AttachChildren,
        sessionStartOptions.OnlyChildren,
        sessionStatistics,
        rootProcessFilter))!;
    }

    /// <summary>
    /// Creates a full session for one process and returns its id with Successful as soon as the
    /// collector request is issued. The actual start or abort happens later, on the dispatcher,
    /// once that request completes.
    /// </summary>
    private Pair<SessionId, SessionStartStatus> StartSessionForProcess(
      ProcessInfo processInfo,
      bool withRundown, CollectFlags flags,
      ISessionStatistics sessionStatistics)
    {
      sessionStatistics.SessionStarting();

      var session = CreateSession(myLifetime, processInfo, sessionStatistics, out var sessionLifetime);
      var disableMonitor = session.DisableMonitor;
      // When the session reports itself disabled, a cancel header with code 16007 is written into
      // its storage and the session is aborted at once. The caller gets Cancelled, and no detach
      // action is registered.
      if (disableMonitor.IsDpaDisabled)
      {
        ourLogger.Info("AbortSession (id: {0}) disabled", session.Id);
        myEtwSessionController().WriteCancelHeader(16007, processInfo.ProcessId.Value,
          InterProcessHandle.CreateForCurrentProcess(session.StreamingStorage.StorageFileHandle), withRundown);
        session.Abort();
        return new Pair<SessionId, SessionStartStatus>(session.Id, SessionStartStatus.Cancelled);
      }

      // The terminating flag and the data-gathering lifetime are handed to the collector request.
      // Detach can end data gathering without terminating the session lifetime itself.
      var processTerminating = new Property<bool>(sessionLifetime, $"{processInfo} termination property");
      var datagatheringLifetimeDefinition = Lifetime.Define(sessionLifetime, $"session (id:{session.Id}) data gathering");
      // On detach, the data provider is notified first when the process is terminating. The flag
      // is then published before data gathering ends, so it is already set when the data-gathering
      // lifetime terminates.
      OnDetach(session.Id, sessionLifetime, f =>
      {
        if (f)
        {
          session.ClrDataProvider.OnProcessTerminating();
        }

        processTerminating.Value = f;
        datagatheringLifetimeDefinition.Terminate();
      });

      // A disable request during the session detaches it as a non-terminating process.
      disableMonitor.DpaDisableRequested.Advise(sessionLifetime, _ =>
      {
        DetachSession(session.Id, false);
      });


      try
      {
        myEtwSessionController().CreateClrSessionForProcessAsync(
            datagatheringLifetimeDefinition.Lifetime,
            processTerminating,
            flags,
            processInfo.ProcessId.Value,
            InterProcessHandle.CreateForCurrentProcess(session.StreamingStorage.StorageFileHandle),
            withRundown,
            processInfo.ExePath)
          .ContinueWith(t =>
          {
            ourLogger.Verbose("Clr session for process created, SessionId:{0}", session.Id);
            // The continuation runs synchronously on whichever thread completed the collector task
            // and posts the outcome to the dispatcher. A fault counts as failed; a cancellation or
            // a false result counts as cancelled. Both abort the session, and only a true result
            // starts it.
            myStaThreadDispatcher.BeginInvoke(() =>
            {
              if (t.IsFaulted)
              {
                ourLogger.Info("AbortSession (id: {0}) etw task was failed", session.Id);
                sessionStatistics.SessionFailed();
                session.Abort();
                return;
              }

              if (t.IsCanceled || !t.Result)
              {
                ourLogger.Info("AbortSession (id: {0}) etw task was cancelled", session.Id);
                sessionStatistics.SessionCancelled();
                session.Abort();
                return;
              }


              ourLogger.Verbose("Start session, SessionId:{0}", session.Id);
              sessionStatistics.SessionStarted();
              session.Start();
            });
          }, TaskContinuationOptions.ExecuteSynchronously);
      }
      catch (Exception e)
      {
        // Only a synchronous throw from the request lands here; the session is aborted and the
        // exception rethrown to the caller.
        ourLogger.Verbose("AbortSession, SessionId:{0}, etw failed {1}", session.Id, e);
        sessionStatistics.SessionFailed();
        session.Abort();
        throw;
      }

      return new Pair<SessionId, SessionStartStatus>(session.Id, SessionStartStatus.Successful);
    }

    /// <summary>
    /// Registers a session id in the suspicion cache without creating a processing session. Its
    /// detach action ends the returned lifetime, which the caller uses to bound root-process
    /// monitoring. The indexer assignment replaces any earlier action for the same id.
    /// </summary>
    private Pair<SessionId, SessionStartStatus> CreateEmptySession(ProcessInfo processInfo, out Lifetime detachLifetime)
    {
      var childrenSessionLifetimeDefinition = Lifetime.Define(myLifetime, "CreateEmptySession");
      var sessionId = mySuspicionCache
        .PersistSession(new SessionInfo(processInfo.ExePath, DateTime.UtcNow))
        .Id;

      myDetachActions[sessionId] = _ => childrenSessionLifetimeDefinition.Terminate();
      detachLifetime = childrenSessionLifetimeDefinition.Lifetime;

      ourLogger.Info("CreateEmptySession (id: {0}) for: {1}, pid: {2}",
        sessionId,
        processInfo.ExePath,
        processInfo.ProcessId?.ToString() ?? "unknown");

      return new Pair<SessionId, SessionStartStatus>(sessionId, SessionStartStatus.Successful);
    }

    /// <summary>
    /// Checks the collector, then chooses an empty session (only children requested, or the process
    /// filtered) or a full session, and optionally starts child or root-process monitoring for it.
    /// Example: onlyChildren false and a process that passes the filter give a full session and,
    /// with attachChildren and no root filter, MonitorChildren on that pid.
    /// </summary>
    private SessionStartResult StartProcessTreeSession(
      ProcessInfo processInfo,
      CollectFlags flags, bool withRundown,
      bool attachChildren, bool onlyChildren,
      ISessionStatistics sessionStatistics,
      [CanBeNull] MonitoringProcessFilter rootProcessFilter = null)
    {
      ourLogger.Info("StartAttachSession {0}, withRundown:{1}, attachChildren: {2}, onlyChildren: {3}, rootProcessFilter: {4}",
        processInfo,
        withRundown, attachChildren, onlyChildren, rootProcessFilter);

      // A root filter marks this as root-process monitoring, counted separately from a plain
      // session start.
      if (rootProcessFilter == null)
      {
        sessionStatistics.SessionInitiated();
      }
      else
      {
        sessionStatistics.RootProcessMonitoringInitiated();
      }

      if (!IsCollectorRunning())
      {
        ourLogger.Info("TryStartSuspendedRunSession no etw host running");
        return new SessionStartResult(SessionStartStatus.NoEtwHost);
      }
      sessionStatistics.EtwHostRunning();

      SessionId sessionId;
      SessionStartStatus status;
      // Only CreateEmptySession sets this; on the full-session path it keeps its default value.
      Lifetime detachLifetime = default;

      if (onlyChildren || !PassProcessFilter(processInfo.ExePath))
      {
        (sessionId, status) = CreateEmptySession(processInfo, out detachLifetime);
      }
      else
      {
        (sessionId, status) = StartSessionForProcess(processInfo, withRundown, flags, sessionStatistics);
      }

      if (attachChildren)
      {
        ourLogger.CatchIgnore(() =>
        {
          InitChildProcessMonitor();
          if (rootProcessFilter == null)
          {
            // Both branches dereference ProcessId, so attaching children needs a known pid. A
            // missing one throws inside CatchIgnore and is only logged.
            MonitorChildren(CurrentMonitoringLifetime, sessionId, processInfo.ProcessId!.Value, flags,
              sessionStatistics);
          }
          else
          {
            // Root monitoring ends when the empty session is detached or when monitoring stops,
            // whichever comes first.
            MonitorForRootProcess(detachLifetime.Intersect(CurrentMonitoringLifetime),
              sessionId,
              sessionStatistics,
              processInfo.ProcessId!.Value,
              flags,
              rootProcessFilter);
          }
        });
      }

      // Non-successful statuses, such as Cancelled from a disabled session, are returned without
      // the session id, even though one was allocated.
      return status == SessionStartStatus.Successful
        ? new SessionStartResult(sessionId)
        : new SessionStartResult(status);
    }

    /// <summary>
    /// Watches descendants of parentPid for processes matching the root filter and starts a
    /// separate process-tree session for each match. The first match is counted on the given
    /// statistics, and each later match forks new root statistics. Example: with three matches, the
    /// first reuses sessionStatistics and the second and third each get RootSessionForked.
    /// </summary>
    private void MonitorForRootProcess(Lifetime monitoringLifetime,
      SessionId sessionId,
      ISessionStatistics sessionStatistics,
      int parentPid, CollectFlags flags,
      [CanBeNull] MonitoringProcessFilter rootProcessFilter)
    {
      // Holds the lifetime open during setup and returns at once if it has already been
      // terminated, for example after StopMonitoringAsync.
      using var executeIfAliveCookie = monitoringLifetime.UsingExecuteIfAlive();
      if (!executeIfAliveCookie.Succeed) return;

      var rootSessionStatistics = sessionStatistics;
      var wasFirstRoot = false;

      sessionStatistics.RootProcessMonitoringStarted();
      ourLogger.Info("Start monitor for root process for session (id: {0}), pid: {1}", sessionId, parentPid);
      myChildProcessesMonitor().StartChildProcessesMonitoring(parentPid, monitoringLifetime,
        info =>
        {
          if (rootProcessFilter != null && rootProcessFilter.IsValidProcess(info))
          {
            if (wasFirstRoot)
            {
              rootSessionStatistics = sessionStatistics.RootSessionForked();
            }
            else
            {
              wasFirstRoot = true;
              sessionStatistics.RootProcessFound();
            }

            // For an enabled root, the sub-tree session is started on the dispatcher, but only if
            // monitoring is still alive when that runs.
            if (DpaModeDetector.IsDpaEnabled(info.ProcessStartInfo))
            {
              rootSessionStatistics.RootSessionEnabled();

              myStaThreadDispatcher.BeginInvoke(() =>
              {
                monitoringLifetime.TryExecute(() =>
                {
                  // Rundown and child attachment are always on. A root that has already exited
                  // gets an empty session, so only its children are followed, and the null filter
                  // makes the sub-tree use ordinary child monitoring.
                  var subTreeSessionId = StartProcessTreeSession(
                    GetProcessInfo(info),
                    flags, true,
                    true, !info.Lifetime.IsAlive,
                    rootSessionStatistics, null).SessionId;

                  if (subTreeSessionId != null)
                  {
                    // Detaches the sub-tree session when the root exits, or immediately if it
                    // already has, passing whether the process exited.
                    OnTerminationOrNow(info.Lifetime,
                      () => { DetachSessionOnStaThread(subTreeSessionId.Value, info.ProcessExited.Value); });
                  }
                });
              });
            }
            else
            {
              ourLogger.Info("Child: {2} is under profiling for session (id: {0}), pid: {1}",
                sessionId, parentPid, info);
            }

            // A matching root returns false to the monitor, and a non-matching process returns
            // true.
            return false;
          }
          else
          {
            ourLogger.Info("Child: {2} filtered for session (id: {0}), pid: {1}",
              sessionId, parentPid, info);
            return true;
          }
        },
        () =>
        {
          ourLogger.Info("Stop monitor for root process  for session (id: {0}), pid: {1}", sessionId, parentPid);
        });
    }

    /// <summary>
    /// Watches children of parentPid and, per child, either skips it, writes a cancel header for
    /// it, or attaches a new session to it. ActiveSubscriptionsCount goes up once here and down
    /// once in the stop callback, so it stays balanced as long as the monitor calls that callback
    /// once per start.
    /// </summary>
    private void MonitorChildren(Lifetime monitoringLifetime,
      SessionId sessionId, int parentPid, CollectFlags flags, ISessionStatistics parentSessionStatistics)
    {
      using var executeIfAliveCookie = monitoringLifetime.UsingExecuteIfAlive();
      if (!executeIfAliveCookie.Succeed) return;

      ourLogger.Info("Start monitor children for session (id: {0}), pid: {1}", sessionId, parentPid);
      var activeSubscriptionsCount = mySessionsControllerEvents.ActiveSubscriptionsCount;
      activeSubscriptionsCount.Value++;
      ourLogger.Verbose("Active monitor children subscriptions count: {0}", mySessionsControllerEvents.ActiveSubscriptionsCount.Value);

      myChildProcessesMonitor().StartChildProcessesMonitoring(parentPid, monitoringLifetime,
        info =>
        {
          // Every child, even a filtered one, gets forked statistics, so its outcome is counted
          // separately from the parent's.
          var childSessionStatistics = parentSessionStatistics.ChildSessionForked();
          childSessionStatistics.ChildProcessFound();

          if (!PassProcessFilter(info.ProcessStartInfo.ImageName))
          {
            ourLogger.Info("Child process filtered {0}", info.ProcessStartInfo);
            return true;
          }
          childSessionStatistics.ChildProcessNotFiltered();

          // For a child without the mode enabled, a throwaway session is created only to write a
          // cancel header with code 16006 into its storage, then aborted. This path returns false,
          // while the other two return true.
          if (!DpaModeDetector.IsDpaEnabled(info.ProcessStartInfo))
          {
            myStaThreadDispatcher.BeginInvoke(() =>
            {
              var emptySession = CreateSession(myLifetime, GetProcessInfo(info), childSessionStatistics, out var _);
              myEtwSessionController().WriteCancelHeader(16006, info.ProcessId,
                InterProcessHandle.CreateForCurrentProcess(emptySession.StreamingStorage.StorageFileHandle), true);
              ourLogger.Info("Child: {2} is under profiling for session (id: {0}), pid: {1}",
                sessionId, parentPid, info);
              emptySession.Abort();
            });

            return false;
          }
          else
          {
            childSessionStatistics.ChildSessionEnabled();
            myStaThreadDispatcher.BeginInvoke(() =>
            {
              // The attach is skipped if monitoring stopped between the callback and the
              // dispatcher running it.
              monitoringLifetime.TryExecute(() => { AttachChildProcess(info, flags, childSessionStatistics); });
            });
          }

          return true;
        },
        () =>
        {
          ourLogger.Info("Stop monitor children for session (id: {0}), pid: {1} (activeSessions)", sessionId, parentPid);

          var subscriptionsCount = mySessionsControllerEvents.ActiveSubscriptionsCount;
          subscriptionsCount.Value--;

          ourLogger.Verbose("Active monitor children subscriptions count: {0}", mySessionsControllerEvents.ActiveSubscriptionsCount.Value);
        });
    }

    /// <summary>
    /// Only invokes the factory and discards the result. Both callers do this inside CatchIgnore,
    /// so an exception from the factory there is logged rather than thrown.
    /// </summary>
    private IChildProcessesMonitor InitChildProcessMonitor()
    {
      return myChildProcessesMonitor();
    }

    /// <summary>
    /// Creates a session under a nested lifetime and keeps it in the shared Sessions list while
    /// that lifetime lasts. When the session reports it has finished, the lifetime is ended on the
    /// dispatcher.
    /// </summary>
    private IDataProcessingSession CreateSession(Lifetime lifetime, ProcessInfo processInfo,
      ISessionStatistics statistics, out Lifetime sessionLifetime)
    {
      var sessionLifetimeDefinition = Lifetime.Define(lifetime,
        "Session pid: " + (processInfo.ProcessId?.ToString() ?? "<null>"));
      sessionLifetime = sessionLifetimeDefinition.Lifetime;

      var session = mySessionScopeFactory(processInfo, statistics, sessionLifetime);
      // The definition's id is rewritten once the session id exists, so it carries both the
      // session id and the pid.
      sessionLifetimeDefinition.Id = $"Session (id:{session.Id}) pid: {processInfo.ProcessId?.ToString() ?? "<null>"}";
      ourLogger.Info("CreateSession (id: {0}) for: {1}, pid: {2}",
        session.Id, processInfo.ExePath, processInfo.ProcessId?.ToString() ?? "unknown");

      mySessionsControllerEvents.Sessions.Add(session);
      ourLogger.Verbose("Active sessions count: {0}", mySessionsControllerEvents.Sessions.Count);

      // Removal is tied to the lifetime, so a session leaves Sessions whether it finished itself
      // or a parent lifetime ended. The log lists the remaining ids, or Empty when none remain.
      sessionLifetime.OnTermination(() =>
      {
        mySessionsControllerEvents.Sessions.Remove(session);
        ourLogger.Info("Session (id: {0}) finished (active sessions: {1})",
          session.Id, string.Join(",", mySessionsControllerEvents.Sessions.Select(s => s.Id.ToString()).DefaultIfEmpty("Empty")));
      });

      // One-shot handler: it unsubscribes itself before posting the termination, so a repeated
      // finish event does not post a second termination.
      session.EvSessionFinished += SessionOnEvSessionFinished;

      void SessionOnEvSessionFinished()
      {
        session.EvSessionFinished -= SessionOnEvSessionFinished;
        myStaThreadDispatcher.BeginInvoke(() =>
        {
          sessionLifetimeDefinition.Terminate();
        });
      }

      return session;
    }

    /// <summary>
    /// Registers onDetach for the session's lifetime; Dictionary.Add throws if the same id is
    /// registered twice. When the lifetime ends and the action is still present, it is removed and
    /// called with false. An action already consumed by DetachSession is not called again.
    /// </summary>
    private void OnDetach(SessionId sessionId, Lifetime sessionLifetime, Action<bool /* processTerminating */> onDetach)
    {
      sessionLifetime.Bracket(
        () =>
        {
          myDetachActions.Add(sessionId, onDetach);
        },
        () =>
        {
          if (myDetachActions.Remove(sessionId))
            onDetach(false);
        });
    }

    private bool PassProcessFilter(string imageName)
    {
      // Only the file name is matched, so a path ending in foo.exe is checked as foo.exe. An image
      // name that yields an empty path passes without consulting the filter.
      var path = FileSystemPath.TryParse(imageName);
      return path.IsEmpty || myProcessFilterService.PassFilter(path.Name);
    }

    /// <summary>
    /// TryOnTermination fails once the lifetime is already terminated; the action then runs right
    /// away, so it is never skipped.
    /// </summary>
    private static void OnTerminationOrNow(Lifetime lifetime, [NotNull] Action closing)
    {
      if (!lifetime.TryOnTermination(closing))
        closing();
    }

    /// <summary>
    /// Starts a session for a live child with rundown enabled and detaches it when the child exits.
    /// Any exception is logged with its message only and swallowed, so the monitor callback keeps
    /// running for other children.
    /// </summary>
    private void AttachChildProcess(MonitoringProcessInfo info, CollectFlags flags, ISessionStatistics sessionStatistics)
    {
      try
      {
        if (info.Lifetime.IsNotAlive)
        {
          ourLogger.Info("Process is already exited pid: {0}", info.ProcessId);
          return;
        }

        var (sessionId, status) = StartSessionForProcess(
          GetProcessInfo(info), true, flags, sessionStatistics);

        if (status == SessionStartStatus.Successful)
        {
          OnTerminationOrNow(info.Lifetime,
            () => { DetachSessionOnStaThread(sessionId, info.ProcessExited.Value); });
        }
      }
      catch (Exception e)
      {
        ourLogger.Info("Can't start session for child pid: {0}, cause {1}", info.ProcessId, e.Message);
      }
    }

    private static ProcessInfo GetProcessInfo(MonitoringProcessInfo info)
    {
      // A missing image name becomes an empty string, which PassProcessFilter lets through.
      return new ProcessInfo(info.ProcessStartInfo.ImageName ?? "", info.ProcessId,
        info.ProcessStartInfo.CreationTime);
    }

    /// <summary>
    /// Completes synchronously, so the detach has already run when the task is returned.
    /// </summary>
    public Task DetachSessionAsync(SessionId sessionId, bool processTerminating)
    {
      DetachSession(sessionId, processTerminating);
      return Task.CompletedTask;
    }

    /// <summary>
    /// Used from process-exit callbacks, so the detach runs on the dispatcher thread like the other
    /// posted session work.
    /// </summary>
    private void DetachSessionOnStaThread(SessionId sessionId, bool processTerminating)
    {
      myStaThreadDispatcher.BeginInvoke(() => { DetachSession(sessionId, processTerminating); });
    }

    /// <summary>
    /// An unknown id does nothing. The action is invoked before removal, and once removed, the
    /// session lifetime's cleanup in OnDetach no longer finds it and will not call it again with
    /// false.
    /// </summary>
    private void DetachSession(SessionId sessionId, bool processTerminating)
    {
      ourLogger.Info("DetachSession session (id: {0}) terminating: {1}", sessionId, processTerminating);
      myDetachActions.GetValueSafe(sessionId, null)?.Invoke(processTerminating);
      myDetachActions.Remove(sessionId);
    }
  }
}
