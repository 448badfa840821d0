// Stand-in for the schedulers of the lifetimes library (JetBrains.Collections.Viewable): a queue of
// actions that a protocol or a reactive entity runs its handlers on.
using System;

namespace JetBrains.Collections.Viewable
{
  public interface IScheduler
  {
    void Queue(Action action);
    bool IsActive { get; }
    bool OutOfOrderExecution { get; }
  }

  /// <summary>Runs each action at once on the calling thread.</summary>
  public class SynchronousScheduler : IScheduler
  {
    public static readonly SynchronousScheduler Instance = new SynchronousScheduler();

    public void Queue(Action action) => action();
    public bool IsActive => true;
    public bool OutOfOrderExecution => false;
  }
}
