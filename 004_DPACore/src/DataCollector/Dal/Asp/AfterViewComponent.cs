/*
 * Holds an after-view-component event read as three UTF-8 strings in sequence: the trace
 * identifier, Guid text and token text. The ref caches are passed into each string read. The
 * private constructor lets Clone copy the decoded values without going back to the stream.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Dal.Asp;

public readonly struct AfterViewComponent : ICloneable<AfterViewComponent>
{
    public AfterViewComponent(TimeSpan timestamp, StreamChunkedRingBufferSection reader, ref byte[]? bytesCache, ref char[]? charsCache)
    {
        Timestamp = timestamp;
        TraceIdentifier = reader.ReadUtf8String(ref bytesCache, ref charsCache);
        // Guid.Parse throws FormatException when the second string is not Guid text.
        Mvid = Guid.Parse(reader.ReadUtf8String(ref bytesCache, ref charsCache));
        // int.Parse throws when the third string is not a decimal Int32.
        Token = int.Parse(reader.ReadUtf8String(ref bytesCache, ref charsCache));
    }
    
    /// <summary>
    /// Only Clone uses this constructor. The immutable string is shared rather than duplicated.
    /// </summary>
    private AfterViewComponent(TimeSpan timestamp, string traceIdentifier, Guid mvid, int token)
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
    public AfterViewComponent Clone() => new AfterViewComponent(Timestamp, TraceIdentifier, Mvid, Token);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
