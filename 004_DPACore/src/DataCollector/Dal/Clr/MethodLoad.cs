/*
 * Describes a loaded method, decoded with no timestamp: three numeric ids and sizes, a start
 * address and three UTF-8 strings. Clone returns a new instance sharing the immutable strings.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public class MethodLoad : ICloneable<MethodLoad>
{
    public MethodLoad(StreamChunkedRingBufferSection reader)
    {
        // The order is fixed: two UInt64 ids, two UInt32 values, a UInt64 address, then the
        // strings.
        Id = reader.ReadUInt64();
        ModuleId = reader.ReadUInt64();
        Token = reader.ReadUInt32();
        Size = reader.ReadUInt32();
        StartAddress = reader.ReadUInt64();

        // These reads pass no buffer caches, unlike the event types that take ref caches.
        NamespaceAndType = reader.ReadUtf8String();
        Name = reader.ReadUtf8String();
        Signature = reader.ReadUtf8String();
    }

    /// <summary>
    /// Used only by Clone.
    /// </summary>
    private MethodLoad(ulong id, ulong moduleId, uint token, uint size, ulong startAddress, string namespaceAndType, string name, string signature)
    {
        Id = id;
        ModuleId = moduleId;
        Token = token;
        Size = size;
        StartAddress = startAddress;
        NamespaceAndType = namespaceAndType;
        Name = name;
        Signature = signature;
    }

    public ulong Id { get; }
    public ulong ModuleId { get; }
    public uint Token { get; }
    public uint Size { get; }
    public ulong StartAddress { get; }
    public string NamespaceAndType { get; }
    public string Name { get; }
    public string Signature { get; }

    public MethodLoad Clone() => new MethodLoad(Id, ModuleId, Token, Size, StartAddress, NamespaceAndType, Name, Signature);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    System.Object System.ICloneable.Clone() => Clone();
}
