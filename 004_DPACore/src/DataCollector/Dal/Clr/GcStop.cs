/*
 * Holds a GC stop record: two Int32 values, count and depth, read after the caller's timestamp. As
 * a class, its Clone builds a separate instance carrying the same values.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public class GcStop : ICloneable<GcStop>
{
    public GcStop(ulong qpcTimestamp, StreamChunkedRingBufferSection reader)
    {
        QpcTimestamp = qpcTimestamp;
        // Count is read before depth, 8 bytes in total.
        Count = reader.ReadInt32();
        Depth = reader.ReadInt32();
    }

    /// <summary>
    /// Only Clone calls this constructor.
    /// </summary>
    private GcStop(ulong qpcTimestamp, int count, int depth)
    {
        QpcTimestamp = qpcTimestamp;
        Count = count;
        Depth = depth;
    }

    public ulong QpcTimestamp { get; }
    public int Count { get; }
    public int Depth { get; }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public GcStop Clone() => new GcStop(QpcTimestamp, Count, Depth);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
