// Stand-in for the task helpers of the profilers' common library (JetBrains.Common.Util.Tasks,
// JetBrains.Common.Util.Tasks.Impl): a lifetime for asynchronous work that cancels a token when it
// ends, and a priority scheduler whose groups share a limited number of running tasks, the group
// created last being served first; and a property that takes one value (JetBrains.Common.Util.Threading).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.Tasks
{
  public class AsyncLifetime
  {
    private readonly LifetimeDefinition myDefinition;

    public AsyncLifetime(Lifetime parent, string name)
    {
      myDefinition = Lifetime.Define(parent, name);
    }

    public Lifetime Instance => myDefinition.Lifetime;
    public CancellationToken Token => myDefinition.Lifetime.ToCancellationToken();

    public void Terminate() => myDefinition.Terminate();

    public static implicit operator Lifetime(AsyncLifetime lifetime) => lifetime.Instance;

    public override string ToString() => $"AsyncLifetime '{myDefinition.Id}'";
  }
}

namespace JetBrains.Common.Util.Tasks.Impl
{
  public class PriorityTaskScheduler
  {
    private readonly int myConcurrencyLevel;
    private readonly TaskScheduler myTarget;
    private readonly bool myAllowInlining;
    private readonly List<Group> myGroups = new List<Group>();
    private int myRunning;

    public PriorityTaskScheduler(AsyncLifetime lifetime, int concurrencyLevel, TaskScheduler target, bool allowInlining)
    {
      myConcurrencyLevel = concurrencyLevel;
      myTarget = target;
      myAllowInlining = allowInlining;
    }

    /// <summary>A scheduler whose tasks come before those of every group created earlier.</summary>
    public TaskScheduler CreateGroup(AsyncLifetime lifetime)
    {
      var group = new Group(this);
      lock (myGroups) myGroups.Insert(0, group);
      lifetime.Instance.OnTermination(() =>
      {
        lock (myGroups) myGroups.Remove(group);
      });
      return group;
    }

    private void Pump()
    {
      Task next = null;
      Group owner = null;
      lock (myGroups)
      {
        if (myRunning >= myConcurrencyLevel) return;
        owner = myGroups.FirstOrDefault(group => group.Queue.Count > 0);
        if (owner == null) return;
        next = owner.Queue.Dequeue();
        myRunning++;
      }
      Task.Factory.StartNew(() =>
      {
        try { owner.Run(next); }
        finally
        {
          lock (myGroups) myRunning--;
          Pump();
        }
      }, CancellationToken.None, TaskCreationOptions.None, myTarget);
    }

    private class Group : TaskScheduler
    {
      private readonly PriorityTaskScheduler myOwner;
      public readonly Queue<Task> Queue = new Queue<Task>();

      public Group(PriorityTaskScheduler owner) { myOwner = owner; }

      public override int MaximumConcurrencyLevel => myOwner.myConcurrencyLevel;

      public void Run(Task task) => TryExecuteTask(task);

      protected override void QueueTask(Task task)
      {
        lock (myOwner.myGroups) Queue.Enqueue(task);
        myOwner.Pump();
      }

      protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
        myOwner.myAllowInlining && !taskWasPreviouslyQueued && TryExecuteTask(task);

      protected override IEnumerable<Task> GetScheduledTasks()
      {
        lock (myOwner.myGroups) return Queue.ToArray();
      }
    }
  }
}

namespace JetBrains.Common.Util.Threading
{
  using System;
  using JetBrains.Collections.Viewable;

  /// <summary>
  /// A property that takes one value; setting it again fails.
  /// </summary>
  public class WriteOnceProperty<T> : IViewableProperty<T>
  {
    private readonly ViewableProperty<T> myProperty = new ViewableProperty<T>();

    public bool HasValue => myProperty.HasValue;
    public ISource<T> Change => myProperty.Change;

    public T Value
    {
      get => myProperty.Value;
      set
      {
        lock (myProperty)
        {
          if (myProperty.HasValue) throw new InvalidOperationException("The property already has a value");
          myProperty.Value = value;
        }
      }
    }

    public void Advise(Lifetime lifetime, Action<T> handler) => myProperty.Advise(lifetime, handler);
  }
}
