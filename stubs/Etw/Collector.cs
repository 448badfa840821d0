// Stand-in for the runtime-analysis collector, a host program that the elevation host runs: it
// answers the controller's commands on a named pipe (handshake, start and stop collecting a
// process's runtime, stop) and streams what the monitored runtime reports into the session storage
// the controller hands it, in the sections and records the analysis reads: a global section whose
// header is the session header, and ring buffers of blocks (an int32 count of used bytes, then the
// bytes) for metadata, data, rundown and the event records. The monitored runtime is played by
// whoever calls a session's methods (the host example, the tests).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace JetBrains.Etw
{
  public static class Collector
  {
    private const uint ProtocolVersion = 8;
    private static readonly ConcurrentDictionary<int, CollectorSession> ourSessions = new ConcurrentDictionary<int, CollectorSession>();
    private static readonly ConcurrentQueue<string> ourLog = new ConcurrentQueue<string>();

    /// <summary>The session collecting the process, or null.</summary>
    public static CollectorSession Session(int processId) => ourSessions.TryGetValue(processId, out var session) ? session : null;

    public static string Log => string.Join("\n", ourLog);

    public static void Run(string pipeName)
    {
      var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
      Task.Run(() =>
      {
        try
        {
          using (pipe) Serve(pipe);
        }
        catch (IOException e)
        {
          ourLog.Enqueue($"{pipeName}: {e.Message}");
        }
      });
    }

    private static void Serve(NamedPipeServerStream pipe)
    {
      pipe.WaitForConnection();
      var reader = new BinaryReader(pipe, Encoding.UTF8);
      var writer = new BinaryWriter(pipe, Encoding.UTF8);
      var sessions = new Dictionary<uint, CollectorSession>();
      var version = reader.ReadUInt32();
      if (version != ProtocolVersion)
      {
        Answer(writer, $"protocol version {version}");
        return;
      }
      Answer(writer);
      writer.Write(Environment.ProcessId);
      writer.Flush();
      for (var command = pipe.ReadByte(); command >= 0; command = pipe.ReadByte())
      {
        switch (command)
        {
          case 3:
            var flags = reader.ReadUInt32();
            var pid = (int) reader.ReadUInt32();
            var owner = (int) reader.ReadUInt32();
            var handle = reader.ReadUInt32();
            reader.ReadInt32();
            reader.ReadBytes(16 * reader.ReadInt32());
            reader.ReadString();
            reader.ReadBytes(3 * sizeof(int));
            if (owner != Environment.ProcessId)
            {
              Answer(writer, $"the storage of process {owner} is not open to the collector");
              break;
            }
            var session = new CollectorSession(pid, flags, new SafeFileHandle((IntPtr) handle, false));
            var id = (uint) sessions.Count + 1;
            sessions[id] = ourSessions[pid] = session;
            ourLog.Enqueue($"session {id}: process {pid}, flags {flags:X}");
            Answer(writer);
            writer.Write(id);
            break;
          case 5:
            id = reader.ReadUInt32();
            var reason = reader.ReadUInt32();
            if (sessions.TryGetValue(id, out session))
            {
              ourSessions.TryRemove(new KeyValuePair<int, CollectorSession>(session.ProcessId, session));
              session.Finish(reason);
              ourLog.Enqueue($"session {id}: stopped, reason {reason}");
            }
            Answer(writer);
            break;
          case 6:
            Answer(writer);
            writer.Flush();
            return;
          default:
            Answer(writer, $"command {command} is not supported");
            writer.Flush();
            return;
        }
        writer.Flush();
      }
    }

    /// <summary>Ok, or Fail with a code and the ASCII reason.</summary>
    private static void Answer(BinaryWriter writer, string failure = null)
    {
      writer.Write((byte) (failure == null ? 1 : 2));
      if (failure == null) return;
      writer.Write(1);
      writer.Write(failure.Length);
      writer.Write(Encoding.ASCII.GetBytes(failure));
    }
  }

  /// <summary>
  /// One process's runtime as the collector streams it. Each method writes only what the session's
  /// collect flags ask for, and tells whether it did.
  /// </summary>
  public sealed class CollectorSession
  {
    private const uint RundownMetadata = 1 << 4, AllocationSampling = 1 << 8, SqlCommandFlag = 1 << 13, SqlConnectionFlag = 1 << 15;
    private const int Metadata = 1, Data = 2, Rundown = 3, Events = 7;
    private readonly LifetimeDefinition myLifetime = new LifetimeDefinition();
    private readonly Dictionary<int, Ring> myRings = new Dictionary<int, Ring>();
    private readonly Dictionary<string, ulong> myModules = new Dictionary<string, ulong>();
    private readonly Dictionary<string, ulong> myMethods = new Dictionary<string, ulong>();
    private readonly uint myFlags;
    private ulong myTimestamp;

    internal CollectorSession(int processId, uint flags, SafeFileHandle storage)
    {
      ProcessId = processId;
      myFlags = flags;
      var sections = MemoryMappedStorageFactory.OpenReadWrite(myLifetime.Lifetime, storage, 0).LoadSections(myLifetime.Lifetime);
      sections.MoveNext();
      var global = sections.Current.CreateSection(myLifetime.Lifetime);
      foreach (var type in new[] { Metadata, Data, Rundown, Events })
        if (type != Rundown || (flags & RundownMetadata) != 0)
          myRings[type] = new Ring(myLifetime.Lifetime, global, type);
      if (myRings.ContainsKey(Rundown))
      {
        Event(53, Rundown);
        Event(54, Rundown);
      }
      Event(64, Events, Metadata, w => w.Write(10_000_000L));
      Publish();
      Header(global, processId, flags, 0);
    }

    public int ProcessId { get; }

    /// <summary>The assemblies the process loads, with their symbols beside them.</summary>
    public List<string> Assemblies { get; } = new List<string>();

    /// <summary>The session header: the process, the collect flags, the error code and a version byte.</summary>
    public static void Header(IMemoryMappedSection global, int processId, uint flags, int errorCode)
    {
      var header = new MemoryStream();
      using (var writer = new BinaryWriter(header))
      {
        writer.Write(processId);
        writer.Write(flags);
        writer.Write(errorCode);
        writer.Write((byte) 1);
      }
      global.WriteHeader(header.ToArray());
    }

    /// <summary>A command of System.Data.SqlClient run from the method for the given time, its reader reading the records
    /// (and one read more, which finds no record).</summary>
    public bool SqlCommand(string method, int records, string text, TimeSpan duration = default) => Write(SqlCommandFlag, () =>
    {
      var command = Guid.NewGuid();
      Event(40, Events, Data, w =>
      {
        Ids(w, command, 1);
        String(w, text);
        Stack(w, method);
      });
      Event(42, Events, Data, w =>
      {
        Ids(w, command, 1);
        w.Write(records + 1);
      });
      myTimestamp += (ulong) duration.Ticks;
      Event(41, Events, Data, w => Ids(w, command, 1));
    });

    /// <summary>Connections opened from the method, all held at once, then closed.</summary>
    public bool SqlConnections(string method, int count) => Write(SqlConnectionFlag, () =>
    {
      var connections = new Guid[count];
      for (var i = 0; i < count; i++)
        Event(38, Events, Data, w =>
        {
          Ids(w, connections[i] = Guid.NewGuid(), (uint) i + 1);
          String(w, "Server=db;Database=app");
          Stack(w, method);
        });
      for (var i = 0; i < count; i++)
        Event(39, Events, Data, w => Ids(w, connections[i], (uint) i + 1));
    });

    /// <summary>A sampled small-object-heap allocation of the type in the method.</summary>
    public bool Allocation(string method, string type, long bytes) => Write(AllocationSampling, () => Event(17, Events, Data, w =>
    {
      w.Write((ushort) 0);
      w.Write(0u);
      w.Write(0u);
      w.Write((ulong) bytes);
      w.Write((ulong) type.GetHashCode());
      String(w, type);
      w.Write(0u);
      w.Write(0UL);
      Stack(w, method);
    }));

    internal void Finish(uint reason)
    {
      lock (this)
      {
        Event(0xEF, Events);
        using (var writer = myRings[Events].Writer()) writer.Write(reason);
        Publish();
      }
      myLifetime.Terminate();
    }

    private bool Write(uint flag, Action write)
    {
      if ((myFlags & flag) == 0) return false;
      lock (this)
      {
        write();
        Publish();
      }
      return true;
    }

    /// <summary>The payload goes to its section, the record (timestamp, type) to the records' section.</summary>
    private void Event(byte type, int section, int payloadSection = 0, Action<BinaryWriter> payload = null)
    {
      if (payload != null)
        using (var writer = myRings[payloadSection].Writer()) payload(writer);
      using (var events = myRings[section].Writer())
      {
        events.Write(++myTimestamp);
        events.Write(type);
      }
    }

    private static void Ids(BinaryWriter writer, Guid id, uint thread)
    {
      writer.Write(id.ToByteArray());
      writer.Write(thread);
    }

    private static void String(BinaryWriter writer, string text)
    {
      var bytes = Encoding.UTF8.GetBytes(text);
      writer.Write(bytes.Length);
      writer.Write(bytes);
    }

    /// <summary>
    /// A stack of one frame in the method; its module and the method, with its IL-to-native map, are
    /// loaded first. The module is the one of Assemblies that defines the method; a method of none is
    /// in a module named by its namespace's first part.
    /// </summary>
    private void Stack(BinaryWriter writer, string method)
    {
      if (!myMethods.TryGetValue(method, out var id))
      {
        var dot = method.LastIndexOf('.');
        var (module, token) = Find(method.Substring(0, Math.Max(dot, 0)), method.Substring(dot + 1));
        if (!myModules.TryGetValue(module, out var moduleId))
          Event(1, Events, Metadata, w =>
          {
            w.Write(myModules[module] = moduleId = (ulong) myModules.Count + 1);
            String(w, module);
            w.Write(Guid.Empty.ToByteArray());
            String(w, "");
            String(w, "");
            w.Write(Guid.Empty.ToByteArray());
            String(w, "");
            w.Write((ushort) 0);
          });
        Event(2, Events, Metadata, w =>
        {
          w.Write(myMethods[method] = id = (ulong) myMethods.Count + 1);
          w.Write(moduleId);
          w.Write(token);
          w.Write(0x100u);
          w.Write(id << 16);
          String(w, method.Substring(0, Math.Max(dot, 0)));
          String(w, method.Substring(dot + 1));
          String(w, "()");
        });
        Event(3, Events, Metadata, w =>
        {
          w.Write(id);
          w.Write(1u);
          w.Write(0u);
          w.Write(0u);
        });
      }
      writer.Write(1);
      writer.Write((id << 16) + 0x10);
    }

    /// <summary>The path of the assembly that defines the type's method, and the method's metadata token.</summary>
    private (string Module, uint Token) Find(string type, string name)
    {
      foreach (var path in Assemblies)
      {
        using var reader = new PEReader(File.OpenRead(path));
        if (!reader.HasMetadata) continue;
        var metadata = reader.GetMetadataReader();
        foreach (var handle in metadata.MethodDefinitions)
        {
          var definition = metadata.GetMethodDefinition(handle);
          var declaring = metadata.GetTypeDefinition(definition.GetDeclaringType());
          if (metadata.GetString(definition.Name) == name && $"{metadata.GetString(declaring.Namespace)}.{metadata.GetString(declaring.Name)}" == type)
            return (path, (uint) MetadataTokens.GetToken(handle));
        }
      }
      return (type.Split('.')[0] + ".dll", 0x06000000u + (uint) myMethods.Count + 1);
    }

    /// <summary>Publishes what was written, the payload sections before the records.</summary>
    private void Publish()
    {
      foreach (var type in new[] { Metadata, Data, Rundown, Events })
        if (myRings.TryGetValue(type, out var ring))
          ring.Publish();
    }

    /// <summary>
    /// A ring of blocks behind a header of int64 read and write block counts, two miss counters and
    /// the int32 block size, placed at an 8-aligned offset that the header's first byte holds.
    /// </summary>
    public sealed unsafe class Ring
    {
      private const int BlockSize = 256, Blocks = 4096;
      private readonly IMemoryMappedSection mySection;
      private readonly long* myWriteOffset;
      private readonly MemoryStream myBytes = new MemoryStream();

      public Ring(Lifetime lifetime, IMemoryMappedSection global, int type)
      {
        mySection = global.AddSection(type, 64, (long) Blocks * BlockSize);
        var header = mySection.CreateHeader(lifetime, 48);
        var offset = (byte) (8 - header.DataPtr.ToInt64() % 8);
        *(byte*) header.DataPtr = offset;
        var data = (long*) (header.DataPtr + offset);
        myWriteOffset = data + 1;
        *(int*) (data + 4) = BlockSize;
      }

      public BinaryWriter Writer() => new BinaryWriter(myBytes, Encoding.UTF8, true);

      public void Publish()
      {
        var data = myBytes.ToArray();
        myBytes.SetLength(0);
        for (var offset = 0; offset < data.Length; offset += BlockSize - 4)
        {
          var used = Math.Min(BlockSize - 4, data.Length - offset);
          var block = (byte*) mySection.DataPtr + Volatile.Read(ref *myWriteOffset) % Blocks * BlockSize;
          *(int*) block = used;
          Marshal.Copy(data, offset, (IntPtr) (block + 4), used);
          Interlocked.Increment(ref *myWriteOffset);
        }
      }
    }
  }
}
