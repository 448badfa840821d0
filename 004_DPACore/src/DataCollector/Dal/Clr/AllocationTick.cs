/*
 * Decodes an allocation tick record from the stream in a fixed field order: a ushort instance id,
 * an ignored 32-bit value, kind, amount, type id, UTF-8 type name, heap index and address. The
 * timestamp comes from the caller. Clone copies every field through the private constructor.
 * Equals never reports two ticks as equal.
 */
using System;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public readonly struct AllocationTick : ICloneable<AllocationTick>, IEquatable<AllocationTick>
{
    public AllocationTick(ulong qpcTimestamp, StreamChunkedRingBufferSection reader, ref byte[]? bytesCache, ref char[]? charsCache)
    {
        QpcTimestamp = qpcTimestamp;
        ClrInstanceId = reader.ReadUInt16();
        // The value is read only to move the reader past it. Dropping this call would shift every
        // later field.
        reader.ReadUInt32();
        AllocationKind = reader.ReadUInt32();
        // The unsigned amount is stored as long.
        AllocationAmount = (long) reader.ReadUInt64();
        TypeID = reader.ReadUInt64();
        TypeName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
        // The uint heap index widens to long without loss.
        HeapIndex = reader.ReadUInt32();
        Address = reader.ReadUInt64();
    }

    private AllocationTick(ulong qpcTimestamp, ushort clrInstanceId, long allocationAmount, uint allocationKind, ulong typeID, string typeName, long heapIndex, ulong address)
    {
        QpcTimestamp = qpcTimestamp;
        ClrInstanceId = clrInstanceId;
        AllocationAmount = allocationAmount;
        AllocationKind = allocationKind;
        TypeID = typeID;
        TypeName = typeName;
        HeapIndex = heapIndex;
        Address = address;
    }

    public ulong QpcTimestamp { get; }
    public ushort ClrInstanceId { get; }
    public long AllocationAmount { get; }
    public uint AllocationKind { get; }
    public ulong TypeID { get; }
    public string TypeName { get; }
    public long HeapIndex { get; }
    public ulong Address { get; }

    /// <summary>
    /// These values are compared against AllocationKind: 0 and 1 respectively.
    /// </summary>
    public static uint SohAllocationKind = 0;
    public static uint LohAllocationKind = 1;

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public AllocationTick Clone() => new AllocationTick(QpcTimestamp, ClrInstanceId, AllocationAmount, AllocationKind, TypeID, TypeName!, HeapIndex, Address);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();

    /// <summary>
    /// Returns false for every pair, including a tick compared with itself.
    /// </summary>
    public bool Equals(AllocationTick other) => false;
}
