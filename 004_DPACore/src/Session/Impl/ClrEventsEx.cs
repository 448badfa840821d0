/*
 * Extension methods that connect ClrEvents signal sets to one another and to a trace log, with
 * each binding tied to a caller's Lifetime. Forwarding is split across two redirect methods. One
 * forwards the debugger break and continue pair, and the other forwards a list of data signals, so
 * a caller can send the two streams to different targets or both to the same one. OrderEvents
 * wraps a source in a fresh ClrEvents that is kept together with a ClrEventsArranger for the
 * lifetime. Log subscribes a named trace logger to a long list of signals on one instance.
 */
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sql;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using DPA.Core.DataCollector.Dal.Win32k;

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// Holds no state of its own. Every FlowInto and Advise made here takes the caller's lifetime, so
  /// the binding is removed when that lifetime terminates and callers do not unsubscribe by hand.
  /// </summary>
  public static class ClrEventsEx
  {
    /// <summary>
    /// Only OnDebuggerBreak and OnDebuggerContinue are forwarded here; the data signals are handled
    /// by RedirectNoDebuggerBreakDataEvents. FlowInto passes each value fired on a source signal to
    /// the matching target signal until lifetime terminates.
    /// </summary>
    public static void RedirectDebuggerBreakEvents([NotNull] this ClrEvents source, Lifetime lifetime, [NotNull] ClrEvents target)
    {
      source.OnDebuggerBreak.FlowInto(lifetime, target.OnDebuggerBreak);
      source.OnDebuggerContinue.FlowInto(lifetime, target.OnDebuggerContinue);
    }

    /// <summary>
    /// Returns a new ClrEvents rather than the source, so subscribers must listen on the returned
    /// object. The arranger is built from the lifetime, the new target and the source. KeepAlive
    /// holds a reference to the arranger until the lifetime terminates, because nothing else here
    /// keeps it reachable.
    /// </summary>
    public static IClrEvents OrderEvents([NotNull] this IClrEvents source, Lifetime lifetime)
    {
      var target = new ClrEvents();
      lifetime.KeepAlive(new ClrEventsArranger(lifetime, target, source));
      return target;
    }

    /// <summary>
    /// Forwards the module, method, allocation, GC, event-counter, metrics, SQL, ASP, session-info,
    /// sample, context-switch, debug IPC, debug exception and message-check-delay signals.
    /// OnDebuggerBreak, OnDebuggerContinue and EventsFinished are not in this list. A signal added
    /// to ClrEvents is forwarded only once a line for it is added here.
    /// </summary>
    public static void RedirectNoDebuggerBreakDataEvents([NotNull] this ClrEvents source, Lifetime lifetime, [NotNull] ClrEvents target)
    {
      source.OnModuleLoad.FlowInto(lifetime, target.OnModuleLoad);
      source.OnMethodLoad.FlowInto(lifetime, target.OnMethodLoad);
      source.OnMethodOffsets.FlowInto(lifetime, target.OnMethodOffsets);
      source.OnCompoundAllocationTick.FlowInto(lifetime, target.OnCompoundAllocationTick);
      source.OnGcStart.FlowInto(lifetime, target.OnGcStart);
      source.OnGcStop.FlowInto(lifetime, target.OnGcStop);
      source.OnGcHeapStat.FlowInto(lifetime, target.OnGcHeapStat);
      source.OnSumEventCounter.FlowInto(lifetime, target.OnSumEventCounter);
      source.OnMeanEventCounter.FlowInto(lifetime, target.OnMeanEventCounter);
      source.OnCounterRateValuePublished.FlowInto(lifetime, target.OnCounterRateValuePublished);
      source.OnGaugeValuePublished.FlowInto(lifetime, target.OnGaugeValuePublished);
      source.OnHistogramValuePublished.FlowInto(lifetime, target.OnHistogramValuePublished);
      source.OnUpDownCounterRateValuePublished.FlowInto(lifetime, target.OnUpDownCounterRateValuePublished);
      source.OnCompoundConnectionOpened.FlowInto(lifetime, target.OnCompoundConnectionOpened);
      source.OnConnectionClosed.FlowInto(lifetime, target.OnConnectionClosed);
      source.OnCompoundCommandExecuting.FlowInto(lifetime, target.OnCompoundCommandExecuting);
      source.OnCommandExecuted.FlowInto(lifetime, target.OnCommandExecuted);
      source.OnCommandDataReaderDisposing.FlowInto(lifetime, target.OnCommandDataReaderDisposing);
      source.OnAspBeforeEvent.FlowInto(lifetime, target.OnAspBeforeEvent);
      source.OnAfterControllerActionMethod.FlowInto(lifetime, target.OnAfterControllerActionMethod);
      source.OnAfterHandlerMethod.FlowInto(lifetime, target.OnAfterHandlerMethod);
      source.OnAfterViewComponent.FlowInto(lifetime, target.OnAfterViewComponent);
      source.OnSessionStartInfo.FlowInto(lifetime, target.OnSessionStartInfo);
      source.OnCompoundSample.FlowInto(lifetime, target.OnCompoundSample);
      source.OnCompoundCSwitch.FlowInto(lifetime, target.OnCompoundCSwitch);
      source.OnDebugIpcStart.FlowInto(lifetime, target.OnDebugIpcStart);
      source.OnDebugIpcStop.FlowInto(lifetime, target.OnDebugIpcStop);
      source.OnDebugExceptionStart.FlowInto(lifetime, target.OnDebugExceptionStart);
      source.OnDebugExceptionStop.FlowInto(lifetime, target.OnDebugExceptionStop);
      source.OnMessageCheckDelay.FlowInto(lifetime, target.OnMessageCheckDelay);
    }

    /// <summary>
    /// Does nothing unless TRACE is enabled, at call time, for the sub-logger named "ClrEvents_"
    /// plus name. The level is checked only once, so enabling tracing later in the lifetime adds no
    /// subscriptions. Each handler logs only the signal name and never the payload, so the log
    /// shows the order and count of events but not their contents.
    /// </summary>
    public static void Log(this ClrEvents events, Lifetime lifetime, string name)
    {
      var logger = Logger.GetLogger<ClrEvents>().GetSublogger("ClrEvents_" + name);
      if (!logger.IsEnabled(LoggingLevel.TRACE))
        return;

      // The start message is written now and the stop message when lifetime terminates, marking
      // where this subscription's traces begin and end in the log.
      lifetime.Bracket(
        () =>
        {
          logger.Verbose("Start logging events");
        },
        () =>
        {
          logger.Verbose("Stop logging events");
        }
      );

      events.EventsFinished.Advise(lifetime, _ => logger.Trace("EventsFinished"));
      events.OnModuleLoad.Advise(lifetime, _ => logger.Trace("OnModuleLoad"));
      events.OnMethodLoad.Advise(lifetime, _ => logger.Trace("OnMethodLoad"));
      events.OnMethodOffsets.Advise(lifetime, _ => logger.Trace("OnMethodOffsets"));
      events.OnCompoundAllocationTick.Advise(lifetime, _ => logger.Trace("OnCompoundAllocationTick"));
      events.OnGcStart.Advise(lifetime, _ => logger.Trace("OnGcStart"));
      events.OnGcStop.Advise(lifetime, _ => logger.Trace("OnGcStop"));
      events.OnSumEventCounter.Advise(lifetime, _ => logger.Trace("OnSumEventCounter"));
      events.OnMeanEventCounter.Advise(lifetime, _ => logger.Trace("OnMeanEventCounter"));
      events.OnCounterRateValuePublished.Advise(lifetime, _ => logger.Trace("OnCounterRateValuePublished"));
      events.OnGaugeValuePublished.Advise(lifetime, _ => logger.Trace("OnGaugeValuePublished"));
      events.OnHistogramValuePublished.Advise(lifetime, _ => logger.Trace("OnHistogramValuePublished"));
      events.OnUpDownCounterRateValuePublished.Advise(lifetime, _ => logger.Trace("OnUpDownCounterRateValuePublished"));
      events.OnCompoundCommandExecuting.Advise(lifetime, _ => logger.Trace("OnCompoundCommandExecuting"));
      events.OnCommandExecuted.Advise(lifetime, _ => logger.Trace("OnCommandExecuted"));
      events.OnCompoundConnectionOpened.Advise(lifetime, _ => logger.Trace("OnCompoundConnectionOpened"));
      events.OnConnectionClosed.Advise(lifetime, _ => logger.Trace("OnConnectionClosed"));
      events.OnCommandDataReaderDisposing.Advise(lifetime, _ => logger.Trace("OnCommandDataReaderDisposing"));
      events.OnAspBeforeEvent.Advise(lifetime, _ => logger.Trace("OnAspBeforeEvent"));
      events.OnAfterControllerActionMethod.Advise(lifetime, _ => logger.Trace("OnAfterControllerActionMethod"));
      events.OnAfterHandlerMethod.Advise(lifetime, _ => logger.Trace("OnAfterHandlerMethod"));
      events.OnAfterViewComponent.Advise(lifetime, _ => logger.Trace("OnAfterViewComponent"));
      events.OnDebuggerBreak.Advise(lifetime, _ => logger.Trace("OnDebuggerBreak"));
      events.OnDebuggerContinue.Advise(lifetime, _ => logger.Trace("OnDebuggerContinue"));
      events.OnSessionStartInfo.Advise(lifetime, _ => logger.Trace("OnSessionStartInfo"));
      events.OnCompoundSample.Advise(lifetime, _ => logger.Trace("OnCompoundSample"));
      events.OnCompoundCSwitch.Advise(lifetime, _ => logger.Trace("OnCompoundCSwitch"));
      events.OnDebugIpcStart.Advise(lifetime, _ => logger.Trace("OnDebugIpcStart"));
      events.OnDebugIpcStop.Advise(lifetime, _ => logger.Trace("OnDebugIpcStop"));
      events.OnDebugExceptionStart.Advise(lifetime, _ => logger.Trace("OnDebugExceptionStart"));
      events.OnDebugExceptionStop.Advise(lifetime, _ => logger.Trace("OnDebugExceptionStop"));
      events.OnMessageCheckDelay.Advise(lifetime, _ => logger.Trace("OnMessageCheckDelay"));
    }
  }
}
