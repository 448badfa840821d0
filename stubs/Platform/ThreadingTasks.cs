// Stand-in for the platform's task and guard helpers (JetBrains.Application.Threading(.Tasks),
// JetBrains.Threading): one reentrancy guard serializes the work that the IDE runs on its main
// thread; queued work runs later on the thread pool under that guard; grouping events fire their
// outgoing side once the incoming side has been quiet for their interval.
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Application.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.Application.Threading
{
  public interface IThreading : IShellLocks
  {
    GroupingEventHosts GroupingEvents { get; }
  }

  [ShellComponent]
  public class ShellThreading : ShellLocks, IThreading
  {
    public ShellThreading() { ReentrancyGuard.Instance.MarkMainThread(); }
    public GroupingEventHosts GroupingEvents { get; } = new GroupingEventHosts();
  }

  public class ReentrancyGuard
  {
    public static readonly ReentrancyGuard Instance = new ReentrancyGuard();
    private readonly object myLock = new object();
    private readonly AsyncLocal<int> myDepth = new AsyncLocal<int>();

    [ThreadStatic] private static bool ourIsMainThread;

    public bool IsGuarded => myDepth.Value > 0;

    /// <summary>The thread that started a shell works as the IDE's main thread, which holds the guard.</summary>
    public void MarkMainThread() => ourIsMainThread = true;

    public void AssertGuarded()
    {
      if (!IsGuarded && !ourIsMainThread) throw new InvalidOperationException("Must run under the reentrancy guard");
    }

    public void Execute(string name, Action action)
    {
      lock (myLock)
      {
        myDepth.Value++;
        try { action(); }
        finally { myDepth.Value--; }
      }
    }
  }

  public class Dispatcher
  {
    public static readonly Dispatcher Instance = new Dispatcher();

    /// <summary>The stand-in has no dispatcher thread: every thread has access.</summary>
    public void AssertAccess() { }
  }

  public class GroupingEvent
  {
    private readonly Lifetime myLifetime;
    private readonly TimeSpan myInterval;
    private readonly Timer myTimer;

    public GroupingEvent(Lifetime lifetime, string name, TimeSpan interval, Action action)
    {
      myLifetime = lifetime;
      myInterval = interval;
      Outgoing = new SimpleSignal(name + ".Outgoing");
      if (action != null) Outgoing.Advise(lifetime, _ => action());
      myTimer = new Timer(_ => { myPending = 0; if (myLifetime.IsAlive) Outgoing.Fire(JetBrains.Core.Unit.Instance); });
      lifetime.OnTermination(myTimer.Dispose);
    }

    public ISimpleSignal Outgoing { get; }

    public void FireIncoming()
    {
      if (myLifetime.IsAlive) myTimer.Change(myInterval, Timeout.InfiniteTimeSpan);
      myPending = 1;
    }

    private int myPending;

    /// <summary>Starts the interval unless one is already running: a stream of changes does not delay the action.</summary>
    public void FireIncomingDontProlongate()
    {
      if (myLifetime.IsAlive && Interlocked.Exchange(ref myPending, 1) == 0) myTimer.Change(myInterval, Timeout.InfiniteTimeSpan);
    }

    /// <summary>Drops the running interval, if any.</summary>
    public void CancelIncoming()
    {
      if (myLifetime.IsAlive) myTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
      myPending = 0;
    }

    public void FireIncoming<T>(T _) => FireIncoming();
  }

  public class GroupingEventHosts
  {
    public GroupingEvent CreateEvent(Lifetime lifetime, string name, TimeSpan interval, JetBrains.Threading.Rgc rgc, Action action) =>
      new GroupingEvent(lifetime, name, interval, action);
  }

  public static class ShellLocksEx
  {
    public static void ExecuteOrQueue(this IShellLocks locks, Lifetime lifetime, string name, Action action)
    {
      if (lifetime.IsAlive) global::JetBrains.Application.Threading.ReentrancyGuard.Instance.Execute(name, action);
    }

    public static void ExecuteOrQueue(this IShellLocks locks, string name, Action action) => locks.ExecuteOrQueue(Lifetime.Eternal, name, action);

    public static Task Queue(this IShellLocks locks, Lifetime lifetime, string name, Action action) =>
      Task.Run(() => locks.ExecuteOrQueue(lifetime, name, action));

    /// <summary>Runs at once unless the caller holds the guard: then queued after it.</summary>
    public static void ExecuteOrQueueWhenNotGuarded(this IShellLocks locks, Lifetime lifetime, string name, Action action)
    {
      if (global::JetBrains.Application.Threading.ReentrancyGuard.Instance.IsGuarded) locks.Queue(lifetime, name, action);
      else locks.ExecuteOrQueue(lifetime, name, action);
    }

    public static GroupingEvent CreateGroupingEvent(this IShellLocks locks, Lifetime lifetime, string name, TimeSpan interval, Action action) =>
      new GroupingEvent(lifetime, name, interval, action);

    public static ReadLockCookie UsingReadLock(this IShellLocks locks) => ReadLockCookie.Create();

    extension(IShellLocks locks)
    {
      public ReentrancyGuard ReentrancyGuard => global::JetBrains.Application.Threading.ReentrancyGuard.Instance;
      public Dispatcher Dispatcher => global::JetBrains.Application.Threading.Dispatcher.Instance;
    }
  }
}

namespace JetBrains.Application.Threading.Tasks
{
  public enum Scheduling { MainGuard, MainDispatcher, FreeThreaded }

  public static class TaskHostEx
  {
    public static Task StartNew(this ITaskHost host, Lifetime lifetime, Scheduling scheduling, Action action) =>
      Task.Factory.StartNew(() => Guarded(scheduling, action), lifetime, TaskCreationOptions.None, host.Scheduler);

    public static Task<T> StartNew<T>(this ITaskHost host, Lifetime lifetime, Scheduling scheduling, Func<T> action) =>
      Task.Factory.StartNew(() =>
      {
        var result = default(T);
        Guarded(scheduling, () => result = action());
        return result;
      }, lifetime, TaskCreationOptions.None, host.Scheduler);

    /// <summary>Work for the main thread runs under the guard, free-threaded work does not.</summary>
    private static void Guarded(Scheduling scheduling, Action action)
    {
      if (scheduling == Scheduling.FreeThreaded) action();
      else global::JetBrains.Application.Threading.ReentrancyGuard.Instance.Execute("Task", action);
    }

    /// <summary>The stand-in has no thread to switch to: continues where it is, unless the lifetime is gone.</summary>
    public static Task YieldToIfNeeded(this ITaskHost host, Lifetime lifetime, Scheduling scheduling = Scheduling.MainGuard) =>
      lifetime.IsAlive ? Task.CompletedTask : Task.FromCanceled(new CancellationToken(true));

    extension(ITaskHost host)
    {
      public TaskScheduler UnguardedMainThreadScheduler => host.Scheduler;
    }
  }
}

namespace JetBrains.Threading
{
  public enum Rgc { Guard, Invariant }

  /// <summary>A lifetime for one block: terminated when disposed.</summary>
  public class TransientLifetime : IDisposable
  {
    private readonly LifetimeDefinition myDefinition;

    public TransientLifetime(Lifetime parent) { myDefinition = Lifetime.Define(parent); }
    public TransientLifetime(string id) { myDefinition = Lifetime.Define(id); }

    public Lifetime Lifetime => myDefinition.Lifetime;
    public static implicit operator Lifetime(TransientLifetime lifetime) => lifetime.Lifetime;
    public void Dispose() => myDefinition.Terminate();
  }

  public static class TaskRunEx
  {
    /// <summary>Waits for the task; its failure comes out as an AggregateException.</summary>
    public static void RunOrSleep(this Task task) => task.Wait();
    public static void RunOrSleepRecursively(this Task task) => task.Wait();
  }

  public static class GroupingEventEx
  {
    /// <summary>Copies the source into the target when the grouping event fires, the current value first when asked.</summary>
    public static void FlowIntoViaGroupingEvent<T>(this IProperty<T> source, Lifetime lifetime, IProperty<T> target, Application.Threading.GroupingEvent groupingEvent, bool initialFlow)
    {
      source.Change.Advise(lifetime, _ => groupingEvent.FireIncoming());
      groupingEvent.Outgoing.Advise(lifetime, _ => target.SetValue(source.Value));
      if (initialFlow) target.SetValue(source.Value);
    }
  }
}

namespace JetBrains.Util.Threading.Tasks { internal static class NamespaceMarker { } }
