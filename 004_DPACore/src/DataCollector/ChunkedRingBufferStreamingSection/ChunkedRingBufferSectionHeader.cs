/*
 * Keeps a ring-buffer section's shared control block in a memory-mapped header: read and write
 * offsets, two miss counters and a block size. The writing constructor reserves extra header
 * space. It records in the header's first byte how far past the start the 8-aligned block sits.
 * The reading constructor uses that byte to find the same block. All offset access then goes
 * through volatile or interlocked operations on the mapped memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

public class ChunkedRingBufferSectionHeader
{
    internal struct HeaderData
    {
        /// <summary>
        /// The block is placed on this boundary so its 64-bit fields are aligned for the
        /// interlocked and volatile operations below.
        /// </summary>
        public const byte Alignment = 8;
        public long VirtualReadOffset;
        public long VirtualWriteOffset;
        public long WritesMissCount;
        public long ElementsMissCount;
        public Int32 BlockSize;
    };

    private readonly unsafe HeaderData* myHeaderDataPtr;

    public unsafe ChunkedRingBufferSectionHeader(Lifetime lifetime, IMemoryMappedSection mmsSection, int blockSize)
    {
        // The extra Alignment bytes hold the offset byte and the shift needed to reach an aligned
        // address.
        var header = mmsSection.CreateHeader(lifetime, sizeof(HeaderData) + HeaderData.Alignment);
        var remainder = header.DataPtr.ToInt64() % HeaderData.Alignment;
        // The offset is always 1 to 8, so the tag byte at DataPtr never overlaps the block. For
        // example, remainder 3 gives offset 5, and remainder 0 gives offset 8, which still fits in
        // the reserved slack.
        byte offset = (byte)(HeaderData.Alignment - remainder);
        *((byte*)header.DataPtr) = offset;
        var ptr = header.DataPtr;
        myHeaderDataPtr = (HeaderData*)new IntPtr(ptr.ToInt64() + offset);

        myHeaderDataPtr->BlockSize = blockSize;
    }

    public unsafe ChunkedRingBufferSectionHeader(Lifetime lifetime, IReadonlyMemoryMappedSection mmsSection)
    {
        var header = mmsSection.LoadHeader(lifetime);
        if (header == null)
            throw new ApplicationException("Inconsistent streaming storage");
        // The reader recovers the same shift the writer stored in the first header byte.
        byte offset = *(byte*)header.DataPtr;
        var ptr = header.DataPtr;
        myHeaderDataPtr = (HeaderData*)new IntPtr(ptr.ToInt64() + offset);
    }

    public unsafe void SetVirtualReadOffset(Int64 offset)
    {
        Volatile.Write(ref myHeaderDataPtr->VirtualReadOffset, offset);
    }
    
    public unsafe void IncrementVirtualWriteOffset()
    {
        // An atomic increment lets concurrent writers each advance the offset by exactly one.
        Interlocked.Increment(ref myHeaderDataPtr->VirtualWriteOffset);
    }

    public unsafe Int64 VirtualReadOffset => Volatile.Read(ref myHeaderDataPtr->VirtualReadOffset);

    public unsafe Int64 VirtualWriteOffset => Volatile.Read(ref myHeaderDataPtr->VirtualWriteOffset);

    public unsafe int BlockSize => Volatile.Read(ref myHeaderDataPtr->BlockSize);
}
