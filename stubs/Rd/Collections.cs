// Stand-in for the reactive collections of the protocol framework (JetBrains.Rd.Impl: RdMap, RdSet,
// RdList) and for models held as values (a property's value, a call's result, a collection's
// entry): such a model travels as its id, and each end binds its own copy under that id, so the
// model's members then talk to the peer's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  public static class RdBindableValue
  {
    /// <summary>Serializers of a model held by another entity: a presence flag, the model's id, then its own fields.</summary>
    public static CtxReadDelegate<T> Read<T>(Func<IRdBindable> holder, CtxReadDelegate<T> readFields) where T : class, IRdBindable =>
      (ctx, reader) =>
      {
        if (!reader.ReadBool()) return null;
        var id = new RdId(reader.ReadLong());
        var value = readFields(ctx, reader);
        Attach(holder(), value, id, "$");
        return value;
      };

    public static CtxWriteDelegate<T> Write<T>(Func<IRdBindable> holder, CtxWriteDelegate<T> writeFields) where T : class, IRdBindable =>
      (ctx, writer, value) =>
      {
        writer.Write(value != null);
        if (value == null) return;
        if (value.RdId.IsNil)
        {
          var owner = holder();
          Attach(owner, value, owner.Proto.Identities.Next(owner.RdId), "$");
        }
        writer.Write(value.RdId.Value);
        writeFields(ctx, writer, value);
      };

    /// <summary>Gives the value its id and binds it under the holder for as long as the protocol lives.</summary>
    public static void Attach(IRdBindable holder, IRdBindable value, RdId id, string name, Lifetime? lifetime = null)
    {
      value.Identify(holder.Proto.Identities, id);
      value.Bind(lifetime ?? holder.Proto.Lifetime, holder, name);
    }

    /// <summary>Serializers for a model with no fields of its own beyond its members.</summary>
    public static CtxReadDelegate<T> Create<T>(Func<T> create) => (ctx, reader) => create();
    public static CtxWriteDelegate<T> NoFields<T>() => (ctx, writer, value) => { };
  }

  /// <summary>Base of the collections: entries that are models are identified and bound under
  /// the collection, with a lifetime that ends when the entry goes.</summary>
  public abstract class RdCollectionBase<T> : RdReactiveBase
  {
    private static readonly bool ourBindable = typeof(IRdBindable).IsAssignableFrom(typeof(T));
    private readonly CtxReadDelegate<T> myRead;
    private readonly CtxWriteDelegate<T> myWrite;
    private readonly Dictionary<object, LifetimeDefinition> myEntryLifetimes = new Dictionary<object, LifetimeDefinition>();

    protected RdCollectionBase(CtxReadDelegate<T> read, CtxWriteDelegate<T> write)
    {
      myRead = read;
      myWrite = write;
    }

    protected void WriteValue(SerializationCtx ctx, UnsafeWriter writer, object entryKey, T value)
    {
      if (ourBindable)
      {
        var bindable = (IRdBindable) value;
        if (bindable.RdId.IsNil) AttachEntry(entryKey, bindable, Proto.Identities.Next(RdId));
        writer.Write(bindable.RdId.Value);
      }
      myWrite(ctx, writer, value);
    }

    protected T ReadValue(SerializationCtx ctx, UnsafeReader reader, object entryKey)
    {
      var id = ourBindable ? new RdId(reader.ReadLong()) : RdId.Nil;
      var value = myRead(ctx, reader);
      if (ourBindable) AttachEntry(entryKey, (IRdBindable) value, id);
      return value;
    }

    private void AttachEntry(object entryKey, IRdBindable value, RdId id)
    {
      DetachEntry(entryKey);
      var definition = Lifetime.Define(BindLifetime);
      lock (myEntryLifetimes) myEntryLifetimes[entryKey] = definition;
      RdBindableValue.Attach(this, value, id, $"[{entryKey}]", definition.Lifetime);
    }

    protected void DetachEntry(object entryKey)
    {
      LifetimeDefinition definition;
      lock (myEntryLifetimes)
        if (myEntryLifetimes.TryGetValue(entryKey, out definition)) myEntryLifetimes.Remove(entryKey);
      definition?.Terminate();
    }
  }

  /// <summary>A map kept equal on both ends; a change made here is sent, one from the peer is applied.</summary>
  public class RdMap<TKey, TValue> : RdCollectionBase<TValue>, IViewableMap<TKey, TValue>
  {
    private const byte Put = 0, Delete = 1;
    private readonly CtxReadDelegate<TKey> myReadKey;
    private readonly CtxWriteDelegate<TKey> myWriteKey;
    private readonly List<TKey> myKeys = new List<TKey>();
    private readonly Dictionary<TKey, TValue> myMap = new Dictionary<TKey, TValue>();
    private readonly Signal<MapEvent<TKey, TValue>> myChange = new Signal<MapEvent<TKey, TValue>>();

    public RdMap(CtxReadDelegate<TKey> readKey, CtxWriteDelegate<TKey> writeKey, CtxReadDelegate<TValue> readValue, CtxWriteDelegate<TValue> writeValue)
      : base(readValue, writeValue)
    {
      myReadKey = readKey;
      myWriteKey = writeKey;
    }

    public int Count => myKeys.Count;
    public ICollection<TValue> Values => myKeys.Select(key => myMap[key]).ToList();
    public bool TryGetValue(TKey key, out TValue value) => myMap.TryGetValue(key, out value);
    public bool ContainsKey(TKey key) => myMap.ContainsKey(key);

    public TValue this[TKey key]
    {
      get => myMap[key];
      set => Set(key, value, true);
    }

    public void Add(TKey key, TValue value)
    {
      if (myMap.ContainsKey(key)) throw new ArgumentException($"{Location}: key {key} is already in the map");
      Set(key, value, true);
    }

    public bool Remove(TKey key) => RemoveKey(key, true);

    public void Clear()
    {
      foreach (var key in myKeys.ToList()) RemoveKey(key, true);
    }

    private void Set(TKey key, TValue value, bool local)
    {
      var had = myMap.TryGetValue(key, out var old);
      if (!had) myKeys.Add(key);
      myMap[key] = value;
      if (local)
      {
        if (had) DetachEntry(key);
        SendPut(key, value);
      }
      myChange.Fire(new MapEvent<TKey, TValue>(had ? AddUpdateRemove.Update : AddUpdateRemove.Add, key, old, value));
    }

    private void SendPut(TKey key, TValue value) => SendOverWire((ctx, writer) =>
    {
      writer.Write(Put);
      myWriteKey(ctx, writer, key);
      WriteValue(ctx, writer, key, value);
    });

    private bool RemoveKey(TKey key, bool local)
    {
      if (!myMap.TryGetValue(key, out var old)) return false;
      myMap.Remove(key);
      myKeys.Remove(key);
      if (local)
        SendOverWire((ctx, writer) =>
        {
          writer.Write(Delete);
          myWriteKey(ctx, writer, key);
        });
      myChange.Fire(new MapEvent<TKey, TValue>(AddUpdateRemove.Remove, key, old, default));
      DetachEntry(key);
      return true;
    }

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      foreach (var key in myKeys.ToList()) SendPut(key, myMap[key]);
    }

    /// <summary>
    /// Changes carry no version and need no acknowledgement here, so when both ends put the same
    /// key at about the same time, each applies the other's message and they end up holding swapped
    /// values; the framework's RdMap versions changes on its master end and ignores a peer's change
    /// to a key whose own change is still unacknowledged.
    /// </summary>
    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = reader.ReadByte();
      var key = myReadKey(Ctx, reader);
      if (kind == Delete)
        RemoveKey(key, false);
      else
        Set(key, ReadValue(Ctx, reader, key), false);
      Proto?.OnReceived(Location.Sub($"[{key}]"), myMap.TryGetValue(key, out var value) ? value : default);
    }

    public void Advise(Lifetime lifetime, Action<MapEvent<TKey, TValue>> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      foreach (var key in myKeys.ToList())
        handler(new MapEvent<TKey, TValue>(AddUpdateRemove.Add, key, default, myMap[key]));
    }

    public void View(Lifetime lifetime, Action<Lifetime, TKey, TValue> handler)
    {
      var lifetimes = new Dictionary<TKey, LifetimeDefinition>();
      Advise(lifetime, e =>
      {
        if (lifetimes.TryGetValue(e.Key, out var previous))
        {
          lifetimes.Remove(e.Key);
          previous.Terminate();
        }
        if (e.Kind == AddUpdateRemove.Remove) return;
        var definition = Lifetime.Define(lifetime);
        lifetimes[e.Key] = definition;
        handler(definition.Lifetime, e.Key, e.NewValue);
      });
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() =>
      myKeys.Select(key => new KeyValuePair<TKey, TValue>(key, myMap[key])).ToList().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>A set of plain values kept equal on both ends.</summary>
  public class RdSet<T> : RdCollectionBase<T>, IViewableSet<T>
  {
    private readonly List<T> myItems = new List<T>();
    private readonly Signal<SetEvent<T>> myChange = new Signal<SetEvent<T>>();

    public RdSet(CtxReadDelegate<T> read, CtxWriteDelegate<T> write) : base(read, write) { }

    public int Count => myItems.Count;
    public bool Contains(T item) => myItems.Contains(item);
    public bool Add(T item) => Change(AddRemove.Add, item, true);
    public bool Remove(T item) => Change(AddRemove.Remove, item, true);

    private bool Change(AddRemove kind, T item, bool local)
    {
      if (kind == AddRemove.Add ? myItems.Contains(item) : !myItems.Remove(item)) return false;
      if (kind == AddRemove.Add) myItems.Add(item);
      if (local) Send(kind, item);
      myChange.Fire(new SetEvent<T>(kind, item));
      return true;
    }

    private void Send(AddRemove kind, T item) => SendOverWire((ctx, writer) =>
    {
      writer.Write((byte) kind);
      WriteValue(ctx, writer, item, item);
    });

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      foreach (var item in myItems.ToList()) Send(AddRemove.Add, item);
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = (AddRemove) reader.ReadByte();
      var item = ReadValue(Ctx, reader, null);
      Change(kind, item, false);
      Proto?.OnReceived(Location, item);
    }

    public void Advise(Lifetime lifetime, Action<SetEvent<T>> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      foreach (var item in myItems.ToList()) handler(new SetEvent<T>(AddRemove.Add, item));
    }

    public void View(Lifetime lifetime, Action<Lifetime, T> handler)
    {
      var lifetimes = new Dictionary<T, LifetimeDefinition>();
      Advise(lifetime, e =>
      {
        if (e.Kind == AddRemove.Add)
        {
          var definition = lifetimes[e.Value] = Lifetime.Define(lifetime);
          handler(definition.Lifetime, e.Value);
        }
        else if (lifetimes.TryGetValue(e.Value, out var definition))
        {
          lifetimes.Remove(e.Value);
          definition.Terminate();
        }
      });
    }

    public IEnumerator<T> GetEnumerator() => myItems.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>A list of plain values kept equal on both ends: items are appended and removed.</summary>
  public class RdList<T> : RdCollectionBase<T>, ICollection<T>
  {
    private readonly List<T> myItems = new List<T>();
    private readonly Signal<ListEvent<T>> myChange = new Signal<ListEvent<T>>();

    public RdList(CtxReadDelegate<T> read, CtxWriteDelegate<T> write) : base(read, write) { }

    public int Count => myItems.Count;
    public bool IsReadOnly => false;
    /// <summary>
    /// This indexer only reads, and items can only be appended or removed, whereas the framework's
    /// RdList is a full IList that also inserts at an index and replaces items through its indexer.
    /// </summary>
    public T this[int index] => myItems[index];
    public void Add(T item) => Insert(myItems.Count, item, true);

    public bool Remove(T item)
    {
      var index = myItems.IndexOf(item);
      if (index < 0) return false;
      RemoveAt(index, true);
      return true;
    }

    public void Clear()
    {
      while (myItems.Count > 0) RemoveAt(myItems.Count - 1, true);
    }

    public bool Contains(T item) => myItems.Contains(item);
    public void CopyTo(T[] array, int arrayIndex) => myItems.CopyTo(array, arrayIndex);

    private void Insert(int index, T item, bool local)
    {
      myItems.Insert(index, item);
      if (local) SendInsert(index, item);
      myChange.Fire(new ListEvent<T>(AddUpdateRemove.Add, index, default, item));
    }

    private void SendInsert(int index, T item) => SendOverWire((ctx, writer) =>
    {
      writer.Write((byte) AddUpdateRemove.Add);
      writer.Write(index);
      WriteValue(ctx, writer, null, item);
    });

    private void RemoveAt(int index, bool local)
    {
      var old = myItems[index];
      myItems.RemoveAt(index);
      if (local)
        SendOverWire((ctx, writer) =>
        {
          writer.Write((byte) AddUpdateRemove.Remove);
          writer.Write(index);
        });
      myChange.Fire(new ListEvent<T>(AddUpdateRemove.Remove, index, old, default));
    }

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      for (var i = 0; i < myItems.Count; i++) SendInsert(i, myItems[i]);
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = (AddUpdateRemove) reader.ReadByte();
      var index = reader.ReadInt();
      if (kind == AddUpdateRemove.Remove)
      {
        RemoveAt(index, false);
        return;
      }
      var item = ReadValue(Ctx, reader, null);
      Insert(index, item, false);
      Proto?.OnReceived(Location.Sub($"[{index}]"), item);
    }

    public void Advise(Lifetime lifetime, Action<ListEvent<T>> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      for (var i = 0; i < myItems.Count; i++) handler(new ListEvent<T>(AddUpdateRemove.Add, i, default, myItems[i]));
    }

    /// <summary>Each item gets a lifetime that ends when it is removed.</summary>
    public void View(Lifetime lifetime, Action<Lifetime, int, T> handler)
    {
      var lifetimes = new List<LifetimeDefinition>();
      Advise(lifetime, e =>
      {
        if (e.Kind == AddUpdateRemove.Add)
        {
          var definition = Lifetime.Define(lifetime);
          lifetimes.Insert(e.Index, definition);
          handler(definition.Lifetime, e.Index, e.NewValue);
        }
        else
        {
          var definition = lifetimes[e.Index];
          lifetimes.RemoveAt(e.Index);
          definition.Terminate();
        }
      });
    }

    public IEnumerator<T> GetEnumerator() => myItems.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
