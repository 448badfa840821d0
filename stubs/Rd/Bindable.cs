// Stand-in for the model base and the reactive entities of the protocol framework
// (JetBrains.Rd.Base, JetBrains.Rd.Impl): a model identifies and binds its children under ids mixed
// from their names, creates its extensions on demand, and its properties and signals send each
// local change over the protocol and apply each one that arrives.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rd.Base
{
  public interface IRdBindable : IRdDynamic, IPrintable
  {
    RdId RdId { get; }
    void Identify(IIdentities identities, RdId id);
    void Bind(Lifetime lifetime, IRdDynamic parent, string name);
  }

  public abstract class RdBindableBase : IRdBindable
  {
    /// <summary>The children bound with this entity, under their keys.</summary>
    public List<KeyValuePair<string, object>> BindableChildren { get; } = new List<KeyValuePair<string, object>>();

    public RdId RdId { get; private set; }
    public IProtocol Proto { get; private set; }
    public RName Location { get; private set; }
    public bool IsBound => Proto != null;
    protected Lifetime BindLifetime { get; private set; }

    public virtual void Identify(IIdentities identities, RdId id)
    {
      RdId = id;
      foreach (var child in BindableChildren)
        (child.Value as IRdBindable)?.Identify(identities, id.Mix(child.Key));
    }

    public void Bind(Lifetime lifetime, IRdDynamic parent, string name)
    {
      if (RdId.IsNil) throw new InvalidOperationException($"{GetType().Name} '{name}' is bound before it is identified");
      Location = parent.Location.Sub(name);
      BindLifetime = lifetime;
      Proto = parent.Proto;
      lifetime.OnTermination(() => Proto = null);
      Init(lifetime);
    }

    /// <summary>Binds the children; entities that talk over the wire advise their id here.</summary>
    protected virtual void Init(Lifetime lifetime)
    {
      foreach (var child in BindableChildren)
        (child.Value as IRdBindable)?.Bind(lifetime, this, child.Key);
    }

    /// <summary>Registers the member under its key, so it is identified and bound with the model.</summary>
    protected T Child<T>(string key, T member)
    {
      BindableChildren.Add(new KeyValuePair<string, object>(key, member));
      return member;
    }

    /// <summary>Finds a child by its key or its member name, in any case.</summary>
    public object FindChild(string name) =>
      BindableChildren.Find(child => string.Equals(child.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

    public virtual void Print(PrettyPrinter printer) => printer.Print($"{GetType().Name.Split('`')[0]} `{Location}`");

    /// <summary>The same as Print, for model code that prints its members without importing the
    /// printing extensions.</summary>
    public void PrintEx(PrettyPrinter printer) => Print(printer);

    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }

  /// <summary>
  /// A model: registers its serializers when bound, checks that the peer has the same model
  /// (serialization hash), and holds extensions that other code creates by name.
  /// </summary>
  public abstract class RdExtBase : RdBindableBase
  {
    private static readonly ILog ourLog = Log.GetLog<RdExtBase>();
    private readonly List<KeyValuePair<string, object>> myExtensions = new List<KeyValuePair<string, object>>();
    private IIdentities myIdentities;

    protected virtual long SerializationHash => 0;
    protected virtual Action<ISerializers> Register => null;

    public override void Identify(IIdentities identities, RdId id)
    {
      myIdentities = identities;
      base.Identify(identities, id);
      lock (myExtensions)
        foreach (var extension in myExtensions) (extension.Value as IRdBindable)?.Identify(identities, id.Mix(extension.Key));
    }

    protected override void Init(Lifetime lifetime)
    {
      Register?.Invoke(Proto.Serializers);
      base.Init(lifetime);
      lock (myExtensions)
        foreach (var extension in myExtensions) (extension.Value as IRdBindable)?.Bind(lifetime, this, extension.Key);
      var hashId = RdId.Mix("$hash");
      Proto.Advise(lifetime, hashId, reader =>
      {
        var peerHash = reader.ReadLong();
        if (peerHash != SerializationHash)
          ourLog.Error($"{Location}: the peer's model differs (serialization hash {peerHash}, here {SerializationHash})");
      });
      Proto.Send(hashId, (ctx, writer) => writer.Write(SerializationHash));
    }

    public T GetOrCreateExtension<T>(string name, Func<T> create) where T : class
    {
      lock (myExtensions)
      {
        var existing = myExtensions.Find(extension => extension.Key == name).Value;
        if (existing != null) return (T) existing;
        var created = create();
        myExtensions.Add(new KeyValuePair<string, object>(name, created));
        if (created is IRdBindable bindable && myIdentities != null)
        {
          bindable.Identify(myIdentities, RdId.Mix(name));
          if (IsBound) bindable.Bind(BindLifetime, this, name);
        }
        return created;
      }
    }

    /// <summary>Binds this model as a root of the protocol, under the name.</summary>
    public void BindProtocolModel(IProtocol protocol, string name, Lifetime lifetime)
    {
      Identify(protocol.Identities, RdId.Root.Mix(name));
      Bind(lifetime, protocol, name);
    }
  }

  public abstract class RdReactiveBase : RdBindableBase
  {
    /// <summary>May be fired and handled on any thread.</summary>
    public bool Async { get; set; }

    /// <summary>Where the peer's changes are handled; at once on the protocol's thread when null.</summary>
    public IScheduler Scheduler { get; set; }

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      Proto.Advise(lifetime, RdId, reader =>
      {
        if (Scheduler == null) OnWireReceived(reader);
        else Scheduler.Queue(() => OnWireReceived(reader));
      });
    }

    protected abstract void OnWireReceived(UnsafeReader reader);

    protected SerializationCtx Ctx => Proto.SerializationContext;

    protected void SendOverWire(Action<SerializationCtx, UnsafeWriter> write) => Proto?.Send(RdId, write);
  }
}

namespace JetBrains.Rd.Impl
{
  using JetBrains.Rd.Base;

  /// <summary>
  /// A value kept equal on both ends: a local change is sent (at once, or when bound), a change
  /// from the peer is applied without being sent back.
  /// </summary>
  public class RdProperty<T> : RdReactiveBase, IViewableProperty<T>
  {
    private readonly CtxReadDelegate<T> myRead;
    private readonly CtxWriteDelegate<T> myWrite;
    private readonly Signal<T> myChange = new Signal<T>();
    private T myValue;
    private bool myChangedHere;

    public RdProperty(CtxReadDelegate<T> read, CtxWriteDelegate<T> write)
    {
      myRead = read;
      myWrite = write;
    }

    public RdProperty(CtxReadDelegate<T> read, CtxWriteDelegate<T> write, T defaultValue) : this(read, write)
    {
      myValue = defaultValue;
      HasValue = true;
    }

    public bool OptimizeNested { get; set; }
    public bool HasValue { get; private set; }
    public ISource<T> Change => myChange;

    public T Value
    {
      get => HasValue ? myValue : throw new InvalidOperationException($"{Location} has no value yet");
      set => Set(value, true);
    }

    private void Set(T value, bool local)
    {
      if (HasValue && EqualityComparer<T>.Default.Equals(myValue, value)) return;
      myValue = value;
      HasValue = true;
      if (local)
      {
        myChangedHere = true;
        SendOverWire((ctx, writer) => myWrite(ctx, writer, value));
      }
      myChange.Fire(value);
    }

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      if (myChangedHere) SendOverWire((ctx, writer) => myWrite(ctx, writer, myValue));
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var value = myRead(Ctx, reader);
      Set(value, false);
      Proto?.OnReceived(Location, value);
    }

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      if (HasValue) handler(myValue);
    }

    public override void Print(PrettyPrinter printer)
    {
      base.Print(printer);
      printer.Print(" = ");
      if (HasValue) myValue.PrintEx(printer);
      else printer.Print("<not initialized>");
    }
  }

  /// <summary>An event of both ends: a fire runs the local handlers and those of the peer.</summary>
  public class RdSignal<T> : RdReactiveBase, ISignal<T>
  {
    private readonly CtxReadDelegate<T> myRead;
    private readonly CtxWriteDelegate<T> myWrite;
    private readonly Signal<T> mySignal = new Signal<T>();

    public RdSignal(CtxReadDelegate<T> read, CtxWriteDelegate<T> write)
    {
      myRead = read;
      myWrite = write;
    }

    public void Fire(T value)
    {
      SendOverWire((ctx, writer) => myWrite(ctx, writer, value));
      mySignal.Fire(value);
    }

    public void Advise(Lifetime lifetime, Action<T> handler) => mySignal.Advise(lifetime, handler);

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var value = myRead(Ctx, reader);
      Proto?.OnReceived(Location, value);
      mySignal.Fire(value);
    }
  }
}

namespace JetBrains.Platform.RdFramework.Util
{
  public static class PropertyValueEx
  {
    public static bool HasValue<T>(this IReadonlyProperty<T> property) => property.HasValue;
  }
}
