/*
 * Selects allocation ticks on the small object heap so that AllocationInspection reports them as
 * AllocationTopSoh. It passes every constructor argument to AllocationInspection unchanged and
 * adds only the match filter and the issue type.
 */
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;
using AllocationTick = DPA.Core.Session.Impl.Inspections.MemoryAllocations.AllocationTick;

namespace DPA.Core.Session.Impl.Inspections
{
  [UsedImplicitly]
  public class TopSohInspection : AllocationInspection
  {
    public TopSohInspection(
      Lifetime lifetime,
      [NotNull] IDataEventsProvider dataEventsProvider,
      [NotNull] IAsyncDataControllerGroup asyncDataControllerGroup,
      SessionId sessionId,
      [NotNull] CallstackForest callstackForest) :
      base(lifetime, dataEventsProvider, asyncDataControllerGroup, sessionId, callstackForest)
    {
    }

    /// <summary>
    /// A tick matches only if its allocation kind is the SOH kind and its type name does not
    /// contain the substring "&lt;&gt;c_".
    /// </summary>
    protected override bool IsMatched(AllocationTick allocationTick)
    {
      var tick = allocationTick.Tick;
      return tick.AllocationKind == DataCollector.Dal.Clr.AllocationTick.SohAllocationKind && !tick.TypeName.Contains("<>c_");
    }

    /// <summary>
    /// The issue type under which the ticks matched by IsMatched are reported.
    /// </summary>
    protected override IssueType Type => IssueType.AllocationTopSoh;
  }
}
