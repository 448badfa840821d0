/*
 * Signal hub for the collected runtime event stream, with one signal per event kind. Most signals
 * are ISignalWithTimestamp, so each payload arrives with a ulong timestamp. Only the header, the
 * session start info, the two completion signals and the EventPipe sequence point use plain
 * signals. The events cover module and method loading, allocations and GC, event counters and
 * metric publications, SQL commands and connections, ASP callbacks, debugger break and continue,
 * sampling and context switches, debugger IPC and exceptions, and message check delays.
 */
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.DataCollector.Dal.Win32k;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface IClrEvents
  {
    ISignal<SessionHeader> HeaderReceived { get; }
    ISimpleSignal EventsFinished { get; }
    ISimpleSignal RundownFinished { get; }
    /// <summary>
    /// Carries a bare ulong value with no separate timestamp, unlike the event signals that follow.
    /// </summary>
    ISignal<ulong> OnEventPipeSequencePoint { get; }
    ISignalWithTimestamp<ModuleLoad> OnModuleLoad { get; }
    ISignalWithTimestamp<MethodLoad> OnMethodLoad { get; }
    ISignalWithTimestamp<MethodOffsets> OnMethodOffsets { get; }
    /// <summary>
    /// Allocation data arrives here as compound ticks, whereas IDataEventsProvider exposes single
    /// AllocationTick values.
    /// </summary>
    ISignalWithTimestamp<CompoundAllocationTick> OnCompoundAllocationTick { get; }
    ISignalWithTimestamp<GcStart> OnGcStart { get; }
    ISignalWithTimestamp<GcStop> OnGcStop { get; }
    ISignalWithTimestamp<GcHeapStat> OnGcHeapStat { get; }
    ISignalWithTimestamp<SumEventCounter> OnSumEventCounter { get; }
    ISignalWithTimestamp<MeanEventCounter> OnMeanEventCounter { get; }
    ISignalWithTimestamp<CounterRateValuePublished> OnCounterRateValuePublished { get; }
    ISignalWithTimestamp<GaugeValuePublished> OnGaugeValuePublished { get; }
    ISignalWithTimestamp<HistogramValuePublished> OnHistogramValuePublished { get; }
    ISignalWithTimestamp<UpDownCounterRateValuePublished> OnUpDownCounterRateValuePublished { get; }
    ISignalWithTimestamp<CompoundCommandExecuting> OnCompoundCommandExecuting { get; }
    ISignalWithTimestamp<CommandExecuted> OnCommandExecuted { get; }
    ISignalWithTimestamp<CompoundConnectionOpened> OnCompoundConnectionOpened { get; }
    ISignalWithTimestamp<ConnectionClosed> OnConnectionClosed { get; }
    ISignalWithTimestamp<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; }
    ISignalWithTimestamp<AspBeforeEvent> OnAspBeforeEvent { get; }
    ISignalWithTimestamp<AfterControllerActionMethod> OnAfterControllerActionMethod { get; }
    ISignalWithTimestamp<AfterHandlerMethod> OnAfterHandlerMethod { get; }
    ISignalWithTimestamp<AfterViewComponent> OnAfterViewComponent { get; }
    ISignalWithTimestamp<DebuggerBreak> OnDebuggerBreak { get; }
    ISignalWithTimestamp<DebuggerContinue> OnDebuggerContinue { get; }
    /// <summary>
    /// Like the header, session start info is delivered without a timestamp.
    /// </summary>
    ISignal<SessionStartInfo> OnSessionStartInfo { get; }
    ISignalWithTimestamp<CompoundSample> OnCompoundSample { get; }
    ISignalWithTimestamp<CompoundCSwitch> OnCompoundCSwitch { get; }
    ISignalWithTimestamp<DebugIpcStart> OnDebugIpcStart { get; }
    ISignalWithTimestamp<DebugIpcStop> OnDebugIpcStop { get; }
    ISignalWithTimestamp<DebugExceptionStart> OnDebugExceptionStart { get; }
    ISignalWithTimestamp<DebugExceptionStop> OnDebugExceptionStop { get; }
    ISignalWithTimestamp<MessageCheckDelay> OnMessageCheckDelay { get; }
  }
}
