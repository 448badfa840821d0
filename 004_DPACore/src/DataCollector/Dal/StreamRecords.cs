using System;
using System.Buffers;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Common.Util.MemoryMappedStorage;

namespace DPA.Core.DataCollector.Dal
{
  /// <summary>
  /// Error codes of a session header; any other non-zero value is a collector failure.
  /// </summary>
  public static class StatusCode
  {
    public const int OK = 0;
    public const int Cancel = 1;
  }

  /// <summary>
  /// The record every event starts with: a 64-bit timestamp, then the event type byte.
  /// </summary>
  public readonly struct Event
  {
    public Event(ulong timestamp, byte type)
    {
      Timestamp = timestamp;
      Type = (EventType) type;
    }

    public ulong Timestamp { get; }
    public EventType Type { get; }

    public static Event Read(IStreamSection section) => new Event(section.ReadUInt64(), section.ReadByte());

    public override string ToString() => $"{Type}@{Timestamp}";
  }

  /// <summary>
  /// Instruction pointers of a stack, innermost first: an int32 count, then 64-bit addresses. A read
  /// stack shares the reader's cache array; keep a pooled copy to hold it past the next read.
  /// </summary>
  public readonly struct CallStack
  {
    private readonly bool myPooled;

    private CallStack(ulong[] frames, int count, bool pooled)
    {
      Frames = frames;
      Count = count;
      myPooled = pooled;
    }

    public ulong[] Frames { get; }
    public int Count { get; }

    public ReadOnlySpan<ulong> InstructionPointers => new ReadOnlySpan<ulong>(Frames, 0, Count);

    public static CallStack Read(IStreamSection section, ref ulong[] cache)
    {
      var count = section.ReadInt32();
      if (cache.Length < count)
        cache = new ulong[Math.Max(count, cache.Length * 2)];
      section.ReadArray(cache, 0, count);
      return new CallStack(cache, count, false);
    }

    public CallStack AllocatePooledCopy()
    {
      var frames = ArrayPool<ulong>.Shared.Rent(Math.Max(Count, 1));
      Array.Copy(Frames, frames, Count);
      return new CallStack(frames, Count, true);
    }

    /// <summary>
    /// Gives a pooled copy's array back; a stack that was only read has nothing to give back.
    /// </summary>
    public void Return()
    {
      if (myPooled)
        ArrayPool<ulong>.Shared.Return(Frames);
    }
  }

  /// <summary>
  /// Written by the collector into the global section header: int32 process id, uint32 collect
  /// flags, int32 error code and a byte that is 1 when the collector delivers events in order.
  /// </summary>
  public class SessionHeader
  {
    public SessionHeader(int processId, CollectFlags flags, int errorCode, bool eventsOrdered)
    {
      ProcessId = processId;
      Flags = flags;
      ErrorCode = errorCode;
      EventsOrdered = eventsOrdered;
    }

    public int ProcessId { get; }
    public CollectFlags Flags { get; }
    public int ErrorCode { get; }
    public bool EventsOrdered { get; }
    public bool WithRundown => Flags.HasFlag(CollectFlags.RundownMetadata);

    public static SessionHeader Read(IStreamContentReader reader) =>
      new SessionHeader(reader.ReadInt32(), (CollectFlags) reader.ReadUInt32(), reader.ReadInt32(), reader.ReadByte() != 0);

    public override string ToString() => $"pid: {ProcessId} flags: {Flags} error: {ErrorCode} ordered: {EventsOrdered}";
  }

  /// <summary>
  /// Ticks per second of the clock that stamped the events: an int64.
  /// </summary>
  public readonly struct TimerResolution
  {
    public TimerResolution(IStreamSection section) => Frequency = section.ReadInt64();

    public long Frequency { get; }

    public TimeSpan ToTimeSpan(ulong ticks) => TimeSpan.FromTicks((long) ((UInt128) ticks * TimeSpan.TicksPerSecond / (ulong) Frequency));
  }

  /// <summary>
  /// The wall-clock start of the session (int64 UTC ticks) and the event clock reading taken at that
  /// moment (int64).
  /// </summary>
  public readonly struct SessionStartInfo
  {
    public SessionStartInfo(IStreamSection section)
    {
      SessionStartDateTime = new DateTime(section.ReadInt64(), DateTimeKind.Utc);
      QpcSyncTime = section.ReadInt64();
    }

    public DateTime SessionStartDateTime { get; }
    public long QpcSyncTime { get; }
  }
}
