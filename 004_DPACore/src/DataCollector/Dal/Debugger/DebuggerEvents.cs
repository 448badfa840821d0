using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Debugger
{
  /// <summary>
  /// The debugged process stopped at the given time.
  /// </summary>
  public readonly struct DebuggerBreak
  {
    public DebuggerBreak(TimeSpan timestamp) => Timestamp = timestamp;
    public TimeSpan Timestamp { get; }
  }

  public readonly struct DebuggerContinue
  {
    public DebuggerContinue(TimeSpan timestamp) => Timestamp = timestamp;
    public TimeSpan Timestamp { get; }
  }

  /// <summary>
  /// The runtime began handling a debugger request: its uint32 request type.
  /// </summary>
  public readonly struct DebugIpcStart
  {
    public DebugIpcStart(TimeSpan timestamp, IStreamSection reader)
    {
      Timestamp = timestamp;
      RequestType = reader.ReadUInt32();
    }

    public TimeSpan Timestamp { get; }
    public uint RequestType { get; }
  }

  public readonly struct DebugIpcStop
  {
    public DebugIpcStop(TimeSpan timestamp, IStreamSection reader)
    {
      Timestamp = timestamp;
      RequestType = reader.ReadUInt32();
    }

    public TimeSpan Timestamp { get; }
    public uint RequestType { get; }
  }

  /// <summary>
  /// The runtime began reporting an exception to the debugger: the uint32 thread id.
  /// </summary>
  public readonly struct DebugExceptionStart
  {
    public DebugExceptionStart(TimeSpan timestamp, IStreamSection reader)
    {
      Timestamp = timestamp;
      ThreadId = reader.ReadUInt32();
    }

    public TimeSpan Timestamp { get; }
    public uint ThreadId { get; }
  }

  public readonly struct DebugExceptionStop
  {
    public DebugExceptionStop(TimeSpan timestamp, IStreamSection reader)
    {
      Timestamp = timestamp;
      ThreadId = reader.ReadUInt32();
    }

    public TimeSpan Timestamp { get; }
    public uint ThreadId { get; }
  }

  /// <summary>
  /// How late the runtime checked for debugger messages: an int64 delay in ticks.
  /// </summary>
  public readonly struct MessageCheckDelay
  {
    public MessageCheckDelay(ulong rawTimestamp, TimeSpan timestamp, IStreamSection reader)
    {
      RawTimestamp = rawTimestamp;
      Timestamp = timestamp;
      Delay = TimeSpan.FromTicks(reader.ReadInt64());
    }

    public ulong RawTimestamp { get; }
    public TimeSpan Timestamp { get; }
    public TimeSpan Delay { get; }
  }
}
