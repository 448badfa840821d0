/*
 * Starts a collector session for a child process the monitor reports, and defines the set of
 * signals that acts as the child's process listener. The handler counts the child start, launches
 * the asynchronous start without awaiting it and returns at once. The async part gathers the
 * collector parameters and ends the session with NothingToCollect when they are empty. Otherwise
 * it starts a local session and feeds it the start and termination signals.
 */
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Threading;
using JetBrains.Util;

namespace DPA.Core.ControllerScope
{
  public partial class RiderMediator
  {
    /// <summary>
    /// A child of a monitored process gets a session of its own, with the parameters the facades
    /// give for a child, through a local collector started at once, since the child is running
    /// already. True keeps the monitor watching the child's own children.
    /// </summary>
    private bool HandleChildSession(MonitoringProcessInfo monitoringProcessInfo, BuildConfigurationInfo buildConfigurationInfo,
      ISessionStatistics sessionStatistics)
    {
      // Counted before any parameters are known, so a child with nothing to collect is still
      // counted as started, and is then finished with NothingToCollect.
      sessionStatistics.ChildSessionStart();
      StartChildSessionAsync(monitoringProcessInfo, buildConfigurationInfo, sessionStatistics).NoAwait();
      return true;
    }

    private async Task StartChildSessionAsync(MonitoringProcessInfo monitoringProcessInfo, BuildConfigurationInfo buildConfigurationInfo,
      ISessionStatistics sessionStatistics)
    {
      var sessionId = mySessionIdFactory();
      // Each child gets its own session id and sublogger, so the log lines of children started at
      // the same time can be told apart.
      var logger = ourLogger.GetSublogger($"Mediator_Child_{sessionId}");
      var clrEvents = new ClrEvents();
      var controlEvents = new ControlEvents();
      var startInfo = monitoringProcessInfo.ProcessStartInfo;
      var collectorParameters = await CollectParameters(buildConfigurationInfo, false, true,
        new ProcessInfo(startInfo.ImageName, monitoringProcessInfo.ProcessId, startInfo.CreationTime), false, sessionId, clrEvents,
        controlEvents, sessionStatistics);

      logger.Verbose($"child {monitoringProcessInfo} collector parameters: {collectorParameters}");
      if (collectorParameters.IsEmpty)
      {
        sessionStatistics.SessionFinished(SessionFinishReason.NothingToCollect);
        return;
      }

      var processListenerEvents = new ProcessListenerEvents();
      var (collectorController, dpaAppliedMode) = myCollectorControllerProvider.GetController();
      StartLocalCollectorSession(sessionId, dpaAppliedMode, collectorController,
        collectorParameters, clrEvents, controlEvents, processListenerEvents, sessionStatistics);
      // Fired after StartLocalCollectorSession has received processListenerEvents; a Signal keeps
      // no past values, so a handler attached later would miss the start.
      processListenerEvents.StartNotified.Fire(monitoringProcessInfo.ProcessId);
      // When the monitored lifetime ends, the child's exit flag is passed on as the
      // willBeDestroyed argument.
      monitoringProcessInfo.Lifetime.OnTermination(() => processListenerEvents.ProcessWillTerminate.Fire(monitoringProcessInfo.ProcessExited.Value));
    }
  }

  /// <summary>
  /// The process lifecycle signals, fired by whoever watches the process.
  /// </summary>
  public class ProcessListenerEvents : IProcessListenerEvents, IProcessListener
  {
    public ISignal<int> StartNotified { get; } = new Signal<int>();
    public ISignal<int> ProcessTerminated { get; } = new Signal<int>();
    public ISignal<bool> ProcessWillTerminate { get; } = new Signal<bool>();
    public ISignal<Unit> ProcessNotStarted { get; } = new Signal<Unit>();

    void IProcessListener.StartNotified(int processId) => StartNotified.Fire(processId);
    void IProcessListener.ProcessTerminated(int exitCode) => ProcessTerminated.Fire(exitCode);
    void IProcessListener.ProcessWillTerminate(bool willBeDestroyed) => ProcessWillTerminate.Fire(willBeDestroyed);
    /// <summary>
    /// Signal&lt;Unit&gt; must carry a value, so the parameterless call fires Unit.Instance.
    /// </summary>
    void IProcessListener.ProcessNotStarted() => ProcessNotStarted.Fire(Unit.Instance);
  }
}
