/*
 * Stands in for a live thread inside a snapshot, returning only the thread id and debug state
 * recorded at capture; asking for the underlying ICorDebugThread throws NotSupportedException.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Snapshot
{
  public class RawThreadSnapshot : ICorThread
  {
    private readonly CorDebugThreadState myThreadState;

    public RawThreadSnapshot(uint threadId, CorDebugThreadState threadState)
    {
      myThreadState = threadState;
      ThreadId = threadId;
    }

    public ICorDebugThread Thread
    {
      get { throw new NotSupportedException();  }
    }

    public uint ThreadId { get; }
    public CorDebugThreadState GetDebugState() => myThreadState;
  }
}
