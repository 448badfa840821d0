using System;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.RuntimeEventProcessing;

public enum PostponedTaskPriority
{
  Low,
  Normal,
  High
}

/// <summary>
/// A runtime event that arrived for a suspended thread; <see cref="Task"/> runs its handler and
/// tells whether the process must stay stopped.
/// </summary>
public class PostponedTask
{
  public PostponedTask(string taskName, uint threadId, Func<bool> task, PostponedTaskPriority priority, bool isStopTaskPossibly)
  {
    TaskName = taskName;
    ThreadId = threadId;
    Task = task;
    Priority = priority;
    IsStopTaskPossibly = isStopTaskPossibly;
  }

  public string TaskName { get; }
  public uint ThreadId { get; }
  public Func<bool> Task { get; }
  public PostponedTaskPriority Priority { get; }
  public bool IsStopTaskPossibly { get; }
}

public class FrameIPChangeArg
{
  public FrameIPChangeArg(ICorDebugThread thread, ICorDebugILFrame frame, int oldOffset, int newOffset)
  {
    Thread = thread;
    Frame = frame;
    OldOffset = oldOffset;
    NewOffset = newOffset;
  }

  public ICorDebugThread Thread { get; }
  public ICorDebugILFrame Frame { get; }
  public int OldOffset { get; }
  public int NewOffset { get; }
}
