/*
 * Holds an after-controller-action event decoded from the stream as three UTF-8 strings in a fixed
 * order: the trace identifier, a Guid in text form, and a decimal token. The caller's bytesCache
 * and charsCache are passed by ref into every string read. The private constructor lets Clone
 * rebuild the struct from existing values without touching the stream.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly struct AfterControllerActionMethod : ICloneable<AfterControllerActionMethod>
{
    public AfterControllerActionMethod(TimeSpan timestamp, StreamChunkedRingBufferSection reader, ref byte[]? bytesCache, ref char[]? charsCache)
    {
        Timestamp = timestamp;
        TraceIdentifier = reader.ReadUtf8String(ref bytesCache, ref charsCache);
        // Guid.Parse throws FormatException if this text is not a valid Guid.
        Mvid = Guid.Parse(reader.ReadUtf8String(ref bytesCache, ref charsCache));
        // int.Parse throws on non-numeric text or a value outside the Int32 range.
        Token = int.Parse(reader.ReadUtf8String(ref bytesCache, ref charsCache));
    }
    
    /// <summary>
    /// Used only by Clone. Strings are immutable, so sharing TraceIdentifier is enough for a copy.
    /// </summary>
    private AfterControllerActionMethod(TimeSpan timestamp, string traceIdentifier, Guid mvid, int token)
    {
        Timestamp = timestamp;
        TraceIdentifier = traceIdentifier;
        Mvid = mvid;
        Token = token;
    }

    public TimeSpan Timestamp { get; }
    public string TraceIdentifier { get; }
    public Guid Mvid { get; }
    public int Token { get; }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public AfterControllerActionMethod Clone() => new AfterControllerActionMethod(Timestamp, TraceIdentifier, Mvid, Token);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
