/*
 * Shell-wide component that owns one PriorityTaskScheduler, with a concurrency level of 1, on top
 * of the shell's task scheduler. It hands out per-caller schedulers, each backed by a new group of
 * that single scheduler, so all of them share it.
 */
using System;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.Tasks;
using JetBrains.Common.Util.Tasks.Impl;
using JetBrains.Lifetimes;

namespace DPA.Core.ShellComponents
{
  [ShellComponent]
  public class TaskSchedulerManager : ITaskSchedulerManager
  {
    private readonly PriorityTaskScheduler myPriorityTaskScheduler;
    private const int ConcurrencyLevel = 1;

    public TaskSchedulerManager(Lifetime lifetime, IShellLocks shellLocks)
    {
      var lf = new AsyncLifetime(lifetime, nameof(TaskSchedulerManager));

      myPriorityTaskScheduler = new PriorityTaskScheduler(lf, ConcurrencyLevel, shellLocks.Tasks.Scheduler, false);
    }


    public ITaskScheduler CreateTaskScheduler(Lifetime lifetime, [CanBeNull] Func<IDisposable> taskBracketsFactory)
    {
      var lf = new AsyncLifetime(lifetime, nameof(TaskSchedulerManager));
      // Each call makes a new group bound to the caller's lifetime; the optional bracket factory
      // is passed unchanged to the TaskScheduler.
      return new TaskScheduler(lifetime, this, myPriorityTaskScheduler.CreateGroup(lf), taskBracketsFactory);
    }
  }
}
