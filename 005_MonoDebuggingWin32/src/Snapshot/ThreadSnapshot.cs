/*
 * Freezes one thread's id, name, suspension flag, debug state and call stack, and links back to
 * the live thread through the threads manager when values or the active exception are needed.
 * Whether the thread is the active one is decided at capture by comparing ids, and that flag
 * selects how the live thread is found later. The constructor sets the call stack's Thread to this
 * snapshot, which the frame snapshots rely on to reach the live thread.
 */
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Snapshot
{
  public class ThreadSnapshot : IThread<ICorThread>
  {
    private readonly bool myIsSuspended;
    private readonly IThreadsManager<ICorThread> myThreadsManager;

    public static ThreadSnapshot CopyFrom(IThread<ICorThread> thread, IThreadsManager<ICorThread> threadsManager, CorDebuggerSession debuggerSession, long activeThreadId,
      uint appDomainId, int handlerFrameIndex)
    {
      var id = thread.Id;
      var name = thread.Name;
      var isActive = activeThreadId == id;
      var callStack = CallStackSnapshot.CopyFrom(thread.CallStack, debuggerSession, isActive, handlerFrameIndex);
      var isSuspended = thread.IsSuspended();
      CorDebugThreadState corDebugThreadState = thread.Thread.Thread.GetDebugState();
      return new ThreadSnapshot(id, name, callStack, isActive, isSuspended, corDebugThreadState, appDomainId, threadsManager);
    }

    public long Id { get; }
    public string Name { get; }
    public ICallStack CallStack { get; }
    public bool IsActive { get; }
    public uint AppDomainId { get; }

    public void SetActive()
    {
    }

    /// <summary>
    /// The active exception is not captured. It is read from the live thread on each call, so it is
    /// null, and HasActiveException is false, once that thread is gone.
    /// </summary>
    public IValueReference ActiveException => GetMatchingRealThread()?.ActiveException;

    public bool IsSuspended() => myIsSuspended;

    public IThreadPhysicalAdapter PhysicalAdapter => this;

    public IThread<ICorThread> GetMatchingRealThread()
    {
      // A non-active thread is searched by Id among the live threads, skipping snapshot threads,
      // and yields null if it has exited.
      if (!IsActive)
        return myThreadsManager.GetThreadsIgnoreSnapshots().FirstOrDefault(thread => thread.Id == Id);
      return myThreadsManager.GetActiveThreadIgnoreSnapshots();
    }

    public long GetId() => Id;

    public string GetName() => Name;

    public bool HasActiveException
    {
      get { return ActiveException != null; }
    }

    public IValueReference GetActiveExceptionReference()
    {
      return ActiveException;
    }

    private ThreadSnapshot(long id, string name, CallStackSnapshot callStack, bool isActive, bool isSuspended, CorDebugThreadState corDebugThreadState,
      uint appDomainId, IThreadsManager<ICorThread> threadsManager)
    {
      myIsSuspended = isSuspended;
      myThreadsManager = threadsManager;
      Id = id;
      Name = name;
      CallStack = callStack;
      IsActive = isActive;
      AppDomainId = appDomainId;
      Thread = new RawThreadSnapshot((uint) id, corDebugThreadState);
      callStack.Thread = this;
    }

    public ICorThread Thread { get; }
  }
}
