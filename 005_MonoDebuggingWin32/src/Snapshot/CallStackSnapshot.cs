/*
 * Copies a live call stack into a detached snapshot. Each regular frame and each async frame is
 * turned into a FrameSnapshot by FrameSnapshot.CopyFrom, using the same session, active-thread
 * flag and handler frame index. The private constructor then points every copied frame's CallStack
 * back at the new snapshot. TopFrame is the first copied regular frame, or null when the source
 * has no frames.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Win32.Snapshot
{
  public class CallStackSnapshot : ICallStack
  {
    public static CallStackSnapshot CopyFrom(ICallStack callStack, CorDebuggerSession debuggerSession,
      bool isActiveThread, int handlerFrameIndex)
    {
      var frameSnapshots = callStack.Frames.Select(frame =>
        FrameSnapshot.CopyFrom(frame, debuggerSession, isActiveThread, handlerFrameIndex))
        .ToList();

      var asyncFrameSnapshots = callStack.AsyncFrames.Select(stackFrame =>
        FrameSnapshot.CopyFrom(stackFrame, debuggerSession, isActiveThread, handlerFrameIndex))
        .ToList();

      // FrameCount comes from the source stack's own count; it is not recomputed from the copied
      // list.
      return new CallStackSnapshot(frameSnapshots, frameSnapshots.FirstOrDefault(), callStack.FrameCount,
        asyncFrameSnapshots);
    }

    /// <summary>
    /// The constructor does not set Thread, so it stays null until a caller assigns it.
    /// </summary>
    public IThread? Thread { get; set; }
    public IReadOnlyList<IStackFrame> Frames { get; }
    public IStackFrame? TopFrame { get; }
    public int FrameCount { get; }
    public IReadOnlyList<IStackFrame> AsyncFrames { get; }

    private CallStackSnapshot(IReadOnlyList<FrameSnapshot> frames, IStackFrame? topFrame, int frameCount,
      IReadOnlyList<FrameSnapshot> asyncFrames)
    {
      Frames = frames;
      TopFrame = topFrame;
      FrameCount = frameCount;
      AsyncFrames = asyncFrames;

      foreach (var frame in frames)
        frame.CallStack = this;

      foreach (var frame in asyncFrames)
        frame.CallStack = this;
    }
  }
}
