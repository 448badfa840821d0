/*
 * Builds a snapshot of the active thread and of every thread in the app domain, all tagged with
 * the same app domain id and handler frame index. Each raw ICorDebugThread is wrapped and resolved
 * to the manager's thread before being copied, and the input order is kept. The active thread is
 * copied on its own, so if it is also in the app domain list it is copied a second time, and both
 * copies are marked active.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.Snapshot;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Snapshot
{
  public class ThreadsSnapshot : IThreadsSnapshot<ICorThread>
  {
    public static ThreadsSnapshot Create(IThread<ICorThread> activeThread, uint appDomainId, IList<ICorDebugThread> appDomainThreads, IThreadsManager<ICorThread> threadsManager,
      bool isExceptionInMyCode, CorDebuggerSession debuggerSession, int handlerFrameIndex)
    {

      var activeThreadSnapshot = ThreadSnapshot.CopyFrom(activeThread, threadsManager, debuggerSession, activeThread.Id, appDomainId, handlerFrameIndex);
      var threads = appDomainThreads
        .Select(thread => threadsManager.GetThread(CorThread.Create(thread)))
        .Select(thread => ThreadSnapshot.CopyFrom(thread, threadsManager, debuggerSession, activeThread.Id, appDomainId, handlerFrameIndex))
        .ToList();
      return new ThreadsSnapshot(activeThreadSnapshot, threads, isExceptionInMyCode);
    }

    public IReadOnlyList<IThread<ICorThread>> Threads { get; }

    public IThread<ICorThread> ActiveThread { get; }

    public bool IsExceptionInMyCode { get; }

    private ThreadsSnapshot(ThreadSnapshot activeThread, IReadOnlyList<ThreadSnapshot> threads, bool isExceptionInMyCode)
    {
      ActiveThread = activeThread;
      Threads = threads;
      IsExceptionInMyCode = isExceptionInMyCode;
    }
  }
}
