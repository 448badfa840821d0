using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Win32k
{
  /// <summary>
  /// A context switch: uint32 id of the thread switched out and of the thread switched in; the
  /// stack of the thread switched in follows.
  /// </summary>
  public readonly struct RawCSwitch
  {
    private RawCSwitch(uint oldThreadId, uint newThreadId)
    {
      OldThreadId = oldThreadId;
      NewThreadId = newThreadId;
    }

    public uint OldThreadId { get; }
    public uint NewThreadId { get; }

    public static RawCSwitch Read(IStreamSection reader) => new RawCSwitch(reader.ReadUInt32(), reader.ReadUInt32());
  }

  public readonly struct CompoundCSwitch : IDisposable
  {
    public CompoundCSwitch(TimeSpan timestamp, RawCSwitch cSwitch, CallStack callStack)
    {
      Timestamp = timestamp;
      CSwitch = cSwitch;
      CallStack = callStack;
    }

    public TimeSpan Timestamp { get; }
    public RawCSwitch CSwitch { get; }
    public CallStack CallStack { get; }

    public CompoundCSwitch AllocatePooledCopy() => new CompoundCSwitch(Timestamp, CSwitch, CallStack.AllocatePooledCopy());

    public void Dispose() => CallStack.Return();
  }
}
