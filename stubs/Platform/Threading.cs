// Stand-in for the platform's threading (JetBrains.Application.Threading, and the read lock cookie
// of JetBrains.ReSharper.Resources.Shell): the main thread is the one that created the shell, and
// background tasks run on the default task scheduler.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JetBrains.Application.Threading
{
  public interface IShellLocks
  {
    bool IsMainThread { get; }
    void AssertMainThread();
    ITaskHost Tasks { get; }
  }

  public interface ITaskHost
  {
    TaskScheduler Scheduler { get; }
  }

  [ShellComponent]
  public class ShellLocks : IShellLocks, ITaskHost
  {
    private readonly Thread myMainThread = Thread.CurrentThread;

    public bool IsMainThread => Thread.CurrentThread == myMainThread;

    public void AssertMainThread()
    {
      if (!IsMainThread)
        throw new InvalidOperationException($"Must be called on the main thread '{myMainThread.Name ?? myMainThread.ManagedThreadId.ToString()}'");
    }

    public ITaskHost Tasks => this;
    public TaskScheduler Scheduler => TaskScheduler.Default;
  }
}

namespace JetBrains.ReSharper.Resources.Shell
{
  /// <summary>The read lock over the solution model: one writer or many readers at a time.</summary>
  public readonly struct ReadLockCookie : IDisposable
  {
    private static readonly ReaderWriterLockSlim ourLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    public static ReadLockCookie Create()
    {
      ourLock.EnterReadLock();
      return new ReadLockCookie();
    }

    public void Dispose() => ourLock.ExitReadLock();
  }
}
