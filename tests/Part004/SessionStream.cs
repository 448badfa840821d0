using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Session;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace Tests.Part004
{
  /// <summary>
  /// Plays the collector: adds ring buffer sections to a streaming storage's global section, writes
  /// records into them in the layout the readers read, and writes the session header.
  /// </summary>
  internal sealed class SessionStream
  {
    private const int BlockSize = 256;
    private readonly IMemoryMappedSection myGlobal;
    private readonly Dictionary<SectionType, (ChunkedRingBufferSectionHeader Header, IMemoryMappedSection Section, MemoryStream Bytes)> myRings = new();

    public SessionStream(Lifetime lifetime, IStreamingStorage storage) : this(lifetime, storage.StorageFileHandle)
    {
    }

    public SessionStream(Lifetime lifetime, SafeFileHandle storage)
    {
      var sections = MemoryMappedStorageFactory.OpenReadWrite(lifetime, storage, 0).LoadSections(lifetime);
      sections.MoveNext();
      myGlobal = sections.Current.CreateSection(lifetime);
      foreach (var type in new[] { SectionType.RuntimeMetadata, SectionType.RuntimeData, SectionType.Events })
      {
        var section = myGlobal.AddSection((int) type, 64, 64 * BlockSize);
        myRings[type] = (new ChunkedRingBufferSectionHeader(lifetime, section, BlockSize), section, new MemoryStream());
      }
    }

    public BinaryWriter Metadata => new(myRings[SectionType.RuntimeMetadata].Bytes, Encoding.UTF8, true);
    public BinaryWriter Data => new(myRings[SectionType.RuntimeData].Bytes, Encoding.UTF8, true);

    public SessionStream Event(ulong timestamp, EventType type, Action<BinaryWriter> payload = null, bool toMetadata = false)
    {
      using (var writer = toMetadata ? Metadata : Data) payload?.Invoke(writer);
      using var events = new BinaryWriter(myRings[SectionType.Events].Bytes, Encoding.UTF8, true);
      events.Write(timestamp);
      events.Write((byte) type);
      if (type == EventType.Finished) events.Write((uint) CollectorSessionStopReason.Profiler);
      return this;
    }

    public static void String(BinaryWriter writer, string text)
    {
      var bytes = Encoding.UTF8.GetBytes(text);
      writer.Write(bytes.Length);
      writer.Write(bytes);
    }

    public static void Stack(BinaryWriter writer, params ulong[] instructionPointers)
    {
      writer.Write(instructionPointers.Length);
      foreach (var ip in instructionPointers) writer.Write(ip);
    }

    /// <summary>
    /// Module 1 at a user path with method 10 "App.Orders.Load" at 0x1000..0x1100.
    /// </summary>
    public SessionStream AppModule(ulong timestamp) =>
      Event(timestamp, EventType.TimerResolution, w => w.Write(10_000_000L), true)
        .Event(timestamp + 1, EventType.ModuleLoad, w =>
        {
          w.Write(1UL);
          String(w, "/work/app/App.dll");
          w.Write(Guid.Empty.ToByteArray());
          String(w, "");
          String(w, "");
          w.Write(Guid.Empty.ToByteArray());
          String(w, "");
          w.Write((ushort) 0);
        }, true)
        .Event(timestamp + 2, EventType.MethodLoad, w =>
        {
          w.Write(10UL);
          w.Write(1UL);
          w.Write(0x06000001u);
          w.Write(0x100u);
          w.Write(0x1000UL);
          String(w, "App.Orders");
          String(w, "Load");
          String(w, "()");
        }, true);

    public SessionStream Command(ulong timestamp, Guid command, uint thread, string text) =>
      Event(timestamp, EventType.SqlClientSqlCommandExecuting, w =>
      {
        w.Write(command.ToByteArray());
        w.Write(thread);
        String(w, text);
        Stack(w, 0x1010, 0x9999);
      });

    public SessionStream CommandEnd(ulong timestamp, EventType type, Guid command, uint thread, int readCount = 0) =>
      Event(timestamp, type, w =>
      {
        w.Write(command.ToByteArray());
        w.Write(thread);
        if (type == EventType.SqlClientSqlCommandDataReaderDisposing) w.Write(readCount);
      });

    /// <summary>
    /// Publishes what was written, payload sections first, in blocks that start with their length.
    /// </summary>
    public unsafe SessionStream Publish()
    {
      foreach (var type in new[] { SectionType.RuntimeMetadata, SectionType.RuntimeData, SectionType.Events })
      {
        var (header, section, bytes) = myRings[type];
        var data = bytes.ToArray();
        bytes.SetLength(0);
        for (var offset = 0; offset < data.Length; offset += BlockSize - 4)
        {
          var used = Math.Min(BlockSize - 4, data.Length - offset);
          var block = (byte*) section.DataPtr + header.VirtualWriteOffset % (section.DataSize / BlockSize) * BlockSize;
          *(int*) block = used;
          Marshal.Copy(data, offset, (IntPtr) (block + 4), used);
          header.IncrementVirtualWriteOffset();
        }
      }
      return this;
    }

    public void Header(int processId, CollectFlags flags, int errorCode = 0)
    {
      var bytes = new MemoryStream();
      using (var writer = new BinaryWriter(bytes))
      {
        writer.Write(processId);
        writer.Write((uint) flags);
        writer.Write(errorCode);
        writer.Write((byte) 1);
      }
      myGlobal.WriteHeader(bytes.ToArray());
    }
  }
}
