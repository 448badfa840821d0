// Stand-in for the lifetimes library helpers the runtime-analysis core calls (JetBrains.Lifetimes,
// JetBrains.Threading, JetBrains.Util.Special): running an action, or computing a value, only while a lifetime is alive,
// adjusting its definition, and fire-and-forget tasks whose failures are logged instead of lost.
using System;
using System.Threading.Tasks;
using JetBrains.Diagnostics;

namespace JetBrains.Lifetimes
{
  public readonly struct LifetimeExecuteResult<T>
  {
    public LifetimeExecuteResult(bool succeed, T value) { Succeed = succeed; Value = value; }
    public bool Succeed { get; }
    public T Value { get; }
    public override string ToString() => Succeed ? $"Succeed: {Value}" : "Not executed";
  }

  public static class LifetimeTryEx
  {
    public static LifetimeExecuteCookie TryExecute(this Lifetime lifetime, Action action)
    {
      if (!lifetime.IsAlive) return new LifetimeExecuteCookie(false);
      action();
      return new LifetimeExecuteCookie(true);
    }

    public static LifetimeExecuteResult<T> TryExecute<T>(this Lifetime lifetime, Func<T> action) =>
      lifetime.IsAlive ? new LifetimeExecuteResult<T>(true, action()) : new LifetimeExecuteResult<T>(false, default);
  }
}

namespace JetBrains.Threading
{
  public static class TaskEx
  {
    private static readonly ILog ourLog = Log.GetLog("TaskEx");

    public static void NoAwait(this Task task) =>
      task?.ContinueWith(t => ourLog.Error(t.Exception, "Not awaited task failed"), TaskContinuationOptions.OnlyOnFaulted);

    public static bool IsSucceededEx(this Task task) => task.Status == TaskStatus.RanToCompletion;

    public static bool IsCancelledEx(this Task task) => task.IsCanceled ||
                                                        task.IsFaulted && task.Exception?.GetBaseException() is OperationCanceledException;
  }
}

namespace JetBrains.Util.Special
{
  using JetBrains.Lifetimes;

  public static class LifetimeWithEx
  {
    /// <summary>Lets the caller adjust the lifetime's definition, as naming it, and returns the lifetime.</summary>
    public static Lifetime With(this Lifetime lifetime, Action<LifetimeDefinition> adjust)
    {
      adjust(lifetime.Def);
      return lifetime;
    }
  }
}
