/*
 * Reorders timestamped profiler events from a source into non-decreasing timestamp order before
 * firing them again on a target. Each event is wrapped in a pooled delayed-event object and stored
 * in a sorted map keyed by timestamp. When an event arrives past the oldest queued sequence point,
 * everything up to that point is fired and the point is dropped. The end of rundown flushes one
 * batch and resets the order check, and the end of streaming drains all buffered events before
 * logging counts and signalling completion.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.DataCollector.Dal.Win32k;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Util;
using JetBrains.Util.Collections;
using JetBrains.Util.dataStructures;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class ClrEventsArranger
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ClrEventsArranger>();
    /// <summary>
    /// Taken from the target and fired only after the buffer has been drained, so the target sees
    /// completion after the last event.
    /// </summary>
    private ISimpleSignal StreamingFinished { get; }

    /// <summary>
    /// Timestamp of the last fired event, used by ProcessEvent's order check; it is reset to zero
    /// after rundown, so the next fired event passes the check whatever its timestamp.
    /// </summary>
    private ulong myLastTimestamp;

    /// <summary>
    /// Sequence points in arrival order; only the head is consulted, and each ProcessCurrentBatch
    /// call dequeues exactly one.
    /// </summary>
    private readonly Queue<ulong> mySequencePoints = new Queue<ulong>();
    /// <summary>
    /// Ascending key order of the sorted dictionary gives the firing order; events sharing a
    /// timestamp stay in arrival order inside their list.
    /// </summary>
    private readonly SortedDictionary<ulong, FrugalLocalList<IFireable>> myCurrentBatch = new();

    /// <summary>
    /// Received and processed counts are only logged when streaming finishes.
    /// </summary>
    private ulong myEventsReceived;
    private ulong myEventsProcessed;

    private readonly EventGroup<DebuggerBreak> myDebuggerBreakEventGroup;
    private readonly EventGroup<DebuggerContinue> myDebuggerContinueEventGroup;

    /// <summary>
    /// Buffers every timestamped event of the source and fires it on the target in timestamp order:
    /// a batch is released up to each sequence point, and all that is left when the events end.
    /// Stacks of compound events are copied, because the source reuses their arrays.
    /// </summary>
    public ClrEventsArranger(Lifetime lifetime, ClrEvents target, IClrEvents source)
    {
      StreamingFinished = target.EventsFinished;
      // Header and session start info bypass the buffer, so they reach the target at once,
      // possibly before events that arrived earlier but are still buffered.
      source.HeaderReceived.Advise(lifetime, target.HeaderReceived.Fire);
      source.OnSessionStartInfo.Advise(lifetime, target.OnSessionStartInfo.Fire);
      source.OnEventPipeSequencePoint.Advise(lifetime, OnEventPipeSequencePoint);
      source.RundownFinished.Advise(lifetime, () =>
      {
        // Buffered events are flushed before the target's rundown notification, so the batch
        // released here reaches the target ahead of it.
        OnRundownFinished();
        target.RundownFinished.Fire();
      });
      source.EventsFinished.Advise(lifetime, OnStreamingFinished);

      Arrange(lifetime, source.OnModuleLoad, target.OnModuleLoad);
      Arrange(lifetime, source.OnMethodLoad, target.OnMethodLoad);
      Arrange(lifetime, source.OnMethodOffsets, target.OnMethodOffsets);
      Arrange(lifetime, source.OnCompoundAllocationTick, target.OnCompoundAllocationTick, e => e.AllocatePooledCopy());
      Arrange(lifetime, source.OnGcStart, target.OnGcStart);
      Arrange(lifetime, source.OnGcStop, target.OnGcStop);
      Arrange(lifetime, source.OnGcHeapStat, target.OnGcHeapStat);
      Arrange(lifetime, source.OnSumEventCounter, target.OnSumEventCounter);
      Arrange(lifetime, source.OnMeanEventCounter, target.OnMeanEventCounter);
      Arrange(lifetime, source.OnCounterRateValuePublished, target.OnCounterRateValuePublished);
      Arrange(lifetime, source.OnGaugeValuePublished, target.OnGaugeValuePublished);
      Arrange(lifetime, source.OnHistogramValuePublished, target.OnHistogramValuePublished);
      Arrange(lifetime, source.OnUpDownCounterRateValuePublished, target.OnUpDownCounterRateValuePublished);
      Arrange(lifetime, source.OnCompoundCommandExecuting, target.OnCompoundCommandExecuting, e => e.AllocatePooledCopy());
      Arrange(lifetime, source.OnCommandExecuted, target.OnCommandExecuted);
      Arrange(lifetime, source.OnCompoundConnectionOpened, target.OnCompoundConnectionOpened, e => e.AllocatePooledCopy());
      Arrange(lifetime, source.OnConnectionClosed, target.OnConnectionClosed);
      Arrange(lifetime, source.OnCommandDataReaderDisposing, target.OnCommandDataReaderDisposing);
      Arrange(lifetime, source.OnAspBeforeEvent, target.OnAspBeforeEvent);
      Arrange(lifetime, source.OnAfterControllerActionMethod, target.OnAfterControllerActionMethod);
      Arrange(lifetime, source.OnAfterHandlerMethod, target.OnAfterHandlerMethod);
      Arrange(lifetime, source.OnAfterViewComponent, target.OnAfterViewComponent);
      myDebuggerBreakEventGroup = Arrange(lifetime, source.OnDebuggerBreak, target.OnDebuggerBreak);
      myDebuggerContinueEventGroup = Arrange(lifetime, source.OnDebuggerContinue, target.OnDebuggerContinue);
      Arrange(lifetime, source.OnCompoundSample, target.OnCompoundSample, e => e.AllocatePooledCopy());
      Arrange(lifetime, source.OnCompoundCSwitch, target.OnCompoundCSwitch, e => e.AllocatePooledCopy());
      Arrange(lifetime, source.OnDebugIpcStart, target.OnDebugIpcStart);
      Arrange(lifetime, source.OnDebugIpcStop, target.OnDebugIpcStop);
      Arrange(lifetime, source.OnDebugExceptionStart, target.OnDebugExceptionStart);
      Arrange(lifetime, source.OnDebugExceptionStop, target.OnDebugExceptionStop);
      Arrange(lifetime, source.OnMessageCheckDelay, target.OnMessageCheckDelay);
    }

    private EventGroup<T> Arrange<T>(Lifetime lifetime, ISignalWithTimestamp<T> source, ISignalWithTimestamp<T> target)
    {
      // The factory receives the group so that each delayed event can send its data to this
      // group's signal and return itself to this group's pool.
      var group = new EventGroup<T>(target, owner => new DelayedEvent<T>(owner));
      source.AdviseWithTimestamp(lifetime, e => OnEvent(e.Timestamp, group.Allocate(e.Event)));
      return group;
    }

    private void Arrange<T>(Lifetime lifetime, ISignalWithTimestamp<T> source, ISignalWithTimestamp<T> target, Func<T, T> copy) where T : IDisposable
    {
      var group = new EventGroup<T>(target, owner => new DisposableDelayedEvent<T>(owner));
      // The copy is made on arrival, before buffering; DisposableDelayedEvent disposes it after
      // firing.
      source.AdviseWithTimestamp(lifetime, e => OnEvent(e.Timestamp, group.Allocate(copy(e.Event))));
    }

    private void ProcessEvent(ulong currentTimestamp, IFireable fire)
    {
      // Equal timestamps pass: after 100, a further 100 fires, but 99 throws.
      if (myLastTimestamp > currentTimestamp)
      {
        throw new ApplicationException("Invalid tick sequence")
          .AddDataUnsafe("previousTimestamp", myLastTimestamp)
          .AddDataUnsafe("currentTimestamp", currentTimestamp);
      }

      myLastTimestamp = currentTimestamp;
      fire.Fire(currentTimestamp);
      myEventsProcessed++;
    }

    private void ProcessCurrentBatch()
    {
      // With no sequence point queued, nothing bounds the release, so every buffered event is
      // fired and the map is emptied.
      if (mySequencePoints.IsEmpty())
      {
        foreach (var pair in myCurrentBatch)
        {
          foreach (var fire in pair.Value)
            ProcessEvent(pair.Key, fire);
        }

        myCurrentBatch.Clear();
        return;
      }


      // Keys are collected and removed after the loop because the dictionary cannot be modified
      // while it is being enumerated.
      var removeList = new List<ulong>(myCurrentBatch.Count);

      foreach (var pair in myCurrentBatch)
      {
        // Keys up to and including the head point are fired: with point 50 and keys 40, 50 and 60,
        // the keys 40 and 50 fire and 60 stays.
        if (pair.Key > mySequencePoints.Peek())
          break;

        foreach (var fire in pair.Value)
          ProcessEvent(pair.Key, fire);

        removeList.Add(pair.Key);
      }

      // One point is consumed per call, even if no key was at or below it.
      mySequencePoints.Dequeue();
      foreach (var key in removeList)
        myCurrentBatch.Remove(key);
    }

    private void OnRundownFinished()
    {
      ProcessCurrentBatch();
      myLastTimestamp = 0;
    }

    private void OnEventPipeSequencePoint(ulong sequencePoint)
    {
      mySequencePoints.Enqueue(sequencePoint);
    }

    private void OnStreamingFinished()
    {
      // Each pass either dequeues a point or, once the queue is empty, flushes everything, so the
      // loop always ends.
      while (myCurrentBatch.Count > 0)
        ProcessCurrentBatch();
      ourLogger.Info($"{myEventsReceived} events received, {myEventsProcessed} events processed");
      StreamingFinished.Fire();
    }

    private void OnEvent(ulong timestamp, IFireable fire)
    {
      // Only one batch is released per event: with points 10 and 20 queued, an event at 25
      // releases keys up to 10 and leaves 20 for a later event or for the end of streaming.
      if (!mySequencePoints.IsEmpty() && timestamp > mySequencePoints.Peek())
        ProcessCurrentBatch();

      // Writing the list back after Add keeps the stored entry in step with the value got from
      // TryGetValue.
      if (myCurrentBatch.TryGetValue(timestamp, out var batch))
      {
        batch.Add(fire);
        myCurrentBatch[timestamp] = batch;
      }
      else
      {
        myCurrentBatch.Add(timestamp, FrugalLocalList<IFireable>.Of(fire));
      }


      myEventsReceived++;
    }

    /// <summary>
    /// Holds one event's data until its turn. Fire hands the data to the group's signal and returns
    /// this object to the pool for reuse.
    /// </summary>
    private class DelayedEvent<T> : IDelayedEvent<T>
    {
      public DelayedEvent(EventGroup<T> group) => Group = group;

      private EventGroup<T> Group { get; }

      public T Data { get; set; }

      public void Fire(ulong timestamp) => Group.Fire(timestamp, this);
    }

    private class DisposableDelayedEvent<T> : DelayedEvent<T>, IFireable where T : IDisposable
    {
      public DisposableDelayedEvent(EventGroup<T> group) : base(group)
      {
      }

      /// <summary>
      /// Explicit reimplementation, so calls made through IFireable dispose the data once the
      /// target signal has received it.
      /// </summary>
      void IFireable.Fire(ulong timestamp)
      {
        Fire(timestamp);
        Data.Dispose();
      }
    }

    private interface IDelayedEvent<T> : IFireable
    {
      T Data { get; set; }
    }

    /// <summary>
    /// One per event kind: binds the target signal to a pool of delayed events, so the wrappers are
    /// reused rather than allocated for each event.
    /// </summary>
    private class EventGroup<T>
    {
      private readonly ObjectPool<IDelayedEvent<T>> myPool;

      public EventGroup(ISignalWithTimestamp<T> signal, Func<EventGroup<T>, IDelayedEvent<T>> factory)
      {
        Signal = signal;
        myPool = new ObjectPool<IDelayedEvent<T>>(() => factory(this));
      }

      public IDelayedEvent<T> Allocate(T t)
      {
        // Returns a pooled object, or a new one from the factory when the pool has none.
        var retval = myPool.GetObject();
        retval.Data = t;
        return retval;
      }

      public void Fire(ulong timestamp, IDelayedEvent<T> delayedEvent)
      {
        Signal.Fire(timestamp, delayedEvent.Data);
        myPool.ReturnObject(delayedEvent);
      }

      public readonly ISignalWithTimestamp<T> Signal;
    }

    /// <summary>
    /// Common type that lets events of different data types share one batch map.
    /// </summary>
    private interface IFireable
    {
      void Fire(ulong timestamp);
    }
  }
}
