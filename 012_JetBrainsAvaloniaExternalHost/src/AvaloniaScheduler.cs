using System;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Logger = JetBrains.Util.Logging.Logger;

namespace JetBrains.AvaloniaExternal.Host;

/// <summary>
/// Runs queued actions one at a time, in order, on a single dedicated background thread; work
/// queued from any thread runs there.
/// </summary>
public class AvaloniaScheduler : IScheduler
{
  private readonly ILogger _logger;
  private readonly BlockingCollection<Action> _tasks;

  public AvaloniaScheduler(Lifetime lifetime, [CanBeNull] string name)
  {
    _logger = Logger.GetLogger(nameof(AvaloniaScheduler));
    _tasks = new BlockingCollection<Action>();
    // Ending the lifetime stops new work and lets the loop drain what is already queued, then
    // exit.
    lifetime.OnTermination(() => _tasks.CompleteAdding());

    new Thread(_ => SchedulerLoop()) { IsBackground = true, Name = name }.Start();
  }

  private void SchedulerLoop()
  {
    try
    {
      // Blocks until an action arrives or adding is completed; one throwing action ends the loop,
      // so nothing queued later runs.
      foreach (var action in _tasks.GetConsumingEnumerable())
      {
        action();
      }
    }
    catch (Exception ex)
    {
      _logger.LogException(ex);
    }
  }

  /// <summary>
  /// After the lifetime ends, TryAdd fails and the action is dropped without error.
  /// </summary>
  public virtual void Queue([NotNull] Action action)
  {
    try { _tasks.TryAdd(action); }
    catch (InvalidOperationException) { } // adding has been completed
  }

  public virtual bool IsActive => true;

  public virtual bool OutOfOrderExecution => false;
}
