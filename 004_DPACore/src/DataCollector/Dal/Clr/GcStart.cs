/*
 * Holds a GC start record: five Int32 values (count, depth, reason, type and client sequence
 * number) read in order after the caller's timestamp. GcStart is a class, so Clone returns a new
 * instance with the same values instead of the same reference.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public class GcStart : ICloneable<GcStart>
{
    public GcStart(ulong qpcTimestamp, StreamChunkedRingBufferSection reader)
    {
        QpcTimestamp = qpcTimestamp;
        // The five reads take 5 × 4 = 20 bytes in this order. Reordering them would misassign the
        // fields.
        Count = reader.ReadInt32();
        Depth = reader.ReadInt32();
        Reason = reader.ReadInt32();
        Type = reader.ReadInt32();
        ClientSequenceNumber = reader.ReadInt32();
    }

    /// <summary>
    /// Used only by Clone to copy the already decoded values.
    /// </summary>
    private GcStart(ulong qpcTimestamp, int count, int depth, int reason, int type, int clientSequenceNumber)
    {
        QpcTimestamp = qpcTimestamp;
        Count = count;
        Depth = depth;
        Reason = reason;
        Type = type;
        ClientSequenceNumber = clientSequenceNumber;
    }

    public ulong QpcTimestamp { get; }
    public int Count { get; }
    public int Depth { get; }
    public int Reason { get; }
    public int Type { get; }
    public int ClientSequenceNumber { get; }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public GcStart Clone() => new GcStart(QpcTimestamp, Count, Depth, Reason, Type, ClientSequenceNumber);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
