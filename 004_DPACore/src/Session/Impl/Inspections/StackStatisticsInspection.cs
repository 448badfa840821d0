/*
 * StackStatisticsInspection gives its subclasses a ProcessingState that starts as Processing. When
 * streaming finishes it runs their FinalizeInspection, then switches to Ready. Subclasses build
 * their tables from event handlers and emit them through Report, which rebuilds each stack from
 * the shared CallstackForest. AllocationInspection is one such subclass, keyed by allocated type
 * and stack.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections
{
  /// <summary>
  /// Base of the inspections that sum the events of a session per stack and report the sums once
  /// streaming finishes; stacks without a frame of the program's own code are not reported.
  /// </summary>
  public abstract class StackStatisticsInspection : IInspection
  {
    private readonly CallstackForest myCallstackForest;
    private readonly IAsyncDataController<ProcessingState> myProcessingStateDataController;

    protected StackStatisticsInspection(Lifetime lifetime, [NotNull] IDataEventsProvider dataEventsProvider,
      [NotNull] IAsyncDataControllerGroup asyncDataControllerGroup, [NotNull] CallstackForest callstackForest)
    {
      myCallstackForest = callstackForest;
      // This is the only place the state is created, and its only later change is the switch to
      // Ready below.
      myProcessingStateDataController = DataProviders.CreateAsync(Processing.ProcessingState.Processing, asyncDataControllerGroup);
      OnSuspicion = new Signal<Suspicion>("OnSuspicion" + GetType().Name);
      dataEventsProvider.StreamingFinished.Advise(lifetime, () =>
      {
        // Finalizing comes first, so every suspicion has already fired by the time listeners see
        // Ready.
        FinalizeInspection();
        myProcessingStateDataController.Value = Processing.ProcessingState.Ready;
      });
    }

    public ISignal<Suspicion> OnSuspicion { get; }

    public IAsyncDataProvider<ProcessingState> ProcessingState => myProcessingStateDataController;

    protected abstract void FinalizeInspection();

    /// <summary>
    /// The frames come back innermost first. The suspicion factory runs only when the stack has a
    /// user frame, so stacks without one cost no payload.
    /// </summary>
    protected void Report(CallstackForest.NodeEntry leafNodeEntry, System.Func<RuntimeStackTrace, Suspicion> create)
    {
      var stacktrace = new RuntimeStackTrace { StackFrames = myCallstackForest.GetFrames(leafNodeEntry) };
      if (stacktrace.FirstUserFrame != null)
        OnSuspicion.Fire(create(stacktrace));
    }
  }

  /// <summary>
  /// Sums the sampled allocations of the matched kind per allocated type and stack.
  /// </summary>
  public abstract class AllocationInspection : StackStatisticsInspection
  {
    /// <summary>
    /// For each (type name, stack) pair, Amount holds the summed allocation amounts and Count holds
    /// the number of sampled ticks.
    /// </summary>
    private readonly Dictionary<(string TypeName, CallstackForest.NodeEntry Node), (long Amount, int Count)> myAllocations =
      new Dictionary<(string, CallstackForest.NodeEntry), (long, int)>();

    protected AllocationInspection(Lifetime lifetime, [NotNull] IDataEventsProvider dataEventsProvider,
      [NotNull] IAsyncDataControllerGroup asyncDataControllerGroup, SessionId sessionId, [NotNull] CallstackForest callstackForest)
      : base(lifetime, dataEventsProvider, asyncDataControllerGroup, callstackForest)
    {
      dataEventsProvider.OnAllocationTick.Advise(lifetime, tick =>
      {
        if (!IsMatched(tick)) return;
        var key = (tick.Tick.TypeName, tick.BacktraceNodeEntry);
        // When the key is new, TryGetValue leaves sum at (0, 0). Ticks of 100 and 200 for one pair
        // end as (300, 2).
        myAllocations.TryGetValue(key, out var sum);
        myAllocations[key] = (sum.Amount + tick.Tick.AllocationAmount, sum.Count + 1);
      });
    }

    protected abstract bool IsMatched(AllocationTick allocationTick);

    protected abstract IssueType Type { get; }

    protected override void FinalizeInspection()
    {
      // The issue type comes from the subclass, so the same loop serves every allocation kind.
      foreach (var allocation in myAllocations)
        Report(allocation.Key.Node, stacktrace => new Suspicion<AllocationIssuePayload, AllocationOccurrencePayload>(Type, stacktrace,
          new AllocationIssuePayload(allocation.Key.TypeName), new AllocationOccurrencePayload(allocation.Value.Amount, allocation.Value.Count)));
    }
  }
}
