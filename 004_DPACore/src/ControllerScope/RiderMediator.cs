/*
 * Runs profiling sessions for processes that are launched or attached to. Each entry point first
 * collects parameters from every processor facade that is present, and it stops early when nothing
 * is requested. Otherwise it starts one of three session kinds: a local collector session, an
 * external one whose storage handle goes back to the caller, or a dependent session that feeds on
 * the events of a process already registered. mySessions maps a process ID to that process's
 * events, so a later attach to the same pid can reuse them. Every session and listener lifetime is
 * nested under the mediator's lifetime. Teardown is queued on the sequential scheduler once
 * streaming finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace DPA.Core.ControllerScope
{
  public partial class RiderMediator : IRiderMediator
  {
    /// <summary>
    /// Used to queue session-lifetime termination after StreamingFinished, and handed to every
    /// GenerateControlEvents call.
    /// </summary>
    private readonly SequentialScheduler myScheduler;
    /// <summary>
    /// Passed in both scheduler slots of each ClrDataProvider created here.
    /// </summary>
    private readonly ITaskScheduler myDpaTaskScheduler;
    /// <summary>
    /// Read only by dependent sessions, to decide whether debugger-break events are written when
    /// the mode is EventPipe.
    /// </summary>
    private readonly ICollectorControllerMode myCollectorControllerMode;
    [NotNull] private readonly ICollectorControllerProvider myCollectorControllerProvider;
    /// <summary>
    /// Only providers whose ProcessorFacade currently holds a value contribute to
    /// CollectParameters, in array order.
    /// </summary>
    private readonly IProcessorFacadeProvider[] myProviders;
    /// <summary>
    /// Called once per entry point; the resulting ID names the session's loggers, lifetimes and
    /// detacher.
    /// </summary>
    [NotNull] private readonly Func<MediatorSessionId> mySessionIdFactory;
    private readonly IChildProcessesMonitor myChildProcessMonitor;
    private readonly ISessionSignals mySessionSignals;
    [NotNull] private readonly ISolutionStatistics mySolutionStatistics;
    private readonly Lifetime myLifetime;
    /// <summary>
    /// Keyed by OS process ID. Local and attach sessions add an entry on StartNotified; external
    /// sessions add one on a successful control header. OnProcessAttach reads it to find a session
    /// already running for a pid.
    /// </summary>
    private readonly Dictionary<int, SessionInfo> mySessions = new();

    private static readonly ILogger ourLogger = Logger.GetLogger<RiderMediator>();

    /// <summary>
    /// The lifetime given here is the parent of every lifetime defined later, so ending it ends all
    /// sessions and subscriptions at once.
    /// </summary>
    public RiderMediator([NotNull] SequentialScheduler scheduler,
                         [NotNull] ITaskScheduler dpaTaskScheduler,
                         [NotNull] ICollectorControllerMode collectorControllerMode,
                         [NotNull] ICollectorControllerProvider collectorControllerProvider,
                         [NotNull] IProcessorFacadeProvider[] providers,
                         [NotNull] Func<MediatorSessionId> sessionIdFactory,
                         [NotNull] IChildProcessesMonitor childProcessMonitor,
                         [NotNull] ISessionSignals sessionSignals,
                         [NotNull] ISolutionStatistics solutionStatistics,
                         Lifetime lifetime)
    {
      myScheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
      myDpaTaskScheduler = dpaTaskScheduler ?? throw new ArgumentNullException(nameof(dpaTaskScheduler));
      myCollectorControllerMode = collectorControllerMode ?? throw new ArgumentNullException(nameof(collectorControllerMode));
      myCollectorControllerProvider = collectorControllerProvider;
      myProviders = providers ?? throw new ArgumentNullException(nameof(providers));
      mySessionIdFactory = sessionIdFactory ?? throw new ArgumentNullException(nameof(sessionIdFactory));
      myChildProcessMonitor = childProcessMonitor ?? throw new ArgumentNullException(nameof(childProcessMonitor));
      mySessionSignals = sessionSignals ?? throw new ArgumentNullException(nameof(sessionSignals));
      mySolutionStatistics = solutionStatistics ?? throw new ArgumentNullException(nameof(solutionStatistics));
      myLifetime = lifetime;
    }

    /// <summary>
    /// Handles a launch before the process exists. It gathers parameters, returns an empty result
    /// when none apply, and otherwise registers the session and starts a local collector session
    /// keyed on the pid that StartNotified delivers later.
    /// </summary>
    public async Task<ProcessResult> OnProcessStarting(BuildConfigurationInfo buildConfigurationInfo,
                                                       bool debug,
                                                       string exePath,
                                                       StartingEnvironmentVars vars,
                                                       IProcessListenerEvents processListenerEvents)
    {
      var sessionId = mySessionIdFactory();
      var sessionStatistics = mySolutionStatistics.CreateSessionStatistics(buildConfigurationInfo, debug);
      var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId}");
      // The applied mode returned with the controller decides later whether the local session
      // waits for a profiler-attached event.
      var (collectorController, dpaAppliedMode) = myCollectorControllerProvider.GetController();

      var clrEvents = new ClrEvents();
      var controlEvents = new ControlEvents();

      // ProcessInfo carries only the file name, because no pid exists yet; isChild and
      // monitoringOnly are fixed to false for a top-level launch.
      var collectorParameters = await CollectParameters(
        buildConfigurationInfo,
        debug,
        isChild: false,
        new ProcessInfo(Path.GetFileName(exePath)),
        monitoringOnly: false,
        sessionId,
        clrEvents,
        controlEvents,
        sessionStatistics);

      logger.Verbose($"collector parameters: {collectorParameters}");
      // An empty result means no facade asked for anything. Statistics are closed with
      // NothingToCollect, and the result carries default parameters and handle, with no listeners
      // registered.
      if (collectorParameters.IsEmpty)
      {
        sessionStatistics.SessionFinished(SessionFinishReason.NothingToCollect);
        return new ProcessResult(sessionId, default, default);
      }

      if (collectorParameters.Flags.HasFlag(CollectFlags.RuntimeMetadata))
        // This will delay process termination if the application doesn't call Environment.Exit, but let's make sure that
        // we have metadata from all modules that were loaded, including in ngen'd assemblies that haven't been loaded yet
        // at this stage.
        collectorParameters.Flags |= CollectFlags.RundownMetadata;

      // Advised before StartLocalCollectorSession, so the pid is added to mySessions before the
      // local session's StartNotified handler runs on the same notification.
      RegisterSession(processListenerEvents, collectorParameters, clrEvents, controlEvents, logger);

      // We don't configure environment variables to redirect collector attachment attempts via profiler
      // control, because the environment variables have already been copied to child processes spawned 
      // via ProcessHandler. 
      return StartLocalCollectorSession(sessionId, dpaAppliedMode, collectorController, collectorParameters, clrEvents,
                                        controlEvents, processListenerEvents, sessionStatistics);
    }

    /// <summary>
    /// Uses two sibling lifetimes: the listener lifetime scopes the event subscriptions, and the
    /// monitoring lifetime scopes the child-process monitor. Processing is requested at once, while
    /// monitoring itself waits for the root pid.
    /// </summary>
    private void MonitorChildrenOnLocalCollectorSession(IProcessListenerEvents processListenerEvents,
                                                        BuildConfigurationInfo buildConfigurationInfo,
                                                        ISessionStatistics sessionStatistics)
    {
      var listenerLifetimeDefinition = Lifetime.Define(myLifetime, "ListenerLifetime");
      var listenerLifetime = listenerLifetimeDefinition.Lifetime;

      var monitoringLifetimeDefinition = Lifetime.Define(myLifetime, "Monitoring_SubTree");
      var monitoringLifetime = monitoringLifetimeDefinition.Lifetime;

      myChildProcessMonitor.RequestProcessing(monitoringLifetime);

      processListenerEvents.StartNotified.AdviseOnce(listenerLifetime, pid =>
      {
        // Start monitor after process has started (so that its PID will be constant and wont be reused in the future).
        sessionStatistics.ChildMonitoringStarted();
        // Every child reported by the monitor goes to HandleChildSession with statistics forked
        // from this session. When the monitor signals completion, the monitoring lifetime ends.
        myChildProcessMonitor.StartChildProcessesMonitoring(pid, monitoringLifetime,
                                                            monitoringProcessInfo => HandleChildSession(
                                                              monitoringProcessInfo, buildConfigurationInfo,
                                                              sessionStatistics.ChildSessionForked()),
                                                            () => monitoringLifetimeDefinition.Terminate());
      });

      // If the process never starts, both lifetimes end, so no monitor is left waiting for a pid
      // that will never come.
      processListenerEvents.ProcessNotStarted.AdviseOnce(listenerLifetime, _ =>
      {
        listenerLifetimeDefinition.Terminate();
        monitoringLifetimeDefinition.Terminate();
      });
    }

    /// <summary>
    /// Same as the local variant, but the root pid comes from the collector's control header rather
    /// than from the process listener, because the collector runs outside this process.
    /// </summary>
    private void MonitorChildrenOnExternalCollectorSession(IProcessListenerEvents processListenerEvents,
                                                           IControlEvents controlEvents,
                                                           BuildConfigurationInfo buildConfigurationInfo,
                                                           ISessionStatistics sessionStatistics)
    {
      var listenerLifetimeDefinition = Lifetime.Define(myLifetime, "ListenerLifetime");
      var listenerLifetime = listenerLifetimeDefinition.Lifetime;

      var monitoringLifetimeDefinition = Lifetime.Define(myLifetime, "Monitoring_SubTree");
      var monitoringLifetime = monitoringLifetimeDefinition.Lifetime;

      myChildProcessMonitor.RequestProcessing(monitoringLifetime);

      controlEvents.Header.AdviseOnce(listenerLifetime, header =>
      {
        // A non-OK header means the collector failed, so both lifetimes end and no child
        // monitoring starts.
        if (header.ErrorCode == StatusCode.OK)
        {
          // Start monitor after process has started (so that its PID will be constant and wont be reused in the future).
          sessionStatistics.ChildMonitoringStarted();
          myChildProcessMonitor.StartChildProcessesMonitoring(header.ProcessId, monitoringLifetime,
                                                              monitoringProcessInfo => HandleChildSession(
                                                                monitoringProcessInfo, buildConfigurationInfo,
                                                                sessionStatistics.ChildSessionForked()),
                                                              () => monitoringLifetimeDefinition.Terminate());
        }
        else
        {
          listenerLifetimeDefinition.Terminate();
          monitoringLifetimeDefinition.Terminate();
        }
      });

      processListenerEvents.ProcessNotStarted.AdviseOnce(listenerLifetime, _ =>
      {
        listenerLifetimeDefinition.Terminate();
        monitoringLifetimeDefinition.Terminate();
      });
    }

    /// <summary>
    /// Registers a launched or attached process under the pid from StartNotified, and removes it on
    /// the first of ProcessWillTerminate or ProcessTerminated. All subscriptions live on one
    /// listener lifetime that this method ends itself.
    /// </summary>
    private void RegisterSession(IProcessListenerEvents processListenerEvents,
                                 CollectorParameters collectorParameters,
                                 ClrEvents clrEvents,
                                 ControlEvents controlEvents,
                                 ILogger logger)
    {
      var listenerLifetimeDefinition = Lifetime.Define(myLifetime, "ListenerLifetime");
      var listenerLifetime = listenerLifetimeDefinition.Lifetime;

      var registered = false;
      processListenerEvents.StartNotified.AdviseOnce(listenerLifetime, pid =>
      {
        logger.Verbose($"StartNotified received, register session for pid: {pid}");
        // A duplicate pid keeps the existing entry; registered stays false, so the second
        // StartNotified handler ends the listener lifetime.
        if (mySessions.ContainsKey(pid))
        {
          logger.Error("Session is already registered");
          return;
        }

        mySessions.Add(pid, new SessionInfo(collectorParameters, clrEvents, controlEvents));
        registered = true;
        // Both termination notifications unregister. The first one ends the listener lifetime and
        // removes the pid; if the other fires later, the ContainsKey check makes it do nothing.
        processListenerEvents.ProcessWillTerminate.AdviseOnce(listenerLifetime,
                                                              _ => UnregisterSession());
        processListenerEvents.ProcessTerminated.AdviseOnce(listenerLifetime, _ => UnregisterSession());

        void UnregisterSession()
        {
          logger.Verbose($"Unregister session for pid: {pid}");
          if (mySessions.ContainsKey(pid))
          {
            // Ending the lifetime before removal also drops the remaining unregister subscription.
            listenerLifetimeDefinition.Terminate();
            mySessions.Remove(pid);
          }
        }
      });

      // Advised after the registering handler, so on the same StartNotified it runs second. It
      // closes the listener lifetime only when the duplicate-pid path returns early; after a
      // registration the unregister handlers end it.
      processListenerEvents.StartNotified.AdviseOnce(listenerLifetime, _ =>
      {
        if (!registered)
          listenerLifetimeDefinition.Terminate();
      });
    }

    /// <summary>
    /// Registration for external sessions, keyed on the pid reported in the collector header. Only
    /// an OK header registers, and a later StopReason removes the entry. Both subscriptions are
    /// bound to the session lifetime.
    /// </summary>
    private void RegisterSession(Lifetime sessionLifetime,
                                 ControlEvents controlEvents,
                                 CollectorParameters collectorParameters,
                                 ClrEvents clrEvents,
                                 ILogger logger)
    {
      controlEvents.Header.AdviseOnce(sessionLifetime, header =>
      {
        if (header.ErrorCode == StatusCode.OK)
        {
          logger.Verbose($"Header received, register session for pid: {header.ProcessId}");
          mySessions.Add(header.ProcessId, new SessionInfo(collectorParameters, clrEvents, controlEvents));
          controlEvents.StopReason.AdviseOnce(sessionLifetime, _ =>
          {
            logger.Verbose($"StopReason received, unregister session for pid: {header.ProcessId}");
            mySessions.Remove(header.ProcessId);
          });
        }
      });
    }

    /// <summary>
    /// Merges the parameters of all present facades, starting from default(CollectorParameters).
    /// With no facade present, the default value is returned unchanged.
    /// </summary>
    private async Task<CollectorParameters> CollectParameters(
      BuildConfigurationInfo buildConfigurationInfo,
      bool debug,
      bool isChild,
      ProcessInfo processInfo,
      bool monitoringOnly,
      MediatorSessionId sessionId,
      ClrEvents clrEvents,
      ControlEvents controlEvents,
      ISessionStatistics sessionStatistics)
    {
      var aggregatedCollectorParameters = default(CollectorParameters);
      foreach (var processorFacade in myProviders
                                      .Select(p => p.ProcessorFacade.Maybe.ValueOrDefault)
                                      .WhereNotNull())
      {
        // Facades are awaited one after another, so each sees SessionStarting in provider order.
        // An exception from one stops the loop and propagates to the entry point.
        var parameters = await processorFacade.SessionStarting(sessionId, buildConfigurationInfo, processInfo,
                                                               debug, isChild, monitoringOnly,
                                                               clrEvents, controlEvents, sessionStatistics);
        // Add merges, so the result combines what every facade requested for the same sessionId
        // and event objects.
        aggregatedCollectorParameters = aggregatedCollectorParameters.Add(parameters);
      }

      return aggregatedCollectorParameters;
    }

    /// <summary>
    /// Sets up the receiving side for a collector that runs elsewhere. It creates a storage file
    /// whose handle is returned to the caller, attaches a data provider to it, and registers the
    /// pid once the collector's header arrives. Everything is scoped to one session lifetime that
    /// ends after streaming finishes.
    /// </summary>
    public ProcessResult StartExternalCollectorSession(
      MediatorSessionId sessionId,
      CollectorParameters collectorParameters,
      ClrEvents clrEvents,
      ControlEvents controlEvents,
      IProcessListenerEvents processListenerEvents,
      bool requiresDetacher,
      ISessionStatistics sessionStatistics)
    {
      var logger = ourLogger.GetSublogger($"Mediator_External_{sessionId}");
      logger.Verbose($"Applied collector parameters: {collectorParameters}");

      var sessionLifetimeDefinition = Lifetime.Define(myLifetime, $"SessionLifetime for {sessionId}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      clrEvents.Log(sessionLifetime, $"External_{sessionId}");

      // The storage is bound to the session lifetime, so its file handle stays valid until
      // StreamingFinished triggers termination.
      var storageFile = new StreamingStorage(sessionLifetime);

      var clrDataProvider = new ClrDataProvider(
        sessionLifetime,   
        sessionId,
        storageFile,
        myDpaTaskScheduler,
        myDpaTaskScheduler,
        sessionStatistics,
        mySessionSignals,
        _ => { },
        clrEvents);

      // Stays null when no detacher is needed; the caller receives it in the ProcessResult either
      // way.
      string detachName = null;
      if (requiresDetacher)
      {
        // .NET SDK 6.0.3xx Runtime 6.0.3 does not shut down the profiler in RuntimeClientLibrary.cpp at process exit, so detach the profiler instead.
        var detacher = new Detacher(sessionLifetime, sessionId);
        detachName = detacher.EventName; 
        // The detacher is only invoked when the notification reports false; a true value skips
        // detaching.
        processListenerEvents.ProcessWillTerminate.AdviseOnce(sessionLifetime, willTerminate =>
        {
          if (!willTerminate)
            detacher.Detach();
        });
      }

      // The header subscription is made before StartProcessing begins producing control events.
      RegisterSession(sessionLifetime, controlEvents, collectorParameters, clrEvents, logger);
      
      clrDataProvider.GenerateControlEvents(controlEvents, myScheduler, sessionLifetime);
      clrDataProvider.StartProcessing();

      // Termination is queued on the sequential scheduler instead of running inside the handler.
      // Running it ends the storage, the provider, the detacher subscription and the registration
      // handlers together.
      clrDataProvider.StreamingFinished.Advise(sessionLifetime, _ =>
      {
        logger.Verbose("Streaming finished received");
        myScheduler.Queue(() =>
        {
          sessionLifetimeDefinition.Terminate();
          logger.Verbose("Session lifetime terminated");
        });
      });

      return new ProcessResult(sessionId, collectorParameters,
                               InterProcessHandle.CreateForCurrentProcess(storageFile.StorageFileHandle), detachName);
    }

    /// <summary>
    /// Returns at once with default parameters and handle; the real setup runs inside the
    /// StartNotified handler, once the pid is known. The session lifetime outlives the per-process
    /// lifetime, and ends only when streaming finishes or the process never starts.
    /// </summary>
    public ProcessResult StartLocalCollectorSession(
      MediatorSessionId sessionId,
      DpaAppliedMode dpaAppliedMode,
      IAsyncCollectorController collectorController,
      CollectorParameters collectorParameters,
      ClrEvents clrEvents,
      ControlEvents controlEvents,
      IProcessListenerEvents processListenerEvents,
      ISessionStatistics sessionStatistics)
    {
      var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId}");
      var sessionLifetimeDefinition = Lifetime.Define(myLifetime, $"SessionLifetime for {sessionId}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      clrEvents.Log(sessionLifetime, $"Local_{sessionId}");

      processListenerEvents.StartNotified.AdviseOnce(sessionLifetime, processId =>
      {
        logger.Verbose($"StartNotified received, pid: {processId}");

        // Storage and provider are created per StartNotified, so nothing is allocated for a
        // process that never starts.
        var storageFile = new StreamingStorage(sessionLifetime);

        var clrDataProvider = new ClrDataProvider(
          sessionLifetime,
          sessionId,
          storageFile,
          myDpaTaskScheduler,
          myDpaTaskScheduler,
          sessionStatistics,
          mySessionSignals,
          _ => { },
          clrEvents);

        clrDataProvider.GenerateControlEvents(controlEvents, myScheduler, sessionLifetime);

        // The process lifetime is nested in the session lifetime and is handed to the controller.
        // Ending it stops collection, while the session lifetime stays alive until streaming
        // finishes.
        var processLifetimeDefinition = Lifetime.Define(sessionLifetime, "ProcessLifetime");
        // These two properties are shared with the controller: processTerminating tells it whether
        // the process is going away, and stopReason tells it why collection stopped.
        var processTerminating = new ViewableProperty<bool>(false);
        var stopReason = new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown);

        var processLifetime = processLifetimeDefinition.Lifetime;
        
        IReadonlyProperty<bool> disableMonitorEvent = null;
        // Only in EnabledAwaitProfiler mode. If the profiler-attached event cannot be obtained,
        // processing is aborted with a Cancel header and stop reason Profiler, and no controller
        // session is created.
        if (dpaAppliedMode == DpaAppliedMode.EnabledAwaitProfiler &&
            !ProfilerEventMonitor.TryGetProfilerAttachedEvent(sessionLifetimeDefinition.Lifetime, processId, logger, out disableMonitorEvent))
        {
          logger.Verbose("Disabled by disable monitor on starting");
          stopReason.Value = CollectorSessionStopReason.Profiler;
          clrDataProvider.AbortProcessingAsync(
            new SessionHeader(processId, collectorParameters.Flags, StatusCode.Cancel, false));
          return;
        }

        // ProcessTerminated always passes true; ProcessWillTerminate passes its own flag.
        processListenerEvents.ProcessTerminated.AdviseOnce(sessionLifetime, exitCode => Terminate(true));
        processListenerEvents.ProcessWillTerminate.AdviseOnce(sessionLifetime, Terminate);

        // For example, WillTerminate(false) leaves processTerminating false but still ends the
        // process lifetime, whereas ProcessTerminated sets it to true first. The first call ends
        // the lifetime, and a second call just logs.
        void Terminate(bool willBeDestroyed)
        {
          logger.Verbose($"{nameof(processListenerEvents.ProcessWillTerminate)} willBeDestroyed: {willBeDestroyed}");
          if (willBeDestroyed)
            processTerminating.Value = true;
          processLifetimeDefinition.Terminate();
        }
        
        logger.Verbose($"Applied collector parameters: {collectorParameters}");
        // Started without awaiting, so the StartNotified handler returns immediately. The storage
        // handle is duplicated for the current process, so the controller can write into it.
        collectorController.CreateClrSessionAsync(
          processLifetime,
          processTerminating,
          stopReason,
          collectorParameters,
          processId,
          InterProcessHandle.CreateForCurrentProcess(storageFile.StorageFileHandle)).NoAwait();

        // Set only in EnabledAwaitProfiler mode after a successful lookup. When it fires, the stop
        // reason becomes Profiler and the process lifetime ends, which stops collection.
        if (disableMonitorEvent != null)
        {
          disableMonitorEvent.AdviseOnce(sessionLifetime, _ =>
          {
            logger.Verbose("Disabled by disable monitor");
            stopReason.Value = CollectorSessionStopReason.Profiler;
            processLifetimeDefinition.Terminate();
          });
        }

        clrDataProvider.GenerateControlEvents(controlEvents, myScheduler, sessionLifetime);
        clrDataProvider.StartProcessing();
        
        clrDataProvider.StreamingFinished.Advise(sessionLifetime, _ =>
        {
          logger.Verbose("StreamingFinished received");
          myScheduler.Queue(() =>
          {
            sessionLifetimeDefinition.Terminate();
            logger.Verbose("Session lifetime terminated");
          });
        });
      });

      // Ending the session lifetime here also drops the still-pending StartNotified subscription.
      processListenerEvents.ProcessNotStarted.AdviseOnce(sessionLifetime, _ =>
      {
        logger.Verbose("ProcessNotStarted received");
        sessionStatistics.SessionFinished(SessionFinishReason.ProcessNotStarted);
        sessionLifetimeDefinition.Terminate();
      });

      return new ProcessResult(sessionId, default, default);
    }

    /// <summary>
    /// Attach variant of OnProcessStarting: the pid is already known and monitoringOnly comes from
    /// the caller. If the pid already has a registered session, the new session depends on that
    /// session's events instead of starting a collector of its own.
    /// </summary>
    public async Task<ProcessResult> OnProcessAttach(
      BuildConfigurationInfo buildConfigurationInfo,
      bool debug,
      int pid,
      string exePath,
      bool monitoringOnly,
      IProcessListenerEvents processListenerEvents)
    {
      var sessionId = mySessionIdFactory();
      var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId}");
      var sessionStatistics = mySolutionStatistics.CreateSessionStatistics(buildConfigurationInfo, debug);
      var (collectorController, dpaAppliedMode) = myCollectorControllerProvider.GetController();

      var clrEvents = new ClrEvents();
      var controlEvents = new ControlEvents();
      // The lookup happens before the await. When the pid is absent, sessionInfo is the default
      // struct with null members, which the later ControlEvents check relies on.
      mySessions.TryGetValue(pid, out var sessionInfo);

      var collectorParameters = await CollectParameters(
        buildConfigurationInfo,
        debug,
        isChild: false,
        new ProcessInfo(Path.GetFileName(exePath), pid),
        monitoringOnly,
        sessionId,
        clrEvents,
        controlEvents,
        sessionStatistics);

      logger.Verbose($"collector parameters: {collectorParameters}");
      if (collectorParameters.IsEmpty)
      {
        sessionStatistics.SessionFinished(SessionFinishReason.NothingToCollect);
        return new ProcessResult(sessionId, default, default);
      }

      if (collectorParameters.Flags.HasFlag(CollectFlags.RuntimeMetadata))
        // This will delay process termination if the application doesn't call Environment.Exit, but let's make sure that
        // we have metadata from all modules that were loaded, including in ngen'd assemblies that haven't been loaded yet
        // at this stage.
        collectorParameters.Flags |= CollectFlags.RundownMetadata;

      // A registered session means a collector already serves this pid, so a dependent session
      // reuses its events. No new registration is made, so the existing entry stays in place.
      if (sessionInfo.ControlEvents != null)
        return StartExternalCollectorDependentSession(sessionId, collectorParameters, sessionInfo, clrEvents,
                                                      controlEvents, sessionStatistics);

      RegisterSession(processListenerEvents, collectorParameters, clrEvents, controlEvents, logger);
      return StartLocalCollectorSession(sessionId, dpaAppliedMode, collectorController, collectorParameters, clrEvents,
                                        controlEvents, processListenerEvents, sessionStatistics);
    }

    /// <summary>
    /// Forwards data events, the header and the stop reason from an existing session into fresh
    /// event objects. Its own lifetime ends on the forwarded stop reason.
    /// </summary>
    private void RedirectSessionEvents(MediatorSessionId sessionId, SessionInfo existingSessionInfo,
                                       ClrEvents clrEvents, ControlEvents controlEvents)
    {
      var logger = ourLogger.GetSublogger($"Mediator_Redirect_{sessionId}");
      var sessionLifetimeDefinition = Lifetime.Define(myLifetime, $"SessionLifetime for {sessionId}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      clrEvents.Log(sessionLifetime, $"Redirected_{sessionId}");

      // Only non-debugger-break data events are forwarded, for as long as this redirect's lifetime
      // lasts.
      existingSessionInfo.ClrEvents.RedirectNoDebuggerBreakDataEvents(sessionLifetime, clrEvents);

      // ReSharper disable AssignNullToNotNullAttribute
      existingSessionInfo.ControlEvents.Header.AdviseOnce(sessionLifetime, header =>
        controlEvents.HeaderController.Value = header
      );
      // The stop reason is forwarded before the lifetime ends, so subscribers on the new control
      // events receive it.
      existingSessionInfo.ControlEvents.StopReason.AdviseOnce(sessionLifetime, reason =>
      {
        logger.Verbose($"existingSessionInfo {nameof(existingSessionInfo.ControlEvents.StopReason)} received reason: {reason}");
        controlEvents.StopReasonController.Value = reason;
        sessionLifetimeDefinition.Terminate();
      });
      // ReSharper restore AssignNullToNotNullAttribute 
    }

    /// <summary>
    /// Builds a second consumer for a process that another session already collects from. It gets
    /// its own storage, provider and SessionSignals instance, and is fed by redirecting the
    /// existing session's CLR events. When the existing session stops, the detach name is signaled,
    /// and the session lifetime ends after streaming finishes.
    /// </summary>
    private ProcessResult StartExternalCollectorDependentSession(
      MediatorSessionId sessionId,
      CollectorParameters collectorParameters,
      SessionInfo existingSessionInfo,
      ClrEvents clrEvents,
      ControlEvents controlEvents,
      ISessionStatistics sessionStatistics)
    {
      var logger = ourLogger.GetSublogger($"Mediator_Dependent_{sessionId}");
      var sessionLifetimeDefinition = Lifetime.Define(myLifetime, $"SessionLifetime for {sessionId}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      clrEvents.Log(sessionLifetime, $"Attached_{sessionId}");

      // The name is derived from sessionId alone, so no Detacher instance is created here.
      var detachName = Detacher.GetName(sessionId);
      // Only when the facades request DispatchDebugger and the controller runs in EventPipe mode.
      // WriteDebugger is then added, and debugger-break events are linked with the existing
      // session for this session's lifetime.
      if (collectorParameters.Flags.HasFlag(CollectFlags.DispatchDebugger) && myCollectorControllerMode.Mode == CollectorControllerMode.EventPipe)
      {
        collectorParameters.Flags |= CollectFlags.WriteDebugger;
        clrEvents.RedirectDebuggerBreakEvents(sessionLifetime, existingSessionInfo.ClrEvents);
      }
      
      logger.Verbose($"Dependent {collectorParameters}");
      var storageFile = new StreamingStorage(sessionLifetime);

      var clrDataProvider = new ClrDataProvider(
        sessionLifetime,
        sessionId,
        storageFile,
        myDpaTaskScheduler,
        myDpaTaskScheduler,
        sessionStatistics,
        new SessionSignals(),
        _ => { },
        clrEvents);
      
      // Redirected only after the provider exists, so the provider receives every forwarded data
      // event on this session's clrEvents.
      existingSessionInfo.ClrEvents.RedirectNoDebuggerBreakDataEvents(sessionLifetime, clrEvents);

      clrDataProvider.GenerateControlEvents(controlEvents, myScheduler, sessionLifetime);
      clrDataProvider.StartProcessing();
      
      // The existing session's stop reason is copied into this session's control events, and the
      // profiler event is signaled under detachName. The lifetime itself ends later, through
      // StreamingFinished.
      existingSessionInfo.ControlEvents.StopReason.AdviseOnce(sessionLifetime, reason =>
      {
        logger.Verbose($"existingSessionInfo {nameof(existingSessionInfo.ControlEvents.StopReason)} received reason: {reason}");
        controlEvents.StopReasonController.Value = reason;
        ProfilerEventMonitor.ProfilerEvent.Signal(detachName);
      });
      
      clrDataProvider.StreamingFinished.Advise(sessionLifetime, _ =>
      {
        logger.Verbose("StreamingFinished received");
        myScheduler.Queue(() =>
        {
          logger.Verbose("Session lifetime terminating");
          sessionLifetimeDefinition.Terminate();
          logger.Verbose("Session lifetime terminated");
        });
      });
      
      // Unlike the other paths, this result passes a trailing true along with the storage handle
      // and detach name.
      return new ProcessResult(sessionId, collectorParameters,
                               InterProcessHandle.CreateForCurrentProcess(storageFile.StorageFileHandle),
                               detachName,
                               true);
    }

    /// <summary>
    /// A default instance has null event members; OnProcessAttach checks ControlEvents for null to
    /// tell that no session is registered.
    /// </summary>
    private record struct SessionInfo(CollectorParameters CollectorParameters, ClrEvents ClrEvents, ControlEvents ControlEvents);
  }
}
