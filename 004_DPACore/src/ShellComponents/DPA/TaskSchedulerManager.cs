/*
 * Owns one shared priority scheduler, built over the shell's task scheduler with the concurrency
 * level set to 1. It hands out lightweight schedulers that are each a group inside that shared
 * one. Each handed-out scheduler is tied to the caller's lifetime, while the shared one is tied to
 * the component's lifetime.
 */
using System;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.Tasks;
using JetBrains.Common.Util.Tasks.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.Lifetimes;

namespace DPA.Core.ShellComponents.DPA;

[ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
public class TaskSchedulerManager : ITaskSchedulerManager {
  private const int ConcurrencyLevel = 1;

  private readonly PriorityTaskScheduler myPriorityTaskScheduler;

  public TaskSchedulerManager(IShellLocks shellLocks, Lifetime lifetime) {
    var asyncLifetime = new AsyncLifetime(lifetime, "TaskSchedulerManager");
    // Only one PriorityTaskScheduler is built, so every scheduler made by CreateTaskScheduler
    // draws on the same instance and the same concurrency setting.
    myPriorityTaskScheduler = new PriorityTaskScheduler(asyncLifetime,
      ConcurrencyLevel, shellLocks.Tasks.Scheduler, false);
  }

  public ITaskScheduler CreateTaskScheduler(Lifetime lifetime, [global::JetBrains.Annotations.CanBeNull] Func<IDisposable>? taskBracketsFactory, string? moniker) {
    var asyncLifetime = new AsyncLifetime(lifetime, "TaskScheduler");

    // The group's AsyncLifetime wraps the caller's lifetime, so ending that lifetime ends only
    // this group and not the shared scheduler.
    return new TaskScheduler(lifetime, this, myPriorityTaskScheduler.CreateGroup(asyncLifetime), taskBracketsFactory, moniker);
  }
}
