/*
 * Turns raw CLR events into data events for inspections by resolving call stacks through
 * ICallstackResolver and firing the results on this class's own signals. All subscriptions are
 * made in the constructor and last for the given lifetime. Allocation, SQL command and connection
 * events go on only when their call stack resolves. Commands and connections also pass a check in
 * one EventsDeduplicator, whose per-thread state is reset when a command is executed, a data
 * reader is disposed or a connection closes.
 */
using System;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using AllocationTick = DPA.Core.Session.Impl.Inspections.MemoryAllocations.AllocationTick;
using CommandExecuting = DPA.Core.Session.Impl.Inspections.Sql.CommandExecuting;
using ConnectionOpened = DPA.Core.Session.Impl.Inspections.Sql.ConnectionOpened;
using DataDebugIpcStart = DPA.Core.DataCollector.Dal.Debugger.DebugIpcStart;
using DataDebugIpcStop = DPA.Core.DataCollector.Dal.Debugger.DebugIpcStop;
using DataDebugExceptionStart = DPA.Core.DataCollector.Dal.Debugger.DebugExceptionStart;
using DataDebugExceptionStop = DPA.Core.DataCollector.Dal.Debugger.DebugExceptionStop;
using DataDebuggerBreak = DPA.Core.DataCollector.Dal.Debugger.DebuggerBreak;
using DataDebuggerContinue = DPA.Core.DataCollector.Dal.Debugger.DebuggerContinue;

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// Provides data events by adding stacktrace to clr events.
  /// </summary>
  [UsedImplicitly]
  public class DataEventsProvider : IDataEventsProvider
  {
    /// <summary>
    /// Shared by the command and connection handlers, with state keyed by thread id. A handler
    /// passes an event on only when the check returns true, and events with an empty id never reach
    /// it.
    /// </summary>
    private EventsDeduplicator myDeduplicator = new EventsDeduplicator();

    public ISignal<AllocationTick> OnAllocationTick { get; } = new Signal<AllocationTick>(nameof(OnAllocationTick));
    public ISignal<SumEventCounter> OnSumEventCounter { get; } = new Signal<SumEventCounter>(nameof(OnSumEventCounter));
    public ISignal<CounterRateValuePublished> OnCounterRateValuePublished { get; } = new Signal<CounterRateValuePublished>(nameof(OnCounterRateValuePublished));
    public ISignal<GaugeValuePublished> OnGaugeValuePublished { get; } = new Signal<GaugeValuePublished>(nameof(OnGaugeValuePublished));
    public ISignal<HistogramValuePublished> OnHistogramValuePublished { get; } = new Signal<HistogramValuePublished>(nameof(OnHistogramValuePublished));
    public ISignal<UpDownCounterRateValuePublished> OnUpDownCounterRateValuePublished { get; } = new Signal<UpDownCounterRateValuePublished>(nameof(OnUpDownCounterRateValuePublished));
    public ISignal<MeanEventCounter> OnMeanEventCounter { get; } = new Signal<MeanEventCounter>(nameof(OnMeanEventCounter));
    public ISignal<CommandExecuting> OnCommandExecuting { get; } = new Signal<CommandExecuting>(nameof(OnCommandExecuting));
    public ISignal<CommandExecuted> OnCommandExecuted { get; } = new Signal<CommandExecuted>(nameof(OnCommandExecuted));
    public ISignal<ConnectionOpened> OnConnectionOpened { get; } = new Signal<ConnectionOpened>(nameof(OnConnectionOpened));
    public ISignal<ConnectionClosed> OnConnectionClosed { get; } = new Signal<ConnectionClosed>(nameof(OnConnectionClosed));
    public ISignal<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; } = new Signal<CommandDataReaderDisposing>(nameof(OnCommandDataReaderDisposing));
    public ISignal<AspBeforeEvent> OnAspBeforeEvent { get; } = new Signal<AspBeforeEvent>(nameof(OnAspBeforeEvent));
    public ISignal<AfterControllerActionMethod> OnAfterControllerActionMethod { get; } = new Signal<AfterControllerActionMethod>(nameof(OnAfterControllerActionMethod));
    public ISignal<AfterHandlerMethod> OnAfterHandlerMethod { get; } = new Signal<AfterHandlerMethod>(nameof(OnAfterHandlerMethod));
    public ISignal<AfterViewComponent> OnAfterViewComponent { get; } = new Signal<AfterViewComponent>(nameof(OnAfterViewComponent));
    public ISignal<DataDebuggerBreak> OnDebuggerBreak { get; } = new Signal<DataDebuggerBreak>(nameof(OnDebuggerBreak));
    public ISignal<DataDebuggerContinue> OnDebuggerContinue { get; } = new Signal<DataDebuggerContinue>(nameof(OnDebuggerContinue));
    public ISimpleSignal StreamingFinished { get; } = new SimpleSignal(nameof(StreamingFinished));

    public DataEventsProvider(
      Lifetime lifetime,
      [NotNull] IClrEvents clrEvents,
      [NotNull] ICallstackResolver callstackResolver,
      [NotNull] IExecutingCommandCache executingCommandCache,
      [NotNull] ISessionStatistics sessionStatistics)
    {
      clrEvents.OnCompoundAllocationTick.Advise(
        lifetime,
        allocation =>
        {
          // Counted on arrival, before resolution, while AllocationCollected is counted only after
          // the stack resolves. The gap between the two counts is therefore the number of
          // allocations dropped for unresolvable stacks.
          sessionStatistics.AllocationReceived();

          // The allocated amount is passed to the resolver along with the stack.
          if (!callstackResolver.TryResolve(allocation.CallStack, out var callstack, allocation.AllocationTick.AllocationAmount))
            return;

          sessionStatistics.AllocationCollected();
          OnAllocationTick.Fire(
            new AllocationTick(allocation.AllocationTick, callstack)
          );
        });

      clrEvents.OnCompoundSample.Advise(
        lifetime,
        sample =>
        {
          // Samples reach only the resolver; the resolved stack is discarded and no signal of this
          // class fires for them.
          if (!callstackResolver.TryResolve(sample.CallStack, out var _))
            return;
        });

      clrEvents.OnCompoundCSwitch.Advise(
        lifetime,
        contextSwitch =>
        {
          // As with samples, context switches reach only the resolver.
          if (!callstackResolver.TryResolve(contextSwitch.CallStack,out var _))
            return;
        });

      clrEvents.OnCompoundCommandExecuting.Advise(
        lifetime,
        executing =>
        {
          // Commands with an empty id are filtered first, so they neither reach the deduplicator
          // nor the resolver.
          if (executing.CommandExecuting.CommandId == Guid.Empty)
            return;

          // The check is keyed on thread, provider type and command text. A rejected command is
          // dropped before any stack resolution, and that thread's state is reset by the executed,
          // reader-disposing and closed handlers below.
          if (!myDeduplicator.CheckDuplicateCommand(executing.CommandExecuting.ThreadId, executing.CommandExecuting.SqlProviderType, executing.CommandExecuting.CommandText))
            return;

          if (!callstackResolver.TryResolve(executing.CallStack, out var comandCallstack))
            return;

          // Subscribers receive the value returned by executingCommandCache.Add, so the command is
          // placed in the cache before anyone is notified.
          OnCommandExecuting.Fire(
            executingCommandCache.Add(
              new CommandExecuting(comandCallstack, executing.CommandExecuting.Timestamp, executing.CommandExecuting.CommandId, executing.CommandExecuting.CommandText)
            )
          );
        });

      clrEvents.OnCommandExecuted.Advise(
        lifetime,
        executed =>
        {
          // Completion events are neither deduplicated nor resolved; only the id check applies.
          // After it passes, the thread's deduplicator state is reset before the event is fired.
          if (executed.CommandId == Guid.Empty)
            return;

          myDeduplicator.Reset(executed.ThreadId);
          OnCommandExecuted.Fire(executed);
        });

      clrEvents.OnCommandDataReaderDisposing.Advise(
        lifetime,
        readerDisposing =>
        {
          if (readerDisposing.CommandId == Guid.Empty)
            return;

          myDeduplicator.Reset(readerDisposing.ThreadId);
          OnCommandDataReaderDisposing.Fire(readerDisposing);
        });

      clrEvents.OnCompoundConnectionOpened.Advise(
        lifetime,
        opened =>
        {
          if (opened.ConnectionOpened.ConnectionId == Guid.Empty)
            return;

          // Connections use the same scheme as commands, keyed on thread, provider type and
          // connection string.
          if (!myDeduplicator.CheckDuplicateConnection(opened.ConnectionOpened.ThreadId, opened.ConnectionOpened.SqlProviderType, opened.ConnectionOpened.ConnectionString))
            return;

          if (!callstackResolver.TryResolve(opened.CallStack, out var connectionCallstack))
            return;

          // Unlike commands, opened connections are fired directly and not added to a cache.
          OnConnectionOpened.Fire(new ConnectionOpened(opened.ConnectionOpened, connectionCallstack));
        });

      clrEvents.OnConnectionClosed.Advise(
        lifetime,
        closed =>
        {
          if (closed.ConnectionId == Guid.Empty)
            return;

          myDeduplicator.Reset(closed.ThreadId);
          OnConnectionClosed.Fire(closed);
        });

      // Nested in lifetime, so this definition terminates when HeaderReceived fires or when the
      // outer lifetime ends, whichever comes first.
      var waitHeaderLifetimeDefinition = Lifetime.Define(lifetime, "DataEventsProviderHeaderWait");
      clrEvents.HeaderReceived.Advise(lifetime, _ => { waitHeaderLifetimeDefinition.Terminate(); });
      // EventsFinished is relayed to StreamingFinished for the whole session, header or not: the
      // inspections finish on it.
      clrEvents.EventsFinished.FlowInto(lifetime, StreamingFinished);
    }
  }
}
