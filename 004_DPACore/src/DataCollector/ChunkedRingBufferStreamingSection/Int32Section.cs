/*
 * Exposes a read-only memory-mapped section as an indexable sequence of Int32 values. The base
 * class calls ReadElement with a blittable reader to produce each value.
 */
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

public class Int32Section : IndexableStreamingSection<int>
{
    public Int32Section(Lifetime lifetime, [NotNull] IReadonlyMemoryMappedSection section)
        : base(lifetime, section)
    {
    }

    protected override int ReadElement(IBlittableContentReader reader)
    {
        return reader.ReadInt32();
    }
}
