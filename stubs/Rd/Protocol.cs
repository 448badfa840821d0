// Stand-in for the protocol of the protocol framework (JetBrains.Rd, JetBrains.Rd.Impl): ids that
// both ends derive from names, a protocol that routes each message to the entity bound under its
// id, and wires that carry the messages as bytes, in one process or over a loopback socket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Serialization;

namespace JetBrains.Rd
{
  public readonly struct RdId : IEquatable<RdId>
  {
    public RdId(long value) { Value = value; }
    public long Value { get; }

    public static RdId Nil => new RdId(0);
    public static RdId Root => new RdId(-1);
    public bool IsNil => Value == 0;

    /// <summary>The same name mixed into the same id gives the same id in every process.</summary>
    public RdId Mix(string name)
    {
      unchecked
      {
        var hash = Value * 1099511628211L;
        foreach (var c in name) hash = (hash ^ c) * 1099511628211L;
        return new RdId(hash == 0 ? 1 : hash);
      }
    }

    public RdId Mix(long value) => new RdId(unchecked(Value * 31 + value));

    public bool Equals(RdId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is RdId other && Equals(other);
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value.ToString();
  }

  public enum IdKind { Client, Server }

  public interface IIdentities
  {
    RdId Next(RdId parent);
  }

  /// <summary>A dotted path of names, the location of an entity in the model tree.</summary>
  public class RName
  {
    public RName(RName parent, string localName)
    {
      Parent = parent;
      LocalName = localName;
    }

    public RName Parent { get; }
    public string LocalName { get; }
    public RName Sub(string localName) => new RName(this, localName);
    public override string ToString() => Parent == null || Parent.LocalName == "" ? LocalName : Parent + "." + LocalName;
  }

  public interface IRdDynamic
  {
    IProtocol Proto { get; }
    RName Location { get; }
  }

  public interface IProtocol : IRdDynamic
  {
    string Name { get; }
    ISerializers Serializers { get; }
    IIdentities Identities { get; }
    IScheduler Scheduler { get; }
    IWire Wire { get; }
    Lifetime Lifetime { get; }
    SerializationCtx SerializationContext { get; }

    /// <summary>Runs the handler on every message that arrives under the id, including those that
    /// came before it was advised.</summary>
    void Advise(Lifetime lifetime, RdId id, Action<UnsafeReader> handler);
    void Send(RdId id, Action<SerializationCtx, UnsafeWriter> write);

    /// <summary>Fired with the location and the value of each value read from the wire.</summary>
    event Action<string, object> Received;
    void OnReceived(RName location, object value);
  }

  public interface IWire
  {
    void Send(RdId id, byte[] payload);
    void Advise(Lifetime lifetime, Action<RdId, byte[]> receiver);
  }
}

namespace JetBrains.Rd.Impl
{
  public class Identities : IIdentities
  {
    private long myNext;

    public Identities(IdKind kind) { myNext = kind == IdKind.Client ? 1 : 2; }

    public RdId Next(RdId parent) => parent.Mix(Interlocked.Add(ref myNext, 2) - 2);
  }

  public class Protocol : IProtocol
  {
    private static readonly ILog ourLog = Log.GetLog<Protocol>();
    private readonly Dictionary<RdId, Action<UnsafeReader>> myHandlers = new Dictionary<RdId, Action<UnsafeReader>>();
    private readonly Dictionary<RdId, List<byte[]>> myPending = new Dictionary<RdId, List<byte[]>>();

    public Protocol(string name, ISerializers serializers, IIdentities identities, IScheduler scheduler, IWire wire, Lifetime lifetime)
    {
      Name = name;
      Serializers = serializers;
      Identities = identities;
      Scheduler = scheduler ?? SynchronousScheduler.Instance;
      Wire = wire;
      Lifetime = lifetime;
      SerializationContext = new SerializationCtx(serializers);
      Location = new RName(null, "");
      wire.Advise(lifetime, OnWireReceived);
    }

    /// <summary>Two protocols in one process, each message crossing as bytes.</summary>
    public static (Protocol, Protocol) CreatePair(Lifetime lifetime, string name1 = "Backend", string name2 = "Frontend")
    {
      var wire1 = new LoopbackWire();
      var wire2 = new LoopbackWire();
      wire1.Connect(wire2);
      return (new Protocol(name1, new Serializers(), new Identities(IdKind.Server), null, wire1, lifetime),
        new Protocol(name2, new Serializers(), new Identities(IdKind.Client), null, wire2, lifetime));
    }

    public string Name { get; }
    public ISerializers Serializers { get; }
    public IIdentities Identities { get; }
    public IScheduler Scheduler { get; }
    public IWire Wire { get; }
    public Lifetime Lifetime { get; }
    public SerializationCtx SerializationContext { get; }
    public IProtocol Proto => this;
    public RName Location { get; }
    public event Action<string, object> Received;

    public void OnReceived(RName location, object value) => Received?.Invoke(location.ToString(), value);

    public void Advise(Lifetime lifetime, RdId id, Action<UnsafeReader> handler)
    {
      List<byte[]> pending;
      lock (myHandlers)
      {
        myHandlers[id] = handler;
        if (myPending.TryGetValue(id, out pending)) myPending.Remove(id);
      }
      lifetime.OnTermination(() => { lock (myHandlers) myHandlers.Remove(id); });
      if (pending != null)
        foreach (var payload in pending) Deliver(id, handler, payload);
    }

    public void Send(RdId id, Action<SerializationCtx, UnsafeWriter> write)
    {
      if (Lifetime.IsNotAlive) return;
      var writer = new UnsafeWriter();
      write(SerializationContext, writer);
      Wire.Send(id, writer.ToArray());
    }

    private void OnWireReceived(RdId id, byte[] payload)
    {
      Action<UnsafeReader> handler;
      lock (myHandlers)
      {
        if (!myHandlers.TryGetValue(id, out handler))
        {
          if (!myPending.TryGetValue(id, out var list)) myPending[id] = list = new List<byte[]>();
          list.Add(payload);
          return;
        }
      }
      Deliver(id, handler, payload);
    }

    private void Deliver(RdId id, Action<UnsafeReader> handler, byte[] payload) => Scheduler.Queue(() =>
    {
      try { handler(new UnsafeReader(payload)); }
      catch (Exception e) { ourLog.Error(e, $"{Name}: message to {id} failed: {e.Message}"); }
    });

    public override string ToString() => $"Protocol '{Name}'";
  }

  /// <summary>The end of an in-process wire: what one end sends, the other receives at once.</summary>
  public class LoopbackWire : IWire
  {
    private readonly List<(RdId, byte[])> myQueued = new List<(RdId, byte[])>();
    private LoopbackWire myOther;
    private Action<RdId, byte[]> myReceiver;

    public void Connect(LoopbackWire other)
    {
      myOther = other;
      other.myOther = this;
    }

    public void Send(RdId id, byte[] payload) => myOther.Receive(id, payload);

    public void Advise(Lifetime lifetime, Action<RdId, byte[]> receiver)
    {
      List<(RdId, byte[])> queued;
      lock (myQueued)
      {
        myReceiver = receiver;
        queued = new List<(RdId, byte[])>(myQueued);
        myQueued.Clear();
      }
      lifetime.OnTermination(() => myReceiver = null);
      foreach (var (id, payload) in queued) receiver(id, payload);
    }

    private void Receive(RdId id, byte[] payload)
    {
      Action<RdId, byte[]> receiver;
      lock (myQueued)
      {
        receiver = myReceiver;
        if (receiver == null) { myQueued.Add((id, payload)); return; }
      }
      receiver(id, payload);
    }
  }

  /// <summary>
  /// A wire over a TCP connection on the loopback address: each message is framed as its id, its
  /// length and its bytes. Messages sent before the connection is up wait for it.
  /// </summary>
  public abstract class SocketWire : IWire
  {
    private static readonly ILog ourLog = Log.GetLog<SocketWire>();
    private readonly List<(RdId, byte[])> myQueued = new List<(RdId, byte[])>();
    private readonly ManualResetEventSlim myAdvised = new ManualResetEventSlim();
    private readonly Lifetime myLifetime;
    private BinaryWriter myWriter;
    private Action<RdId, byte[]> myReceiver;

    protected SocketWire(Lifetime lifetime, string id)
    {
      myLifetime = lifetime;
      Id = id;
    }

    public string Id { get; }

    public void Advise(Lifetime lifetime, Action<RdId, byte[]> receiver)
    {
      // The lifetime argument is ignored here: the receiver stays until another Advise replaces
      // it, whereas in the framework a subscription ends with the lifetime passed to Advise.
      myReceiver = receiver;
      myAdvised.Set();
    }

    public void Send(RdId id, byte[] payload)
    {
      lock (myQueued)
      {
        if (myWriter == null) { myQueued.Add((id, payload)); return; }
        Write(id, payload);
      }
    }

    private void Write(RdId id, byte[] payload)
    {
      try
      {
        // Each frame is only the id, the length and the bytes, with no sequence number or
        // acknowledgement, so a frame lost when the connection drops is not sent again; the
        // framework's socket wire numbers its messages and resends the unacknowledged ones after
        // it reconnects.
        myWriter.Write(id.Value);
        myWriter.Write(payload.Length);
        myWriter.Write(payload);
        myWriter.Flush();
      }
      catch (IOException e) { ourLog.Warn($"{Id}: send failed: {e.Message}"); }
    }

    /// <summary>Takes the connected socket: flushes what waited, then reads messages until the
    /// lifetime ends or the peer closes.</summary>
    protected void Run(TcpClient client)
    {
      myLifetime.OnTermination(client.Dispose);
      var stream = client.GetStream();
      lock (myQueued)
      {
        myWriter = new BinaryWriter(stream);
        foreach (var (id, payload) in myQueued) Write(id, payload);
        myQueued.Clear();
      }
      var reader = new BinaryReader(stream);
      myAdvised.Wait();
      try
      {
        while (myLifetime.IsAlive)
        {
          var id = new RdId(reader.ReadInt64());
          myReceiver(id, reader.ReadBytes(reader.ReadInt32()));
        }
      }
      catch (Exception e) when (e is IOException || e is ObjectDisposedException)
      {
        ourLog.Info($"{Id}: connection closed");
      }
    }

    protected void Start(Action action) => new Thread(() =>
    {
      try { action(); }
      catch (SocketException e) { ourLog.Warn($"{Id}: {e.Message}"); }
    }) { IsBackground = true, Name = Id }.Start();

    public class Client : SocketWire
    {
      public Client(Lifetime lifetime, IScheduler scheduler, int port, string id = "Client") : base(lifetime, id) =>
        Start(() =>
        {
          // This connects only once: if the server is not listening yet, Start logs the
          // SocketException and the wire stays unconnected, with sends left queued, while the
          // framework's client keeps retrying until its lifetime ends.
          var client = new TcpClient();
          client.Connect(IPAddress.Loopback, port);
          Run(client);
        });
    }

    public class Server : SocketWire
    {
      /// <summary>Listens on the loopback address; port 0 takes a free one, see <see cref="Port"/>.</summary>
      public Server(Lifetime lifetime, IScheduler scheduler, int port = 0, string id = "Server") : base(lifetime, id)
      {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint) listener.LocalEndpoint).Port;
        lifetime.OnTermination(listener.Stop);
        Start(() =>
        {
          var client = listener.AcceptTcpClient();
          listener.Stop();
          Run(client);
        });
      }

      public int Port { get; }
    }
  }
}
