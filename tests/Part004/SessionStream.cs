/*
 * Writes a collector session into a streaming storage so that the decoding tests can read it back.
 * The constructor takes the storage's first section as the global one and opens a ring for each
 * section type on it. Event writes an optional payload into the data or metadata ring, then the
 * event's timestamp and type into the events ring. The builder methods chain such events for a
 * module, SQL commands and their ends. Readers see nothing until Publish, and the tests write the
 * header last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Session;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace Tests.Part004
{
  /// <summary>
  /// Plays the collector: adds ring buffer sections to a streaming storage's global section, writes
  /// records into them in the layout the readers read, and writes the session header, both through
  /// the collector stand-in's writers.
  /// </summary>
  internal sealed class SessionStream
  {
    private readonly IMemoryMappedSection myGlobal;
    /// <summary>
    /// One ring for each section type, all inside the global section.
    /// </summary>
    private readonly Dictionary<SectionType, CollectorSession.Ring> myRings = new();

    public SessionStream(Lifetime lifetime, IStreamingStorage storage) : this(lifetime, storage.StorageFileHandle)
    {
    }

    public SessionStream(Lifetime lifetime, SafeFileHandle storage)
    {
      // The first section the storage yields becomes the global section.
      var sections = MemoryMappedStorageFactory.OpenReadWrite(lifetime, storage, 0).LoadSections(lifetime);
      sections.MoveNext();
      myGlobal = sections.Current.CreateSection(lifetime);
      // Each ring is identified by its section type's integer value.
      foreach (var type in new[] { SectionType.RuntimeMetadata, SectionType.RuntimeData, SectionType.Events })
        myRings[type] = new CollectorSession.Ring(lifetime, myGlobal, (int) type);
    }

    /// <summary>
    /// Each read of these properties opens a new writer, which the caller disposes.
    /// </summary>
    public BinaryWriter Metadata => myRings[SectionType.RuntimeMetadata].Writer();
    public BinaryWriter Data => myRings[SectionType.RuntimeData].Writer();

    public SessionStream Event(ulong timestamp, EventType type, Action<BinaryWriter> payload = null, bool toMetadata = false)
    {
      // Any payload goes in first; with no payload, a writer is still opened and closed with
      // nothing written.
      using (var writer = toMetadata ? Metadata : Data) payload?.Invoke(writer);
      using var events = myRings[SectionType.Events].Writer();
      // An event record is an 8-byte timestamp and a type byte and, for Finished only, a uint stop
      // reason, which here is always Profiler.
      events.Write(timestamp);
      events.Write((byte) type);
      if (type == EventType.Finished) events.Write((uint) CollectorSessionStopReason.Profiler);
      return this;
    }

    /// <summary>
    /// Length-prefixed UTF-8: a 4-byte byte count, then the bytes; "Load" becomes 4 followed by
    /// four bytes, and an empty string is a single 0.
    /// </summary>
    public static void String(BinaryWriter writer, string text)
    {
      var bytes = Encoding.UTF8.GetBytes(text);
      writer.Write(bytes.Length);
      writer.Write(bytes);
    }

    /// <summary>
    /// A 4-byte count, then each pointer as 8 bytes; two pointers take 20 bytes.
    /// </summary>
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
          // Module id 1, which the method record below refers to.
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
          // Method id 10 in module 1, with a code size of 0x100 starting at 0x1000.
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
        // 0x1010 falls inside App.Orders.Load's range 0x1000..0x1100 from AppModule; 0x9999 falls
        // inside no loaded method.
        Stack(w, 0x1010, 0x9999);
      });

    public SessionStream CommandEnd(ulong timestamp, EventType type, Guid command, uint thread, int readCount = 0) =>
      Event(timestamp, type, w =>
      {
        w.Write(command.ToByteArray());
        w.Write(thread);
        // Only the reader-disposing end carries a read count.
        if (type == EventType.SqlClientSqlCommandDataReaderDisposing) w.Write(readCount);
      });

    /// <summary>
    /// Publishes what was written, payload sections first, in blocks that start with their length.
    /// </summary>
    public SessionStream Publish()
    {
      foreach (var type in new[] { SectionType.RuntimeMetadata, SectionType.RuntimeData, SectionType.Events })
        myRings[type].Publish();
      return this;
    }

    /// <summary>
    /// Flags are written as their uint value, and the error code defaults to 0.
    /// </summary>
    public void Header(int processId, CollectFlags flags, int errorCode = 0) => CollectorSession.Header(myGlobal, processId, (uint) flags, errorCode);
  }
}
