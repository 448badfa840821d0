// Stand-in for the platform's reactive dictionary (JetBrains.DataFlow): a dictionary whose adds and
// removes reach its subscribers (a new subscriber first gets the present items as acknowledging
// adds), a list of items with the same events as a collection, the forwarding of one signal into
// another and the helpers of parameterless signals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public class PropertyId<T>
  {
    public PropertyId(string name) { Name = name; }
    public string Name { get; }
    public override string ToString() => Name;
  }

  public class AddRemoveEventArgs<T>
  {
    public AddRemoveEventArgs(AddRemove action, T value, bool isAcknowledging)
    {
      Action = action;
      Value = value;
      IsAcknowledging = isAcknowledging;
    }

    public AddRemove Action { get; }
    public T Value { get; }
    public bool IsAcknowledging { get; }
    public bool IsAdding => Action == Collections.Viewable.AddRemove.Add;
    public bool IsRemoving => Action == Collections.Viewable.AddRemove.Remove;
  }

  public interface IDictionaryEvents<TKey, TValue> : IDictionary<TKey, TValue>
  {
    ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> AddRemove { get; }
    void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items);
    TValue GetOrCreateValue(TKey key, Func<TValue> factory);
  }

  public class DictionaryEvents<TKey, TValue> : IDictionaryEvents<TKey, TValue>, ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>>
  {
    private readonly IDictionary<TKey, TValue> myStorage;
    private readonly Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> myChanges = new Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>>();

    public DictionaryEvents(Lifetime lifetime, string id) : this(lifetime, id, new Dictionary<TKey, TValue>()) { }

    public DictionaryEvents(Lifetime lifetime, PropertyId<KeyValuePair<TKey, TValue>> id, IDictionary<TKey, TValue> storage) : this(lifetime, id.Name, storage) { }

    private DictionaryEvents(Lifetime lifetime, string id, IDictionary<TKey, TValue> storage)
    {
      Id = id;
      myStorage = storage;
    }

    public string Id { get; }
    public ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> AddRemove => this;

    void ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>>.Advise(Lifetime lifetime, Action<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> handler)
    {
      KeyValuePair<TKey, TValue>[] present;
      lock (myStorage)
      {
        myChanges.Advise(lifetime, handler);
        present = myStorage.ToArray();
      }
      foreach (var pair in present) handler(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(Collections.Viewable.AddRemove.Add, pair, true));
    }

    private void Fire(AddRemove action, KeyValuePair<TKey, TValue> pair) =>
      myChanges.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(action, pair, false));

    public TValue this[TKey key]
    {
      get { lock (myStorage) return myStorage[key]; }
      set
      {
        Remove(key);
        Add(key, value);
      }
    }

    public void Add(TKey key, TValue value)
    {
      lock (myStorage) myStorage.Add(key, value);
      Fire(Collections.Viewable.AddRemove.Add, new KeyValuePair<TKey, TValue>(key, value));
    }

    public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

    public void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
    {
      foreach (var item in items.ToList()) Add(item);
    }

    public TValue GetOrCreateValue(TKey key, Func<TValue> factory)
    {
      lock (myStorage)
        if (myStorage.TryGetValue(key, out var value)) return value;
      var created = factory();
      Add(key, created);
      return created;
    }

    public bool Remove(TKey key)
    {
      TValue value;
      lock (myStorage)
      {
        if (!myStorage.TryGetValue(key, out value)) return false;
        myStorage.Remove(key);
      }
      Fire(Collections.Viewable.AddRemove.Remove, new KeyValuePair<TKey, TValue>(key, value));
      return true;
    }

    public bool Remove(KeyValuePair<TKey, TValue> item) => Remove(item.Key);

    public void Clear()
    {
      foreach (var key in Keys.ToList()) Remove(key);
    }

    public bool ContainsKey(TKey key)
    {
      lock (myStorage) return myStorage.ContainsKey(key);
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
      lock (myStorage) return myStorage.Contains(item);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
      lock (myStorage) return myStorage.TryGetValue(key, out value);
    }

    public ICollection<TKey> Keys
    {
      get { lock (myStorage) return myStorage.Keys.ToList(); }
    }

    public ICollection<TValue> Values
    {
      get { lock (myStorage) return myStorage.Values.ToList(); }
    }

    public int Count
    {
      get { lock (myStorage) return myStorage.Count; }
    }

    public bool IsReadOnly => false;

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
      lock (myStorage) myStorage.CopyTo(array, arrayIndex);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      lock (myStorage) return myStorage.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>A collection whose adds and removes reach its viewers; an item is in it once.</summary>
  public class ListEvents<T> : CollectionEvents<T>
  {
    public ListEvents(Lifetime lifetime, string id) : base(id) { }
  }

  public static class SignalFlowEx
  {
    public static void FlowInto<T>(this ISource<T> source, Lifetime lifetime, ISignal<T> target) => source.Advise(lifetime, target.Fire);

    /// <summary>Fires the target whenever the source fires.</summary>
    public static void FlowInto<T>(this ISource<T> source, Lifetime lifetime, ISimpleSignal target) => source.Advise(lifetime, _ => target.Fire(Core.Unit.Instance));

    public static void Fire(this ISimpleSignal signal) => signal.Fire(Core.Unit.Instance);

    public static void Advise(this ISimpleSignal signal, Lifetime lifetime, Action handler) => signal.Advise(lifetime, _ => handler());
  }
}
