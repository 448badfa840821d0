using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

/// <summary>
/// Reads the byte stream a collector writes into a ring of fixed-size blocks. Block k of the stream
/// sits at (k % block count) * BlockSize of the section data and starts with an int32 count of the
/// bytes used in it. The writer publishes a block by incrementing VirtualWriteOffset; the reader
/// frees the blocks it has read by moving VirtualReadOffset.
/// </summary>
public unsafe class StreamChunkedRingBufferSection : IStreamSection
{
    private const int BlockHeaderSize = sizeof(int);

    private readonly ChunkedRingBufferSectionHeader myHeader;
    private readonly byte* myData;
    private readonly long myBlockCount;
    private long myBlock;
    private int myPosition = BlockHeaderSize;

    public StreamChunkedRingBufferSection(Lifetime lifetime, [NotNull] IReadonlyMemoryMappedSection section)
    {
        myHeader = new ChunkedRingBufferSectionHeader(lifetime, section);
        myData = (byte*) section.DataPtr;
        myBlockCount = section.DataSize / myHeader.BlockSize;
        myBlock = myHeader.VirtualReadOffset;
    }

    /// <summary>
    /// Bytes of the blocks the collector has published so far.
    /// </summary>
    public long SharedVirtualWriteOffset => myHeader.VirtualWriteOffset * myHeader.BlockSize;

    private byte* Block(long block) => myData + block % myBlockCount * myHeader.BlockSize;

    private int Used(long block) => *(int*) Block(block);

    public bool HasDataToRead
    {
        get
        {
            while (myBlock < myHeader.VirtualWriteOffset)
            {
                if (myPosition < BlockHeaderSize + Used(myBlock))
                    return true;
                myBlock++;
                myPosition = BlockHeaderSize;
                myHeader.SetVirtualReadOffset(myBlock);
            }
            return false;
        }
    }

    public void Read(byte[] buffer, int offset, int count) => Read(new Span<byte>(buffer, offset, count));

    private void Read(Span<byte> target)
    {
        while (target.Length > 0)
        {
            if (!HasDataToRead)
                throw new EndOfStreamException("The collector has not published the rest of the record");
            var available = Math.Min(BlockHeaderSize + Used(myBlock) - myPosition, target.Length);
            new ReadOnlySpan<byte>(Block(myBlock) + myPosition, available).CopyTo(target);
            myPosition += available;
            target = target.Slice(available);
        }
    }

    private T Read<T>() where T : unmanaged
    {
        T value = default;
        Read(new Span<byte>(&value, sizeof(T)));
        return value;
    }

    public bool ReadBoolean() => Read<byte>() != 0;
    public byte ReadByte() => Read<byte>();
    public short ReadInt16() => Read<short>();
    public ushort ReadUInt16() => Read<ushort>();
    public int ReadInt32() => Read<int>();
    public uint ReadUInt32() => Read<uint>();
    public long ReadInt64() => Read<long>();
    public ulong ReadUInt64() => Read<ulong>();
    public Guid ReadGuid() => Read<Guid>();
    public float ReadFloat() => Read<float>();
    public double ReadDouble() => Read<double>();

    public byte[] ReadBytes(int count)
    {
        var bytes = new byte[count];
        Read(bytes, 0, count);
        return bytes;
    }

    public void ReadArray<T>(T[] buffer, int offset, int count) where T : unmanaged =>
        Read(MemoryMarshal.AsBytes(new Span<T>(buffer, offset, count)));

    /// <summary>
    /// An int32 byte count, -1 for null, then the UTF-8 bytes.
    /// </summary>
    public string ReadUtf8String()
    {
        byte[] bytes = null;
        char[] chars = null;
        return ReadUtf8String(ref bytes, ref chars);
    }

    public string ReadUtf8String(ref byte[] bytesCache, ref char[] charsCache)
    {
        var count = ReadInt32();
        if (count < 0)
            return null;
        if (bytesCache == null || bytesCache.Length < count)
            bytesCache = new byte[Math.Max(count, 16)];
        Read(bytesCache, 0, count);
        var charCount = Encoding.UTF8.GetCharCount(bytesCache, 0, count);
        if (charsCache == null || charsCache.Length < charCount)
            charsCache = new char[Math.Max(charCount, 16)];
        Encoding.UTF8.GetChars(bytesCache, 0, count, charsCache, 0);
        return new string(charsCache, 0, charCount);
    }
}
