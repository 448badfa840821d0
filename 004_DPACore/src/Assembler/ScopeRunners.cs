/*
 * Supplies the runners a scope uses to hold work until it starts. The delayed runner queues
 * actions under a lock until Run, runs them in the order they were added, and after that runs any
 * new action at once; the other runner rejects every call with NotImplementedException. The
 * main-thread helpers create their target signal or property at once but subscribe to the source
 * only through OnRun. Each value then goes through the shell locks on the runner's lifetime.
 */
using System;
using System.Collections.Generic;
using DPA.Core.ControllerScope;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
  public interface ISolutionScope
  {
    void Run();
  }

  /// <summary>
  /// A processing scope as the sessions of its build configuration see it.
  /// </summary>
  public interface IProcessingScope : IProcessorFacade
  {
  }

  /// <summary>
  /// Holds back what the scope's components ask to run on the main thread until the scope runs,
  /// then passes values on through the main thread.
  /// </summary>
  public class DelayedScopeRunner : IScopeRunner
  {
    private readonly Lifetime myLifetime;
    private readonly IShellLocks myLocks;
    private readonly List<Action> myPending = new List<Action>();
    /// <summary>
    /// Set once by Run and never cleared; it decides whether OnRun queues an action or runs it.
    /// </summary>
    private bool myRunning;

    public DelayedScopeRunner(Lifetime lifetime, IShellLocks locks)
    {
      myLifetime = lifetime;
      myLocks = locks;
    }

    public void Run()
    {
      List<Action> pending;
      lock (myPending)
      {
        myRunning = true;
        // The queue is copied and cleared inside the lock but run outside it, so the lock is not
        // held while the actions run and calls to OnRun from other threads are not blocked by
        // them; a second Run finds the queue empty and does nothing.
        pending = new List<Action>(myPending);
        myPending.Clear();
      }
      foreach (var action in pending) action();
    }

    public void OnRun(Action action)
    {
      lock (myPending)
        if (!myRunning)
        {
          myPending.Add(action);
          return;
        }
      // Runs on the caller's thread, outside the lock.
      action();
    }

    public global::JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(global::JetBrains.Collections.Viewable.ISignal<T> sourceSignal)
    {
      var signal = new Signal<T>("MainThread");
      // Values the source fires before Run are not passed on, because the subscription is made
      // only when the queued action runs.
      OnRun(() => sourceSignal.Advise(myLifetime, value => myLocks.ExecuteOrQueue(myLifetime, "MainThreadSignal", () => signal.Fire(value))));
      return signal;
    }

    public global::JetBrains.Collections.Viewable.IViewableProperty<T> GetMainThreadProperty<T>(global::JetBrains.Collections.Viewable.IViewableProperty<T> sourceProperty)
    {
      var property = new global::JetBrains.Collections.Viewable.ViewableProperty<T>();
      OnRun(() => sourceProperty.Advise(myLifetime, value => myLocks.ExecuteOrQueue(myLifetime, "MainThreadProperty", () => property.Value = value)));
      return property;
    }

    public IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default)
    {
      var property = new Property<T>(myLifetime, name, defaultValue);
      // bind is called only when the scope runs, so the source property need not exist yet; until
      // its first value arrives, the returned property holds defaultValue.
      OnRun(() => bind().Advise(myLifetime, value => myLocks.ExecuteOrQueue(myLifetime, name, () => property.Value = value)));
      return property;
    }
  }

  /// <summary>
  /// For scopes that are not run themselves: using it is a mistake.
  /// </summary>
  public class NotImplementedScopeRunner : IScopeRunner
  {
    public void Run() => throw new NotImplementedException($"{nameof(NotImplementedScopeRunner)}.{nameof(Run)}");
    public void OnRun(Action action) => throw new NotImplementedException($"{nameof(NotImplementedScopeRunner)}.{nameof(OnRun)}");

    public global::JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(global::JetBrains.Collections.Viewable.ISignal<T> sourceSignal) =>
      throw new NotImplementedException($"{nameof(NotImplementedScopeRunner)}.{nameof(GetMainThreadSignal)}");

    public global::JetBrains.Collections.Viewable.IViewableProperty<T> GetMainThreadProperty<T>(global::JetBrains.Collections.Viewable.IViewableProperty<T> sourceProperty) =>
      throw new NotImplementedException($"{nameof(NotImplementedScopeRunner)}.{nameof(GetMainThreadProperty)}");

    public IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default) =>
      throw new NotImplementedException($"{nameof(NotImplementedScopeRunner)}.{nameof(GetMainThreadProperty)}");
  }
}
