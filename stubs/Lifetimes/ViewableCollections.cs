// Stand-in for the reactive maps, sets and lists of the lifetimes library
// (JetBrains.Collections.Viewable): their change events, the views that give each item a lifetime,
// and the property helpers the parts call.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public enum AddRemove { Add, Remove }

  public enum AddUpdateRemove { Add, Update, Remove }

  public readonly struct SetEvent<T>
  {
    public SetEvent(AddRemove kind, T value)
    {
      Kind = kind;
      Value = value;
    }

    public AddRemove Kind { get; }
    public T Value { get; }
  }

  public readonly struct MapEvent<TKey, TValue>
  {
    public MapEvent(AddUpdateRemove kind, TKey key, TValue oldValue, TValue newValue)
    {
      Kind = kind;
      Key = key;
      OldValue = oldValue;
      NewValue = newValue;
    }

    public AddUpdateRemove Kind { get; }
    public TKey Key { get; }
    public TValue OldValue { get; }
    public TValue NewValue { get; }
  }

  public readonly struct ListEvent<T>
  {
    public ListEvent(AddUpdateRemove kind, int index, T oldValue, T newValue)
    {
      Kind = kind;
      Index = index;
      OldValue = oldValue;
      NewValue = newValue;
    }

    public AddUpdateRemove Kind { get; }
    public int Index { get; }
    public T OldValue { get; }
    public T NewValue { get; }
  }

  /// <summary>Advise gives the present entries as added first, then every change.</summary>
  public interface IViewableMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, ISource<MapEvent<TKey, TValue>>
  {
    int Count { get; }
    ICollection<TValue> Values { get; }
    TValue this[TKey key] { get; }
    bool TryGetValue(TKey key, out TValue value);
    void View(Lifetime lifetime, Action<Lifetime, TKey, TValue> handler);
    void Add(TKey key, TValue value);
    bool Remove(TKey key);
  }

  public static class ViewablePropertyEx
  {
    public static void Set<T>(this IViewableProperty<T> property, T value) => property.Value = value;

    public static bool HasTrueValue(this IReadonlyProperty<bool> property) => property.HasValue && property.Value;

    /// <summary>Views the values that are not null: each gets a lifetime that ends when the value changes.</summary>
    public static void ViewNotNull<T>(this ISource<T> source, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
      source.View(lifetime, (valueLifetime, value) =>
      {
        if (value != null) handler(valueLifetime, value);
      });

    /// <summary>Views the values that pass the filter.</summary>
    public static void ForEachValue<T>(this ISource<T> source, Lifetime lifetime, Func<T, bool> filter, Action<Lifetime, T> handler) =>
      source.View(lifetime, (valueLifetime, value) =>
      {
        if (filter(value)) handler(valueLifetime, value);
      });

    /// <summary>Adds the item for as long as the lifetime lives.</summary>
    public static void Add<T>(this ICollection<T> collection, Lifetime lifetime, T item)
    {
      if (lifetime.IsNotAlive) return;
      collection.Add(item);
      lifetime.OnTermination(() => collection.Remove(item));
    }
  }
}
