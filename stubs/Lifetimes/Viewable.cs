// Stand-in for the reactive part of the lifetimes library (JetBrains.Collections.Viewable):
// sources, signals and viewable properties whose subscriptions end with a lifetime.
using System;
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public interface ISource<out T>
  {
    void Advise(Lifetime lifetime, Action<T> handler);
  }

  public interface ISignal<T> : ISource<T>
  {
    void Fire(T value);
  }

  public class Signal<T> : ISignal<T>
  {
    private readonly List<Action<T>> myHandlers = new List<Action<T>>();

    public Signal() { }
    public Signal(string id) { }
    public Signal(Lifetime lifetime, string id) { }

    public void Fire(T value)
    {
      Action<T>[] handlers;
      lock (myHandlers) handlers = myHandlers.ToArray();
      foreach (var handler in handlers) handler(value);
    }

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (lifetime.IsNotAlive) return;
      lock (myHandlers) myHandlers.Add(handler);
      lifetime.OnTermination(() => { lock (myHandlers) myHandlers.Remove(handler); });
    }
  }

  public interface IReadonlyProperty<out T> : ISource<T>
  {
    T Value { get; }
    bool HasValue { get; }
    ISource<T> Change { get; }
  }

  public interface IViewableProperty<T> : IReadonlyProperty<T>
  {
    new T Value { get; set; }
  }

  public class ViewableProperty<T> : IViewableProperty<T>
  {
    private readonly Signal<T> myChange = new Signal<T>();
    private T myValue;

    public ViewableProperty() { }
    public ViewableProperty(T value) { myValue = value; HasValue = true; }

    public bool HasValue { get; private set; }
    public ISource<T> Change => myChange;

    public T Value
    {
      get
      {
        if (!HasValue) throw new InvalidOperationException("The property has no value yet");
        return myValue;
      }
      set
      {
        if (HasValue && EqualityComparer<T>.Default.Equals(myValue, value)) return;
        myValue = value;
        HasValue = true;
        myChange.Fire(value);
      }
    }

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      if (HasValue) handler(myValue);
    }
  }

  public static class ReactiveEx
  {
    public static void Fire(this ISignal<Unit> signal) => signal.Fire(Unit.Instance);

    public static void Advise(this ISource<Unit> source, Lifetime lifetime, Action handler) =>
      source.Advise(lifetime, _ => handler());

    public static void AdviseOnce<T>(this ISource<T> source, Lifetime lifetime, Action<T> handler) =>
      source.AdviseUntil(lifetime, value => { handler(value); return true; });

    public static void AdviseUntil<T>(this ISource<T> source, Lifetime lifetime, Func<T, bool> handler)
    {
      var definition = Lifetime.Define(lifetime);
      source.Advise(definition.Lifetime, value =>
      {
        if (handler(value)) definition.Terminate();
      });
    }

    public static void WhenTrue(this IReadonlyProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
      property.View(lifetime, (valueLifetime, value) => { if (value) handler(valueLifetime); });

    public static void WhenFalse(this IReadonlyProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
      property.View(lifetime, (valueLifetime, value) => { if (!value) handler(valueLifetime); });

    public static void View<T>(this ISource<T> source, Lifetime lifetime, Action<Lifetime, T> handler)
    {
      var lifetimes = new SequentialLifetimes(lifetime);
      source.Advise(lifetime, value => handler(lifetimes.Next(), value));
    }

    public static void FlowInto<T>(this ISource<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
      source.Advise(lifetime, value => target.Value = value);

    public static ISource<TResult> Select<T, TResult>(this ISource<T> source, Func<T, TResult> map) =>
      new MappedSource<T, TResult>(source, map);

    private class MappedSource<T, TResult> : ISource<TResult>
    {
      private readonly ISource<T> mySource;
      private readonly Func<T, TResult> myMap;
      public MappedSource(ISource<T> source, Func<T, TResult> map) { mySource = source; myMap = map; }
      public void Advise(Lifetime lifetime, Action<TResult> handler) => mySource.Advise(lifetime, v => handler(myMap(v)));
    }
  }
}

namespace JetBrains.Core
{
  public sealed class Unit
  {
    public static readonly Unit Instance = new Unit();
    private Unit() { }
    public override string ToString() => "<unit>";
  }
}
