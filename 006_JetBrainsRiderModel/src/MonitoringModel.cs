/*
 * Defines how each monitored process and its telemetry are serialized between the two ends. The
 * tool model is looked up on the solution by its extension name and keeps sessions in a map keyed
 * by a long id. A session value carries only its id and debug flag on the wire; its five signals
 * are child members that deliver readings once the session is in the map. Every event record's
 * Read and Write walk the same fields in the same order, and unsigned numbers are sent as signed
 * longs.
 */
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

// The monitoring tool's model, an extension of the IDE's solution: the monitored .NET sessions, each
// sending the front end its counters, GC events, allocations, heap sizes and exception counts.
namespace JetBrains.Rider.Model {
public class MonitoringToolModel : RdExtBase {
    /// <summary>
    /// Keys are sent as longs. Each session value is bindable, so the map carries the session's
    /// signals as well as its id and flag.
    /// </summary>
    public RdMap<long, ProtocolDotNetSession> DotNetSessions { get; }

    public MonitoringToolModel() {
        DotNetSessions = this.Child("dotNetSessions", new RdMap<long, ProtocolDotNetSession>(Serializers.ReadLong, Serializers.WriteLong,
            ProtocolDotNetSession.Read, ProtocolDotNetSession.Write));
    }
}

public static class SolutionMonitoringToolModelEx {
    /// <summary>
    /// The factory runs only when the solution has no extension under this name yet; later calls
    /// get that same model.
    /// </summary>
    public static MonitoringToolModel GetMonitoringToolModel(this Solution solution) =>
        solution.GetOrCreateExtension("monitoringToolModel", () => new MonitoringToolModel());
}

/// <summary>One monitored process.</summary>
public class ProtocolDotNetSession : RdBindableBase {
    public long SessionId { get; }
    public bool UnderDebug { get; }
    public RdSignal<Counter> OnCounter { get; }
    public RdSignal<GcEvent> OnGcEvent { get; }
    public RdSignal<HeapAllocation> OnHeapAllocation { get; }
    public RdSignal<HeapStat> OnHeapStat { get; }
    public RdSignal<ExceptionEvent> OnException { get; }

    /// <summary>
    /// Both ends build sessions through this constructor. The reader passes in the id and flag it
    /// read and gets fresh signals whose child names match this end's.
    /// </summary>
    public ProtocolDotNetSession(long sessionId, bool underDebug) {
        SessionId = sessionId;
        UnderDebug = underDebug;
        OnCounter = this.Child("onCounter", new RdSignal<Counter>(Counter.Read, Counter.Write));
        OnGcEvent = this.Child("onGcEvent", new RdSignal<GcEvent>(GcEvent.Read, GcEvent.Write));
        OnHeapAllocation = this.Child("onHeapAllocation", new RdSignal<HeapAllocation>(HeapAllocation.Read, HeapAllocation.Write));
        OnHeapStat = this.Child("onHeapStat", new RdSignal<HeapStat>(HeapStat.Read, HeapStat.Write));
        OnException = this.Child("onException", new RdSignal<ExceptionEvent>(ExceptionEvent.Read, ExceptionEvent.Write));
    }

    /// <summary>
    /// The reader takes the id before the flag, the same order Write uses. The signals are not part
    /// of the serialized value.
    /// </summary>
    public static CtxReadDelegate<ProtocolDotNetSession> Read = (ctx, reader) => new ProtocolDotNetSession(reader.ReadLong(), reader.ReadBool());
    public static CtxWriteDelegate<ProtocolDotNetSession> Write = (ctx, writer, value) => { writer.Write(value.SessionId); writer.Write(value.UnderDebug); };
}

public enum GcEventType { Start, Stop }
public enum AllocationKind { Soh, Loh }

/// <summary>A counter or metric reading: its provider (or meter), name, unit and value.</summary>
public sealed record Counter(string ProviderName, string Name, string Unit, double Value) {
    public static CtxReadDelegate<Counter> Read = (ctx, reader) => new Counter(reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadDouble());
    /// <summary>
    /// Fields are written in declaration order (provider, name, unit, value), and Read must take
    /// them in that same order.
    /// </summary>
    public static CtxWriteDelegate<Counter> Write = (ctx, writer, value) => {
        writer.Write(value.ProviderName);
        writer.Write(value.Name);
        writer.Write(value.Unit);
        writer.Write(value.Value);
    };
}

public sealed record GcEvent(ulong Timestamp, GcEventType Type) {
    /// <summary>
    /// Timestamps travel as signed longs. The unchecked casts keep the bits, so ulong.MaxValue is
    /// written as -1 and read back as ulong.MaxValue.
    /// </summary>
    public static CtxReadDelegate<GcEvent> Read = (ctx, reader) => new GcEvent((ulong) reader.ReadLong(), Serializers.ReadEnum<GcEventType>(ctx, reader));
    public static CtxWriteDelegate<GcEvent> Write = (ctx, writer, value) => { writer.Write((long) value.Timestamp); Serializers.WriteEnum(ctx, writer, value.Type); };
}

/// <summary>
/// The layout is timestamp, CLR instance id as an int, amount, then kind. Amount gets the same long
/// round trip as the timestamp.
/// </summary>
public sealed record HeapAllocation(ulong Timestamp, int ClrInstanceId, ulong Amount, AllocationKind Kind) {
    public static CtxReadDelegate<HeapAllocation> Read = (ctx, reader) =>
        new HeapAllocation((ulong) reader.ReadLong(), reader.ReadInt(), (ulong) reader.ReadLong(), Serializers.ReadEnum<AllocationKind>(ctx, reader));
    public static CtxWriteDelegate<HeapAllocation> Write = (ctx, writer, value) => {
        writer.Write((long) value.Timestamp);
        writer.Write(value.ClrInstanceId);
        writer.Write((long) value.Amount);
        Serializers.WriteEnum(ctx, writer, value.Kind);
    };
}

public sealed record HeapStat(ulong Timestamp, int ClrInstanceId, ulong Gen0Size, ulong Gen1Size, ulong Gen2Size, ulong LohSize, ulong PohSize) {
    public static CtxReadDelegate<HeapStat> Read = (ctx, reader) => new HeapStat((ulong) reader.ReadLong(), reader.ReadInt(),
        (ulong) reader.ReadLong(), (ulong) reader.ReadLong(), (ulong) reader.ReadLong(), (ulong) reader.ReadLong(), (ulong) reader.ReadLong());
    public static CtxWriteDelegate<HeapStat> Write = (ctx, writer, value) => {
        writer.Write((long) value.Timestamp);
        writer.Write(value.ClrInstanceId);
        // The array lists the sizes in the order of the constructor's parameters, which Read
        // relies on: Gen0, Gen1, Gen2, LOH, then POH, each written as a long.
        foreach (var size in new[] { value.Gen0Size, value.Gen1Size, value.Gen2Size, value.LohSize, value.PohSize })
            writer.Write((long) size);
    };
}

/// <summary>
/// The timestamp comes first, then the count, both as longs.
/// </summary>
public sealed record ExceptionEvent(ulong Timestamp, ulong Count) {
    public static CtxReadDelegate<ExceptionEvent> Read = (ctx, reader) => new ExceptionEvent((ulong) reader.ReadLong(), (ulong) reader.ReadLong());
    public static CtxWriteDelegate<ExceptionEvent> Write = (ctx, writer, value) => { writer.Write((long) value.Timestamp); writer.Write((long) value.Count); };
}
}
