using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.Threads
{
  /// <summary>A thread as the backend sees it: the front end's thread plus its engine adapter.</summary>
  public interface IThread : Client.Threads.IThread
  {
    IThreadPhysicalAdapter PhysicalAdapter { get; }
    IValueReference ActiveException { get; }
  }

  public interface IThread<out TThread> : IThread
  {
    TThread Thread { get; }
  }

  /// <summary>The engine side of one thread.</summary>
  public interface IThreadPhysicalAdapter
  {
    long GetId();
    string GetName();
    IValueReference GetActiveExceptionReference();
  }

  public interface IThreadPhysicalAdapter<out TValue> : IThreadPhysicalAdapter
  {
    /// <summary>The exception being thrown on the thread, or null.</summary>
    TValue GetActiveException();
  }

  /// <summary>Creates the engine adapter and the call stack of a thread wrapper.</summary>
  public interface IThreadShimsFactory<TThread>
  {
    IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<TThread> thread);
    ICallStack CreateCallStack(IThread<TThread> thread);
  }

  /// <summary>Threads as they were when a snapshot was taken.</summary>
  public interface IThreadsSnapshot<TThread>
  {
    IReadOnlyList<IThread<TThread>> Threads { get; }
    IThread<TThread> ActiveThread { get; }
  }

  /// <summary>May take over a resume of the debuggee; true means it did.</summary>
  public interface IContinueHandler
  {
    bool InterceptContinue();
  }

  public interface IThreadsManager<TThread> : Client.Threads.IThreadsManager
  {
    new IThread<TThread> ActiveThread { get; }
    new IReadOnlyList<IThread<TThread>> Threads { get; }
    new IThread<TThread> GetThreadById(long id);
    IThread<TThread> GetThread(TThread thread);
    IThread<TThread> GetActiveThreadIgnoreSnapshots();
    IReadOnlyList<IThread<TThread>> GetThreadsIgnoreSnapshots();
    void SetActiveThread(IThread<TThread> thread);
    void SetActiveThread(long threadId);
    void SetActiveThread(TThread thread);
    void ContinueAllThreadsWithTimeStamp();
    void ContinueWithTimeStamp();
    void SetThreadsSnapshotState(IThreadsSnapshot<TThread> threadsSnapshot);
    void ClearSnapshot();
    bool IsThreadSuspended(IThread<TThread> thread);
    bool IsThreadSuspended(uint threadId);
  }
}
