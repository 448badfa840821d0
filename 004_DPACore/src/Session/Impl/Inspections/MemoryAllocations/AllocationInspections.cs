/*
 * These two allocation inspections each supply a filter and an issue type to AllocationInspection.
 * That base class sums the matching sampled allocations per allocated type and stack, then reports
 * the sums once streaming finishes.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.MemoryAllocations
{
  /// <summary>
  /// Flags stacks that put many bytes on the large object heap.
  /// </summary>
  public class LohInspection : AllocationInspection
  {
    public LohInspection(Lifetime lifetime, IDataEventsProvider dataEventsProvider, IAsyncDataControllerGroup asyncDataControllerGroup,
      SessionId sessionId, CallstackForest callstackForest)
      : base(lifetime, dataEventsProvider, asyncDataControllerGroup, sessionId, callstackForest)
    {
    }

    /// <summary>
    /// A tick matches only when its kind equals the large-object-heap kind constant; every other
    /// kind is ignored by this inspection.
    /// </summary>
    protected override bool IsMatched(AllocationTick allocationTick) =>
      allocationTick.Tick.AllocationKind == DataCollector.Dal.Clr.AllocationTick.LohAllocationKind;

    protected override IssueType Type => IssueType.AllocationLoh;
  }

  /// <summary>
  /// Flags stacks that allocate many closure objects: the compiler names their types "&lt;&gt;c__".
  /// </summary>
  public class ClosureInspection : AllocationInspection
  {
    public ClosureInspection(Lifetime lifetime, IDataEventsProvider dataEventsProvider, IAsyncDataControllerGroup asyncDataControllerGroup,
      SessionId sessionId, CallstackForest callstackForest)
      : base(lifetime, dataEventsProvider, asyncDataControllerGroup, sessionId, callstackForest)
    {
    }

    /// <summary>
    /// A null type name makes the comparison false, so ticks without a type name never match.
    /// </summary>
    protected override bool IsMatched(AllocationTick allocationTick) => allocationTick.Tick.TypeName?.Contains("<>c_") == true;

    protected override IssueType Type => IssueType.AllocationClosure;
  }
}
