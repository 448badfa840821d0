using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Common.Util.Tasks;
using JetBrains.Lifetimes;

namespace DPA.Core.Util.Tasks
{
  /// <summary>
  /// Runs work as tasks; the work of a lifetime that has ended is cancelled.
  /// </summary>
  public interface ITaskScheduler
  {
    Task<T> Schedule<T>(AsyncLifetime lifetime, Func<CancellationToken, T> action);
    Task Schedule(AsyncLifetime lifetime, Action<CancellationToken> action);

    /// <summary>
    /// Bound only to the scheduler's own lifetime.
    /// </summary>
    Task ScheduleWithGlobalLifetime(Action<CancellationToken> action);
  }

  public interface ITaskSchedulerManager
  {
    /// <summary>
    /// Each task of the scheduler runs inside the brackets the factory makes, when there is one.
    /// </summary>
    ITaskScheduler CreateTaskScheduler(Lifetime lifetime, Func<IDisposable> taskBracketsFactory, string moniker = null);
  }

  /// <summary>
  /// A scheduler that queues its work on a group of the manager's priority scheduler.
  /// </summary>
  public class TaskScheduler : ITaskScheduler
  {
    private readonly Lifetime myLifetime;
    private readonly System.Threading.Tasks.TaskScheduler myGroup;
    private readonly Func<IDisposable> myTaskBracketsFactory;

    public TaskScheduler(Lifetime lifetime, ITaskSchedulerManager manager, System.Threading.Tasks.TaskScheduler group,
      Func<IDisposable> taskBracketsFactory, string moniker = null)
    {
      myLifetime = lifetime;
      myGroup = group;
      myTaskBracketsFactory = taskBracketsFactory;
      Moniker = moniker;
    }

    public string Moniker { get; }

    public Task<T> Schedule<T>(AsyncLifetime lifetime, Func<CancellationToken, T> action)
    {
      var token = CancellationTokenSource.CreateLinkedTokenSource(lifetime.Token, myLifetime.ToCancellationToken()).Token;
      return Task.Factory.StartNew(() =>
      {
        token.ThrowIfCancellationRequested();
        using (myTaskBracketsFactory?.Invoke())
          return action(token);
      }, token, TaskCreationOptions.None, myGroup);
    }

    public Task Schedule(AsyncLifetime lifetime, Action<CancellationToken> action) =>
      Schedule(lifetime, token =>
      {
        action(token);
        return true;
      });

    public Task ScheduleWithGlobalLifetime(Action<CancellationToken> action) => Schedule(new AsyncLifetime(myLifetime, Moniker ?? "Global"), action);

    public override string ToString() => $"TaskScheduler '{Moniker}'";
  }
}
