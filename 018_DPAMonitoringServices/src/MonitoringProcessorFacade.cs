/*
 * Decides, when a profiled process session starts, whether to monitor it, and if so returns the
 * collection parameters for it. Child processes, and sessions ruled out by the configured start
 * mode, are recorded as filtered in the session statistics and get a default result. An accepted
 * session is added to the solution model's session map on the main thread and wrapped in a
 * SessionHandler fed by the CLR and control events. Once the handler reports finished, the session
 * is removed from the map on the main thread. All map changes therefore happen on the main thread,
 * while SessionStarting itself may run elsewhere.
 */
using System;
using System.Threading.Tasks;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Monitoring;
using DPA.Monitoring.Services;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services
{
  [SolutionComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class MonitoringProcessorFacade : IProcessorFacade, IStartupActivity
  {
    [NotNull]
    private readonly IMonitoringSharedSettings mySettingsService;

    [NotNull]
    private readonly IMonitoringSettingsService myMonitoringSettingsService;

    private readonly IShellLocks myLocks;

    private readonly Lifetime myLifetime;

    private readonly IViewableMap<long, ProtocolDotNetSession> myProtocolSessions;
    
    /// <summary>
    /// Null settings services fail fast here; the session map is taken from the model once and
    /// reused for every session.
    /// </summary>
    public MonitoringProcessorFacade(
      [NotNull] IMonitoringSharedSettings settingsService,
      [NotNull] IMonitoringSettingsService monitoringSettingsService,
      IMonitoringModelContainer monitoringModelContainer,
      IShellLocks locks,
      Lifetime lifetime)
    {
      mySettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
      myMonitoringSettingsService = monitoringSettingsService ?? throw new ArgumentNullException(nameof(monitoringSettingsService));
      myLocks = locks;
      myLifetime = lifetime;
      myProtocolSessions = monitoringModelContainer.Model.DotNetSessions;
    }


    public async Task<CollectorParameters> SessionStarting(MediatorSessionId sessionId, BuildConfigurationInfo buildConfigurationInfo, ProcessInfo processInfo, bool underDebug, bool isChild, bool monitoringOnly, IClrEvents clrEvents,
      IControlEvents controlEvents, ISessionStatistics sessionStatistics)
    {
      ourLogger.Verbose($"{nameof(SessionStarting)} {nameof(sessionId)}: {sessionId}");
      if (isChild)
      {
        ourLogger.Verbose($"Don't monitor childs {nameof(sessionId)}: {sessionId}");
        sessionStatistics.MonitoringProcessFiltered(MonitoringFilterReason.ChildProcess);
        return default;
      }

      // A session is filtered when monitoring is disabled, or when monitoring is limited to
      // debugging and this run is not debugged. For example, UnderDebugOnly with underDebug false
      // gives NoRunMonitoring, while underDebug true lets monitoring proceed.
      if (mySettingsService.StartMode.Value == MonitoringStartMode.Disabled ||
          mySettingsService.StartMode.Value ==
          MonitoringStartMode.UnderDebugOnly &&
          !underDebug)
      {
        ourLogger.Verbose($"Monitoring disabled {nameof(sessionId)}: {sessionId}");
        sessionStatistics.MonitoringProcessFiltered(underDebug
          ? MonitoringFilterReason.NoDebugMonitoring
          : MonitoringFilterReason.NoRunMonitoring);
        return default;
      }

      ProtocolDotNetSession protocolSession = new ProtocolDotNetSession((long) sessionId, underDebug);

      // This is awaited so the session is in the map before its handler exists and can queue the
      // removal below.
      await ShellLifetimes.StartMainUnguarded(myLifetime, () =>
      {
        myProtocolSessions.Add((long)sessionId, protocolSession);
      });

      var sessionHandler = new SessionHandler(myLifetime, sessionId, protocolSession,
        myMonitoringSettingsService.CounterProtocolSessionSettings.Value, clrEvents, controlEvents);

      // Returning isFinished ends the subscription after the first true value; false values keep
      // it listening.
      sessionHandler.Finished.AdviseUntil(myLifetime, isFinished =>
      {
        if (isFinished)
        {
          ourLogger.Verbose($"{nameof(sessionHandler.Finished)} received {nameof(sessionId)}: {sessionId}");
          myLocks.Tasks.UnguardedMainThreadScheduler.Queue(() =>
          {
            myProtocolSessions.Remove((long)sessionId);
          });
        }

        return isFinished;
      });

      // The settings are read now, so later changes do not affect a session that has already
      // started.
      CollectFlags monitoringFlags = CollectFlags.EventPipe;

      var result = new CollectorParameters(monitoringFlags,
        mySettingsService.RefreshInterval.Value,
        mySettingsService.MetricsProviderInfo.Value,
        mySettingsService.EventCountersProviders.Value);

      ourLogger.Verbose($"{nameof(sessionId)}: {sessionId} {nameof(result)}");
      return result;
    }

    private static readonly ILogger ourLogger = Logger.GetLogger<MonitoringProcessorFacade>();
  }
}
