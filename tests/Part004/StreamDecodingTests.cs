/*
 * Tests the decoding of a collector stream written with SessionStream, and the pipeline stages
 * built on top of it. Decode starts a ClrDataProvider over the storage and blocks until the
 * provider reports that streaming finished, so callers can assert on everything it fired. The
 * tests cover the decoded event order and stop reason, and a header that carries a start error.
 * They also cover the timestamp ordering that OrderEvents applies between sequence points, and the
 * SQL record count inspection fed by the enriched data events. Thresholds supplies fixed relevance
 * thresholds for that inspection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using Xunit;
using TaskScheduler = DPA.Core.Util.Tasks.TaskScheduler;

namespace Tests.Part004
{
  public class StreamDecodingTests
  {
    internal static ClrDataProvider Decode(Lifetime lifetime, IStreamingStorage storage, ClrEvents events, SessionSignals signals = null)
    {
      // The same scheduler instance fills both scheduler parameters of the provider.
      var scheduler = new TaskScheduler(lifetime, null, System.Threading.Tasks.TaskScheduler.Default, null);
      var provider = new ClrDataProvider(lifetime, new MediatorSessionId(1), storage, scheduler, scheduler, null, signals ?? new SessionSignals(), null, events);
      var finished = new TaskCompletionSource();
      // Subscribed before StartProcessing so the finish signal cannot be missed.
      provider.StreamingFinished.Advise(lifetime, () => finished.TrySetResult());
      provider.StartProcessing();
      // Waits up to 20 seconds; a stream that never finishes fails here instead of hanging the
      // run.
      Assert.True(finished.Task.Wait(TimeSpan.FromSeconds(20)), "streaming did not finish");
      return provider;
    }

    [Fact]
    public void DecodesTheStreamIntoEventsInSequenceAndReadsTheStopReason()
    {
      using var definition = Lifetime.Define();
      var storage = new StreamingStorage(definition.Lifetime);
      var stream = new SessionStream(definition.Lifetime, storage);
      var command = Guid.NewGuid();
      // AppModule writes events at 100, 101 and 102, and the GC payload is the five ints 1 to 5.
      stream.AppModule(100)
        .Event(200, EventType.GcStart, w => { for (var i = 1; i <= 5; i++) w.Write(i); })
        .Command(300, command, 7, "select 1")
        .Event(400, EventType.Finished)
        .Publish()
        .Header(42, CollectFlags.RuntimeMetadata);

      var events = new ClrEvents();
      var seen = new List<string>();
      events.OnModuleLoad.AdviseWithTimestamp(definition.Lifetime, e => seen.Add($"{e.Timestamp} module {e.Event.IlPath}"));
      events.OnMethodLoad.AdviseWithTimestamp(definition.Lifetime, e => seen.Add($"{e.Timestamp} method {e.Event.NamespaceAndType}.{e.Event.Name}"));
      // Per the expected "1..5", Count comes out as the first int and ClientSequenceNumber as the
      // last.
      events.OnGcStart.AdviseWithTimestamp(definition.Lifetime, e => seen.Add($"{e.Timestamp} gc {e.Event.Count}..{e.Event.ClientSequenceNumber}"));
      events.OnCompoundCommandExecuting.AdviseWithTimestamp(definition.Lifetime, e =>
        seen.Add($"{e.Timestamp} command {e.Event.CommandExecuting.CommandText} on {e.Event.CommandExecuting.ThreadId} at {e.Event.CallStack.Count} frames, {e.Event.CommandExecuting.Timestamp.Ticks} ticks"));

      var provider = Decode(definition.Lifetime, storage, events);

      // Nothing listens for the timer resolution event at 100, so the list starts at 101; the
      // command's two frames come from the two pointers Command writes, and its own timestamp
      // reads as 300 ticks.
      Assert.Equal(new[]
      {
        "101 module /work/app/App.dll", "102 method App.Orders.Load", "200 gc 1..5", "300 command select 1 on 7 at 2 frames, 300 ticks"
      }, seen);
      Assert.Equal(42, provider.SessionHeader.Value.ProcessId);
      // The stop reason is the uint written after the Finished event.
      Assert.Equal(CollectorSessionStopReason.Profiler, provider.StopReason.Value);
    }

    [Fact]
    public void HeaderWithErrorCodeReportsTheStartErrorAndFinishesWithoutReading()
    {
      using var definition = Lifetime.Define();
      var storage = new StreamingStorage(definition.Lifetime);
      // Only a header is written, with a nonzero error code and no events.
      new SessionStream(definition.Lifetime, storage).Header(42, CollectFlags.RuntimeMetadata, 16007);
      var signals = new SessionSignals();
      var errors = new List<int>();
      signals.SessionStartErrorSignal.Advise(definition.Lifetime, errors.Add);

      var provider = Decode(definition.Lifetime, storage, new ClrEvents(), signals);

      // The error code reaches the start error signal unchanged.
      Assert.Equal(new[] { 16007 }, errors);
      // No Finished event was read, so no stop reason was set.
      Assert.False(provider.StopReason.HasValue);
    }

    [Fact]
    public void OrderedEventsComeOutByTimestampUpToEachSequencePoint()
    {
      using var definition = Lifetime.Define();
      var source = new ClrEvents();
      // OrderEvents returns a second event set that receives the source's events in timestamp
      // order.
      var target = source.OrderEvents(definition.Lifetime);
      var seen = new List<string>();
      target.OnDebuggerBreak.AdviseWithTimestamp(definition.Lifetime, e => seen.Add($"break {e.Timestamp}"));
      target.OnDebuggerContinue.AdviseWithTimestamp(definition.Lifetime, e => seen.Add($"continue {e.Timestamp}"));
      target.EventsFinished.Advise(definition.Lifetime, () => seen.Add("finished"));

      source.OnDebuggerBreak.Fire(30, new DebuggerBreak(TimeSpan.Zero));
      source.OnDebuggerContinue.Fire(10, new DebuggerContinue(TimeSpan.Zero));
      source.OnEventPipeSequencePoint.Fire(20);
      // The events at 30 and 10 are held, and the sequence point at 20 releases nothing by itself.
      Assert.Empty(seen);
      source.OnDebuggerBreak.Fire(40, new DebuggerBreak(TimeSpan.Zero));
      // The next event releases what is due up to the last sequence point: only the event at 10 is
      // at or below 20, so the one at 30 stays held.
      Assert.Equal(new[] { "continue 10" }, seen);
      source.EventsFinished.Fire();

      // EventsFinished flushes the rest in timestamp order before passing on the finished
      // notification.
      Assert.Equal(new[] { "continue 10", "break 30", "break 40", "finished" }, seen);
    }

    [Fact]
    public void ArrangerRefusesAnEventOlderThanOneItDelivered()
    {
      using var definition = Lifetime.Define();
      var source = new ClrEvents();
      source.OrderEvents(definition.Lifetime);
      // The event at 30 is released when the one at 40 arrives; the event at 20 then comes in
      // older than one already delivered.
      source.OnDebuggerBreak.Fire(30, new DebuggerBreak(TimeSpan.Zero));
      source.OnEventPipeSequencePoint.Fire(30);
      source.OnDebuggerBreak.Fire(40, new DebuggerBreak(TimeSpan.Zero));
      source.OnEventPipeSequencePoint.Fire(50);
      source.OnDebuggerBreak.Fire(20, new DebuggerBreak(TimeSpan.Zero));

      // The exception surfaces on the firing at 60, not on the firing at 20 itself.
      Assert.Throws<ApplicationException>(() => source.OnDebuggerBreak.Fire(60, new DebuggerBreak(TimeSpan.Zero)));
    }

    [Fact]
    public void EnrichedEventsDropARepeatedCommandOfTheThreadAndCountRecordsOverTheThreshold()
    {
      using var definition = Lifetime.Define();
      var lifetime = definition.Lifetime;
      var storage = new StreamingStorage(lifetime);
      var first = Guid.NewGuid();
      var second = Guid.NewGuid();
      // The first command is executed twice, at 200 and 201 on thread 7, before its reader closes
      // after 4 reads; the second command's reader closes after 11.
      new SessionStream(lifetime, storage).AppModule(100)
        .Command(200, first, 7, "select * from Orders")
        .Command(201, first, 7, "select * from Orders")
        .CommandEnd(210, EventType.SqlClientSqlCommandDataReaderDisposing, first, 7, 4)
        .CommandEnd(211, EventType.SqlClientSqlCommandExecuted, first, 7)
        .Command(300, second, 7, "select * from Orders")
        .CommandEnd(310, EventType.SqlClientSqlCommandDataReaderDisposing, second, 7, 11)
        .Event(400, EventType.Finished)
        .Publish()
        .Header(42, CollectFlags.RuntimeMetadata);

      var events = new ClrEvents();
      var forest = new CallstackForest();
      // Session modules listen to the same events, so stack pointers resolve against the module
      // and method that AppModule loads.
      var resolver = new AccurateCallStackResolver(forest, new StackframeResolver(new SessionModules(lifetime, events)));
      var cache = new ExecutingCommandCache();
      var dataEvents = new DataEventsProvider(lifetime, events, resolver, cache, null);
      // A SqlRecordCount threshold of 5.
      var inspection = new SqlRecordCountInspection(lifetime, dataEvents, DataProviders.CreateAsyncGroup(), new SessionId(1), forest, cache, new Thresholds(new() { [IssueType.SqlRecordCount] = 5 }));
      var commands = new List<Guid>();
      dataEvents.OnCommandExecuting.Advise(lifetime, c => commands.Add(c.CommandId));
      var suspicions = new List<Suspicion>();
      inspection.OnSuspicion.Advise(lifetime, suspicions.Add);

      Decode(lifetime, storage, events);

      // The repeated execution of the first command on the same thread is dropped, so each command
      // is reported once.
      Assert.Equal(new[] { first, second }, commands);
      // The signal's ToString gives its member name.
      Assert.Equal(nameof(dataEvents.OnCommandDataReaderDisposing), dataEvents.OnCommandDataReaderDisposing.ToString());
      var suspicion = Assert.IsType<Suspicion<SqlRecordCountIssuePayload, SqlRecordCountOccurrencePayload>>(Assert.Single(suspicions));
      Assert.Equal("select * from Orders", suspicion.IssuePayload.CommandText);
      // The expected numbers match each reader's count less one: 4 and 11 become 3 and 10, giving
      // a maximum of 10, a total of 13, two commands, and one command over 5.
      Assert.Equal((10L, 13L, 2, 1), (suspicion.OccurrencePayload.MaxRecordCount, suspicion.OccurrencePayload.TotalRecordCount,
        suspicion.OccurrencePayload.CommandCount, suspicion.OccurrencePayload.CommandCountOverThreshold));
      // The first user frame is the one at 0x1010, inside App.Orders.Load.
      Assert.Equal("App.Orders.Load()", suspicion.RuntimeStackTrace.FirstUserFrame.Method.ToString());
      // Once decoding has finished, the inspection reports Ready.
      Assert.Equal(ProcessingState.Ready, inspection.ProcessingState.Value);
    }

    /// <summary>
    /// Relevance thresholds taken from a fixed dictionary, with an issue count of 100 and no tree
    /// threshold.
    /// </summary>
    internal sealed class Thresholds : IInspectingRelevanceThreshold
    {
      private readonly Dictionary<IssueType, long> myThresholds;

      public Thresholds(Dictionary<IssueType, long> thresholds) => myThresholds = thresholds;

      public int IssuesCount => 100;
      public IReadOnlyDictionary<IssueType, long> GetThresholds() => myThresholds;
      public long? ResolveTreeThreshold => null;
    }
  }
}
