/*
 * Holds the before-event of the Asp group, whose payload is a single UTF-8 trace identifier
 * following the timestamp the caller has already taken. The ref buffer caches are forwarded to the
 * string read, and Clone copies both values through the private constructor.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly struct AspBeforeEvent : ICloneable<AspBeforeEvent>
{
    public AspBeforeEvent(TimeSpan timestamp, StreamChunkedRingBufferSection reader, ref byte[]? bytesCache, ref char[]? charsCache)
    {
        Timestamp = timestamp;
        // This is the only payload field, so the reader advances by exactly one string.
        TraceIdentifier = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }
    
    /// <summary>
    /// Only Clone uses this constructor.
    /// </summary>
    private AspBeforeEvent(TimeSpan timestamp, string traceIdentifier)
    {
        Timestamp = timestamp;
        TraceIdentifier = traceIdentifier;
    }

    public TimeSpan Timestamp { get; }
    public string TraceIdentifier { get; }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public AspBeforeEvent Clone() => new AspBeforeEvent(Timestamp, TraceIdentifier);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
