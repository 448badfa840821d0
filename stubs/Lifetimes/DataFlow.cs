// Stand-in for the older reactive API of the platform (JetBrains.DataFlow): named properties whose
// change signal carries the old and the new value, and parameterless signals.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public class PropertyChangedEventArgs<T>
  {
    public PropertyChangedEventArgs(bool hasOld, T old, bool hasNew, T @new)
    {
      HasOld = hasOld;
      Old = old;
      HasNew = hasNew;
      New = @new;
    }

    public bool HasOld { get; }
    public T Old { get; }
    public bool HasNew { get; }
    public T New { get; }
  }

  public interface IProperty<T> : IViewableProperty<T>
  {
    string Id { get; }
    new ISignal<PropertyChangedEventArgs<T>> Change { get; }
    void SetValue(T value);
  }

  public class Property<T> : IProperty<T>
  {
    private readonly Signal<PropertyChangedEventArgs<T>> myChange = new Signal<PropertyChangedEventArgs<T>>();
    private T myValue;

    public Property(string id) { Id = id; }
    public Property(string id, T value) : this(id) { myValue = value; HasValue = true; }
    public Property(Lifetime lifetime, string id) : this(id) { }
    public Property(Lifetime lifetime, string id, T value) : this(id, value) { }

    public string Id { get; }
    public bool HasValue { get; private set; }
    public ISignal<PropertyChangedEventArgs<T>> Change => myChange;
    ISource<T> IReadonlyProperty<T>.Change => myChange.Select(args => args.New);

    public T Value
    {
      get => myValue;
      set => SetValue(value);
    }

    public void SetValue(T value)
    {
      if (HasValue && EqualityComparer<T>.Default.Equals(myValue, value)) return;
      var args = new PropertyChangedEventArgs<T>(HasValue, myValue, true, value);
      myValue = value;
      HasValue = true;
      myChange.Fire(args);
    }

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, args => handler(args.New));
      if (HasValue) handler(myValue);
    }

    public override string ToString() => $"{Id}: {myValue}";
  }

  public interface ISimpleSignal : ISignal<JetBrains.Core.Unit>
  {
  }

  public class SimpleSignal : Signal<JetBrains.Core.Unit>, ISimpleSignal
  {
    public SimpleSignal(string id = null) { Id = id; }
    public SimpleSignal(Lifetime lifetime, string id) : this(id) { }
    public string Id { get; }
  }

  public static class PropertyEx
  {
    public static void Advise_HasNew<T>(this ISignal<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler) =>
      change.Advise(lifetime, args => { if (args.HasNew) handler(args); });

    /// <summary>
    /// This stub just forwards to Change.Advise. In the platform, Change.Advise first calls the
    /// handler with an acknowledging change for the current value, and this variant skips that
    /// call.
    /// </summary>
    public static void Advise_NoAcknowledgement<T>(this ISignal<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler) =>
      change.Advise(lifetime, handler);

    public static void FlowInto<T>(this ISource<T> source, Lifetime lifetime, IProperty<T> target) =>
      source.Advise(lifetime, target.SetValue);
  }
}
