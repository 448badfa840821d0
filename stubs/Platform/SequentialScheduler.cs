// Stand-in for the platform's sequential scheduler (JetBrains.Util.Concurrency.Threading): actions
// queued from any thread run one at a time, in order, as tasks of the given task scheduler.
using System;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;

namespace JetBrains.Util.Concurrency.Threading
{
  public class SequentialScheduler : IScheduler
  {
    private readonly TaskScheduler myScheduler;
    private readonly object myLock = new object();
    private Task myLast = Task.CompletedTask;

    public SequentialScheduler(string id, TaskScheduler scheduler)
    {
      Id = id;
      myScheduler = scheduler;
    }

    public string Id { get; }
    public bool IsActive => true;
    public bool OutOfOrderExecution => false;

    public void Queue(Action action)
    {
      lock (myLock)
        myLast = myLast.ContinueWith(_ => action(), default, TaskContinuationOptions.None, myScheduler);
    }
  }
}
