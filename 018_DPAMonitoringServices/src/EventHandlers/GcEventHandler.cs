/*
 * Maps CLR garbage-collection events from an event source onto the session's GC, allocation and
 * heap-statistics signals. Subscribe wires four handlers, each tied to the lifetime given at
 * construction, and returns this for chaining. Start and stop events use the delivery timestamp.
 * Allocation and heap-stat events carry their own QPC timestamps.
 */
using DPA.Core.Session;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services.EventHandlers
{
    public class GcEventHandler
    {
        private readonly Lifetime myLifetime;
        private readonly ProtocolDotNetSession mySession;

        public GcEventHandler(Lifetime lifetime, ProtocolDotNetSession session)
        {
            myLifetime = lifetime;
            mySession = session;
        }

        public GcEventHandler Subscribe(IClrEvents source)
        {
            // Start and stop both become GcEvent values, told apart only by GcEventType.
            source.OnGcStart.AdviseWithTimestamp(myLifetime,
                gcStart => { mySession.OnGcEvent.Fire(new GcEvent(gcStart.Timestamp, GcEventType.Start)); });

            source.OnGcStop.AdviseWithTimestamp(myLifetime,
                gcStop => { mySession.OnGcEvent.Fire(new GcEvent(gcStop.Timestamp, GcEventType.Stop)); });

            source.OnCompoundAllocationTick.AdviseWithTimestamp(myLifetime, allocation =>
            {
                // Allocation ticks take the tick's own QPC timestamp rather than the delivery
                // timestamp. Any allocation kind other than the LOH kind is reported as Soh.
                mySession.OnHeapAllocation.Fire(new HeapAllocation(allocation.Event.AllocationTick.QpcTimestamp,
                    allocation.Event.AllocationTick.ClrInstanceId,
                    (ulong) allocation.Event.AllocationTick.AllocationAmount,
                    allocation.Event.AllocationTick.AllocationKind ==
                    Core.DataCollector.Dal.Clr.AllocationTick.LohAllocationKind
                        ? JetBrains.Rider.Model.AllocationKind.Loh
                        : JetBrains.Rider.Model.AllocationKind.Soh));
            });

            source.OnGcHeapStat.Advise(myLifetime, gcHeapStat =>
            {
                // Heap stats are forwarded field by field: per-generation sizes plus the LOH and
                // POH sizes, stamped with the event's QPC timestamp.
                mySession.OnHeapStat.Fire(new HeapStat(gcHeapStat.QpcTimestamp,
                    gcHeapStat.ClrInstanceId,
                    gcHeapStat.Gen0Size, 
                    gcHeapStat.Gen1Size, 
                    gcHeapStat.Gen2Size, 
                    gcHeapStat.LohSize,
                    gcHeapStat.PohSize));
            });
            return this;
        }
    }
}
