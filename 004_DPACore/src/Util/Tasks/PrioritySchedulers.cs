/*
 * Builds three task schedulers, Low, High and Urgent, from the manager. All of them live under one
 * child lifetime and wrap their tasks with the statistics collector's ProcessingThread bracket.
 */
using System;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Util.Tasks
{
  [UsedImplicitly]
  public class PrioritySchedulers
  {
    public readonly ITaskScheduler Low;
    public readonly ITaskScheduler High;
    public readonly ITaskScheduler Urgent;

    public PrioritySchedulers(Lifetime lifetime, ITaskSchedulerManager manager, IProcessingStatisticsCollector processingStatistics)
    {
      LifetimeDefinition def = Lifetime.Define(lifetime, nameof(PrioritySchedulers));
      // The three calls differ only in the moniker given to each scheduler's lifetime.
      Low = AddSchedulerWithHighestPriority(def.Lifetime, manager, "Low", processingStatistics.ProcessingThread);
      High = AddSchedulerWithHighestPriority(def.Lifetime, manager, "High", processingStatistics.ProcessingThread);
      Urgent = AddSchedulerWithHighestPriority(def.Lifetime, manager, "Urgent", processingStatistics.ProcessingThread);
    }
    

    private static ITaskScheduler AddSchedulerWithHighestPriority(Lifetime lifetime, ITaskSchedulerManager manager, string moniker, [CanBeNull] Func<IDisposable> taskBracketsFactory)
    {
      // Each scheduler gets its own AsyncLifetime named after the moniker and nested in the shared
      // definition's lifetime, so terminating that definition ends all three.
      return manager.CreateTaskScheduler(new global::JetBrains.Common.Util.Tasks.AsyncLifetime(lifetime, moniker), taskBracketsFactory);
    }
  }
}
