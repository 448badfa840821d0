/*
 * Holds an after-handler-method event, decoded from three consecutive UTF-8 strings: a trace
 * identifier, Guid text and decimal token text. The ref buffer caches go to every ReadUtf8String
 * call. Clone rebuilds the value through the private constructor without reading the stream.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly struct AfterHandlerMethod : ICloneable<AfterHandlerMethod>
{
    public AfterHandlerMethod(TimeSpan timestamp, StreamChunkedRingBufferSection reader, ref byte[]? bytesCache, ref char[]? charsCache)
    {
        Timestamp = timestamp;
        TraceIdentifier = reader.ReadUtf8String(ref bytesCache, ref charsCache);
        // The second string must be valid Guid text, otherwise Guid.Parse throws FormatException.
        Mvid = Guid.Parse(reader.ReadUtf8String(ref bytesCache, ref charsCache));
        // The third string must parse as an Int32, otherwise int.Parse throws.
        Token = int.Parse(reader.ReadUtf8String(ref bytesCache, ref charsCache));
    }
    
    /// <summary>
    /// Only Clone calls this constructor, copying the already decoded values.
    /// </summary>
    private AfterHandlerMethod(TimeSpan timestamp, string traceIdentifier, Guid mvid, int token)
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
    public AfterHandlerMethod Clone() => new AfterHandlerMethod(Timestamp, TraceIdentifier, Mvid, Token);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
