/*
 * Models one CPU sample as it comes off the event stream. RawSample reads the fixed ids, the
 * caller reads the CallStack that follows, and CompoundSample joins both with the timestamp. A
 * read compound borrows the reader's stack array, so it stays valid only until the next read. To
 * keep it longer, take AllocatePooledCopy and Dispose that copy.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Sampling
{
  /// <summary>
  /// A CPU sample of a thread: uint32 process id and uint32 thread id; its stack follows.
  /// </summary>
  public readonly struct RawSample
  {
    private RawSample(uint processId, uint threadId)
    {
      ProcessId = processId;
      ThreadId = threadId;
    }

    public uint ProcessId { get; }
    public uint ThreadId { get; }

    /// <summary>
    /// C# evaluates arguments left to right, so the process id is always read before the thread id.
    /// </summary>
    public static RawSample Read(IStreamSection reader) => new RawSample(reader.ReadUInt32(), reader.ReadUInt32());
  }

  public readonly struct CompoundSample : IDisposable
  {
    public CompoundSample(TimeSpan timestamp, RawSample sample, CallStack callStack)
    {
      Timestamp = timestamp;
      Sample = sample;
      CallStack = callStack;
    }

    public TimeSpan Timestamp { get; }
    public RawSample Sample { get; }
    public CallStack CallStack { get; }

    /// <summary>
    /// Only the stack is copied into a rented array; the two ids and the timestamp are values
    /// already.
    /// </summary>
    public CompoundSample AllocatePooledCopy() => new CompoundSample(Timestamp, Sample, CallStack.AllocatePooledCopy());

    /// <summary>
    /// Returns the array only for a pooled copy; disposing a compound that was only read does
    /// nothing.
    /// </summary>
    public void Dispose() => CallStack.Return();
  }
}
