/*
 * Reads Event elements from a read-only memory-mapped streaming section. The enumerable base class
 * walks the stream and calls ReadElement once per element.
 */
using DPA.Core.DataCollector.Dal;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

public class DebuggerSection : EnumerableStreamingSection<Event>
{
    public DebuggerSection(Lifetime lifetime, [NotNull] IReadonlyMemoryMappedSection section)
        : base(lifetime, section)
    {
    }

    protected override Event ReadElement(IStreamContentReader reader)
    {
        // Each element is a UInt64 time followed by one type byte, read in that order.
        var time = reader.ReadUInt64();
        var type = reader.ReadByte();
        return new Event(time, type);
    }
}
