/*
 * Holds a GC heap statistics record: a ushort instance id followed by five UInt64 sizes for gen0,
 * gen1, gen2, LOH and POH. The fields are read in exactly that order after the timestamp the
 * caller supplies. Clone copies the value fields through the private constructor.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public readonly struct GcHeapStat : ICloneable<GcHeapStat>
{
    public GcHeapStat(ulong qpcTimestamp, StreamChunkedRingBufferSection reader)
    {
        QpcTimestamp = qpcTimestamp;
        // The read order is the record layout: 2 bytes of id, then 5 × 8 = 40 bytes of sizes.
        ClrInstanceId = reader.ReadUInt16();
        Gen0Size = reader.ReadUInt64();
        Gen1Size = reader.ReadUInt64();
        Gen2Size = reader.ReadUInt64();
        LohSize = reader.ReadUInt64();
        PohSize = reader.ReadUInt64();
    }

    /// <summary>
    /// Only Clone uses this constructor.
    /// </summary>
    private GcHeapStat(ulong qpcTimestamp, ushort clrInstanceId, ulong gen0Size, ulong gen1Size, ulong gen2Size, ulong lohSize, ulong pohSize)
    {
        QpcTimestamp = qpcTimestamp;
        ClrInstanceId = clrInstanceId;
        Gen0Size = gen0Size;
        Gen1Size = gen1Size;
        Gen2Size = gen2Size;
        LohSize = lohSize;
        PohSize = pohSize;
    }

    public ulong QpcTimestamp { get; }
    public ushort ClrInstanceId { get; }
    public ulong Gen0Size { get; }
    public ulong Gen1Size { get; }
    public ulong Gen2Size { get; }
    public ulong LohSize { get; }
    public ulong PohSize { get; }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public GcHeapStat Clone() => new GcHeapStat(QpcTimestamp, ClrInstanceId, Gen0Size, Gen1Size, Gen2Size, LohSize, PohSize);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
