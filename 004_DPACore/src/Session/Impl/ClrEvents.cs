/*
 * Holds one named signal for each kind of event a profiling session's data collector can deliver.
 * The kinds cover CLR module and method loads, GC, event counters and metrics, SQL connections and
 * commands, ASP.NET actions, debugger activity, sampling, context switches and message delays. The
 * constructor creates every signal once, and get-only properties expose them, so code that raises
 * an event and code that listens to it share the same instance for the object's whole life. Most
 * signals are timestamped and typed by their event record. The session header, start info and
 * sequence point signals carry only a value, and the two finish notifications carry none.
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

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// Implements IClrEvents purely as a container with no logic of its own, so a member added to the
  /// interface needs a matching property here and its creation in the constructor.
  /// </summary>
  public class ClrEvents : IClrEvents
  {
    /// <summary>
    /// Each of the 36 properties is assigned exactly once here. A property left out would stay
    /// null, because get-only auto-properties can only be set in a constructor or initializer, and
    /// any code using it would fail.
    /// </summary>
    public ClrEvents()
    {
      // Each signal's name comes from nameof on the property that stores it, so renaming a
      // property renames its signal too and the two cannot drift apart.
      HeaderReceived = new Signal<SessionHeader>(nameof(HeaderReceived));
      // EventsFinished and RundownFinished are payload-free signals that serve as plain
      // notifications rather than carrying data.
      EventsFinished = new SimpleSignal(nameof(EventsFinished));
      RundownFinished = new SimpleSignal(nameof(RundownFinished));
      // The sequence point signal passes a bare ulong with no timestamp wrapper, unlike the event
      // signals that follow it.
      OnEventPipeSequencePoint = new Signal<ulong>(nameof(OnEventPipeSequencePoint));
      // From here on, every signal except OnSessionStartInfo is created as a SignalWithTimestamp
      // typed by its event record.
      OnModuleLoad = new SignalWithTimestamp<ModuleLoad>(nameof(OnModuleLoad));
      OnMethodLoad = new SignalWithTimestamp<MethodLoad>(nameof(OnMethodLoad));
      OnMethodOffsets = new SignalWithTimestamp<MethodOffsets>(nameof(OnMethodOffsets));
      OnCompoundAllocationTick = new SignalWithTimestamp<CompoundAllocationTick>(nameof(OnCompoundAllocationTick));
      OnGcStart = new SignalWithTimestamp<GcStart>(nameof(OnGcStart));
      OnGcStop = new SignalWithTimestamp<GcStop>(nameof(OnGcStop));
      OnGcHeapStat = new SignalWithTimestamp<GcHeapStat>(nameof(OnGcHeapStat));
      OnSumEventCounter = new SignalWithTimestamp<SumEventCounter>(nameof(OnSumEventCounter));
      OnMeanEventCounter = new SignalWithTimestamp<MeanEventCounter>(nameof(OnMeanEventCounter));
      OnCounterRateValuePublished =
        new SignalWithTimestamp<CounterRateValuePublished>(nameof(OnCounterRateValuePublished));
      OnGaugeValuePublished = new SignalWithTimestamp<GaugeValuePublished>(nameof(OnGaugeValuePublished));
      OnHistogramValuePublished = new SignalWithTimestamp<HistogramValuePublished>(nameof(OnHistogramValuePublished));
      OnUpDownCounterRateValuePublished =
        new SignalWithTimestamp<UpDownCounterRateValuePublished>(nameof(OnUpDownCounterRateValuePublished));
      OnCompoundConnectionOpened = new SignalWithTimestamp<CompoundConnectionOpened>(nameof(OnCompoundConnectionOpened));
      OnConnectionClosed = new SignalWithTimestamp<ConnectionClosed>(nameof(OnConnectionClosed));
      OnCompoundCommandExecuting = new SignalWithTimestamp<CompoundCommandExecuting>(nameof(OnCompoundCommandExecuting));
      OnCommandExecuted = new SignalWithTimestamp<CommandExecuted>(nameof(OnCommandExecuted));
      OnCommandDataReaderDisposing = new SignalWithTimestamp<CommandDataReaderDisposing>(nameof(OnCommandDataReaderDisposing));
      OnAspBeforeEvent = new SignalWithTimestamp<AspBeforeEvent>(nameof(OnAspBeforeEvent));
      OnAfterControllerActionMethod = new SignalWithTimestamp<AfterControllerActionMethod>(nameof(OnAfterControllerActionMethod));
      OnAfterHandlerMethod = new SignalWithTimestamp<AfterHandlerMethod>(nameof(OnAfterHandlerMethod));
      OnAfterViewComponent = new SignalWithTimestamp<AfterViewComponent>(nameof(OnAfterViewComponent));
      OnDebuggerBreak = new SignalWithTimestamp<DebuggerBreak>(nameof(OnDebuggerBreak));
      OnDebuggerContinue = new SignalWithTimestamp<DebuggerContinue>(nameof(OnDebuggerContinue));
      // OnSessionStartInfo is the only signal after the first group created as a plain Signal, so
      // it carries its payload without the timestamped wrapper.
      OnSessionStartInfo = new Signal<SessionStartInfo>(nameof(OnSessionStartInfo));
      OnCompoundSample = new SignalWithTimestamp<CompoundSample>(nameof(OnCompoundSample));
      OnCompoundCSwitch = new SignalWithTimestamp<CompoundCSwitch>(nameof(OnCompoundCSwitch));
      OnDebugIpcStart = new SignalWithTimestamp<DebugIpcStart>(nameof(OnDebugIpcStart));
      OnDebugIpcStop = new SignalWithTimestamp<DebugIpcStop>(nameof(OnDebugIpcStop));
      OnDebugExceptionStart = new SignalWithTimestamp<DebugExceptionStart>(nameof(OnDebugExceptionStart));
      OnDebugExceptionStop = new SignalWithTimestamp<DebugExceptionStop>(nameof(OnDebugExceptionStop));
      OnMessageCheckDelay = new SignalWithTimestamp<MessageCheckDelay>(nameof(OnMessageCheckDelay));
    }

    /// <summary>
    /// The properties are typed by interfaces while the constructor creates concrete types, so
    /// consumers see only the ISignal, ISimpleSignal or ISignalWithTimestamp surface.
    /// </summary>
    public ISignal<SessionHeader> HeaderReceived { get; }
    public ISimpleSignal EventsFinished { get; }
    public ISimpleSignal RundownFinished { get; }
    public ISignal<ulong> OnEventPipeSequencePoint { get; }
    public ISignalWithTimestamp<ModuleLoad> OnModuleLoad { get; }
    public ISignalWithTimestamp<MethodLoad> OnMethodLoad { get; }
    public ISignalWithTimestamp<MethodOffsets> OnMethodOffsets { get; }
    public ISignalWithTimestamp<CompoundAllocationTick> OnCompoundAllocationTick { get; }
    public ISignalWithTimestamp<GcStart> OnGcStart { get; }
    public ISignalWithTimestamp<GcStop> OnGcStop { get; }
    public ISignalWithTimestamp<GcHeapStat> OnGcHeapStat { get; }
    public ISignalWithTimestamp<SumEventCounter> OnSumEventCounter { get; }
    public ISignalWithTimestamp<MeanEventCounter> OnMeanEventCounter { get; }
    public ISignalWithTimestamp<CounterRateValuePublished> OnCounterRateValuePublished { get; }
    public ISignalWithTimestamp<GaugeValuePublished> OnGaugeValuePublished { get; }
    public ISignalWithTimestamp<HistogramValuePublished> OnHistogramValuePublished { get; }
    public ISignalWithTimestamp<UpDownCounterRateValuePublished> OnUpDownCounterRateValuePublished { get; }
    public ISignalWithTimestamp<CompoundConnectionOpened> OnCompoundConnectionOpened { get; }
    public ISignalWithTimestamp<ConnectionClosed> OnConnectionClosed { get; }
    public ISignalWithTimestamp<CompoundCommandExecuting> OnCompoundCommandExecuting { get; }
    public ISignalWithTimestamp<CommandExecuted> OnCommandExecuted { get; }
    public ISignalWithTimestamp<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; }
    public ISignalWithTimestamp<AspBeforeEvent> OnAspBeforeEvent { get; }
    public ISignalWithTimestamp<AfterControllerActionMethod> OnAfterControllerActionMethod { get; }
    public ISignalWithTimestamp<AfterHandlerMethod> OnAfterHandlerMethod { get; }
    public ISignalWithTimestamp<AfterViewComponent> OnAfterViewComponent { get; }
    public ISignalWithTimestamp<DebuggerBreak> OnDebuggerBreak { get; }
    public ISignalWithTimestamp<DebuggerContinue> OnDebuggerContinue { get; }
    public ISignal<SessionStartInfo> OnSessionStartInfo { get; }
    public ISignalWithTimestamp<CompoundSample> OnCompoundSample { get; }
    public ISignalWithTimestamp<CompoundCSwitch> OnCompoundCSwitch { get; }
    public ISignalWithTimestamp<DebugIpcStart> OnDebugIpcStart { get; }
    public ISignalWithTimestamp<DebugIpcStop> OnDebugIpcStop { get; }
    public ISignalWithTimestamp<DebugExceptionStart> OnDebugExceptionStart { get; }
    public ISignalWithTimestamp<DebugExceptionStop> OnDebugExceptionStop { get; }
    /// <summary>
    /// This is the last of the signals, and a new event kind goes below it together with a matching
    /// line in the constructor.
    /// </summary>
    public ISignalWithTimestamp<MessageCheckDelay> OnMessageCheckDelay { get; }
  }
}
