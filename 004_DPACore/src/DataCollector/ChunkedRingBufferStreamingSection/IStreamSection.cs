/*
 * Declares a binary reader over a stream section: a check for remaining data plus typed reads of
 * primitives, GUIDs, UTF-8 strings and unmanaged arrays.
 */
using System;

namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection
{
    public interface IStreamSection
    {
        bool HasDataToRead { get; }

        bool ReadBoolean();

        byte ReadByte();

        byte[] ReadBytes(int count);

        void Read(byte[] buffer, int offset, int count);

        string ReadUtf8String();

        /// <summary>
        /// Passing the caches by ref lets the callee replace them with larger buffers, which the
        /// caller then keeps for later reads.
        /// </summary>
        string ReadUtf8String(ref byte[] bytesCache, ref char[] charsCache);

        short ReadInt16();

        ushort ReadUInt16();

        int ReadInt32();

        uint ReadUInt32();

        long ReadInt64();

        ulong ReadUInt64();

        Guid ReadGuid();

        float ReadFloat();

        double ReadDouble();

        /// <summary>
        /// The unmanaged constraint limits T to types that hold no managed references.
        /// </summary>
        void ReadArray<T>(T[] buffer, int offset, int count) where T : unmanaged;
    }
}
