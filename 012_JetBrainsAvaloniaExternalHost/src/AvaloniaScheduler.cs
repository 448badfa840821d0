/*
 * Runs queued actions one at a time, in the order they were queued, on a single dedicated
 * background thread that drains a blocking queue. Queue may be called from any thread. When the
 * lifetime given to the constructor terminates, adding stops and the thread runs whatever is still
 * queued, then exits. Any Queue call after that drops its action silently. IsActive tells a caller
 * whether it is already running on that thread.
 */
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

public class AvaloniaScheduler : IScheduler
{
  private readonly ILogger _logger;
  private readonly BlockingCollection<Action> _tasks;
  private readonly Thread _thread;

  public AvaloniaScheduler(Lifetime lifetime, [CanBeNull] string name)
  {
    _logger = Logger.GetLogger(nameof(AvaloniaScheduler));
    _tasks = new BlockingCollection<Action>();
    // Once the lifetime terminates, the consuming loop ends as soon as the queue is empty.
    lifetime.OnTermination(() => _tasks.CompleteAdding());

    _thread = new Thread(_ => SchedulerLoop()) { IsBackground = true, Name = name };
    _thread.Start();
  }

  private void SchedulerLoop()
  {
    try
    {
      // Blocks until an action arrives or adding is completed; an action that throws is logged
      // and the loop goes on with the next one.
      foreach (var action in _tasks.GetConsumingEnumerable())
      {
        try
        {
          action();
        }
        catch (Exception ex)
        {
          _logger.LogException(ex);
        }
      }
    }
    catch (Exception ex)
    {
      _logger.LogException(ex);
    }
  }

  public virtual void Queue([NotNull] Action action)
  {
    try { _tasks.TryAdd(action); }
    catch (InvalidOperationException) { } // adding has been completed
  }

  public virtual bool IsActive => Thread.CurrentThread == _thread;

  public virtual bool OutOfOrderExecution => false;
}
