/*
 * Holds a method's offset map as two parallel arrays of equal length read from the stream. Clone
 * copies both arrays so the copy and the original never share storage.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public readonly struct MethodOffsets : ICloneable<MethodOffsets>
{
    public MethodOffsets(StreamChunkedRingBufferSection reader)
    {
        MethodId = reader.ReadUInt64();
        // The count sets both array lengths. A count of 0 gives empty arrays and no further reads.
        uint mapCount = reader.ReadUInt32();
        IlOffsets = new int[mapCount];
        NativeOffsets = new int[mapCount];
        // All IL offsets come first, then all native offsets, not interleaved. For example, with
        // mapCount 2 the layout is id, count, il0, il1, native0, native1.
        for (var i = 0; i < mapCount; i++)
            IlOffsets[i] = (int) reader.ReadUInt32();
        for (var i = 0; i < mapCount; i++)
            NativeOffsets[i] = (int) reader.ReadUInt32();
    }

    private MethodOffsets(ulong methodId, int[] ilOffsets, int[] nativeOffsets)
    {
        MethodId = methodId;
        IlOffsets = ilOffsets;
        NativeOffsets = nativeOffsets;
    }

    public ulong MethodId { get; }
    public int[] IlOffsets { get; }
    public int[] NativeOffsets { get; }

    /// <summary>
    /// The arrays are copied rather than shared because the struct is readonly but its arrays can
    /// still be changed by holders.
    /// </summary>
    public MethodOffsets Clone()
    {
        var ilOffsets = new int[this.IlOffsets.Length];
        Array.Copy(this.IlOffsets, ilOffsets, this.IlOffsets.Length);
        var nativeOffsets = new int[this.NativeOffsets.Length];
        Array.Copy(this.NativeOffsets, nativeOffsets, this.NativeOffsets.Length);
        return new MethodOffsets(this.MethodId, ilOffsets, nativeOffsets);
    }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    Object System.ICloneable.Clone() => Clone();
}
