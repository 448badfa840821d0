// Stand-in for the feature usage statistics library (JetBrains.UsageStatistics.FUS.*): a collector
// declares a group of events with typed fields, and logging an event hands its values to the
// feature usage logger, which keeps the records of the run and writes them to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.UsageStatistics.FUS.EventLog.Fus
{
  public class FeatureUsageRecord
  {
    public FeatureUsageRecord(string groupId, int groupVersion, string eventId, IReadOnlyDictionary<string, object> data)
    {
      GroupId = groupId;
      GroupVersion = groupVersion;
      EventId = eventId;
      Data = data;
    }

    public string GroupId { get; }
    public int GroupVersion { get; }
    public string EventId { get; }
    public IReadOnlyDictionary<string, object> Data { get; }

    public override string ToString() => $"{GroupId}.{GroupVersion} {EventId} {{{string.Join(", ", Data.Select(pair => $"{pair.Key}={pair.Value}"))}}}";
  }

  [Application.ShellComponent]
  public class FeatureUsageLogger
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<FeatureUsageLogger>();
    private readonly List<FeatureUsageRecord> myRecords = new List<FeatureUsageRecord>();

    public IReadOnlyList<FeatureUsageRecord> Records
    {
      get { lock (myRecords) return myRecords.ToList(); }
    }

    public void Log(FeatureUsageRecord record)
    {
      lock (myRecords) myRecords.Add(record);
      ourLogger.Verbose(record.ToString());
    }
  }
}

namespace JetBrains.UsageStatistics.FUS.EventLog.Events
{
  public abstract class EventField
  {
    protected EventField(string name, string description)
    {
      Name = name;
      Description = description;
    }

    public string Name { get; }
    public string Description { get; }
  }

  public class EventField<T> : EventField
  {
    public EventField(string name, string description) : base(name, description) { }

    public virtual object Convert(T value) => value;

    public EventPair With(T value) => new EventPair(this, Convert(value));
  }

  public readonly struct EventPair
  {
    public EventPair(EventField field, object value)
    {
      Field = field;
      Value = value;
    }

    public EventField Field { get; }
    public object Value { get; }
  }

  public class IntEventField : EventField<int> { public IntEventField(string name, string description) : base(name, description) { } }

  public class LongEventField : EventField<long> { public LongEventField(string name, string description) : base(name, description) { } }

  /// <summary>Sends the value rounded up to a power of two, so that close counts read the same.</summary>
  public class RoundedLongEventField : EventField<long>
  {
    public RoundedLongEventField(string name, string description) : base(name, description) { }

    public override object Convert(long value)
    {
      if (value <= 0) return value;
      var rounded = 1L;
      while (rounded < value && rounded < long.MaxValue / 2) rounded <<= 1;
      return rounded;
    }
  }

  /// <summary>Sends the name of the enum member.</summary>
  public class EnumEventField<T> : EventField<T> where T : struct, Enum
  {
    public EnumEventField(string name, string description) : base(name, description) { }

    public override object Convert(T value) => value.ToString();
  }

  public static class EventFields
  {
    public static IntEventField Int(string name, string description) => new IntEventField(name, description);
    public static LongEventField Long(string name, string description) => new LongEventField(name, description);
    public static RoundedLongEventField RoundedLong(string name, string description) => new RoundedLongEventField(name, description);
    public static EnumEventField<T> Enum<T>(string name, string description) where T : struct, System.Enum => new EnumEventField<T>(name, description);
  }
}

namespace JetBrains.UsageStatistics.FUS.EventLog
{
  /// <summary>The events of one collector, sent under the group's id and version.</summary>
  public class EventLogGroup
  {
    private readonly FeatureUsageLogger myLogger;
    private readonly HashSet<string> myEventIds = new HashSet<string>();

    public EventLogGroup(string id, string description, int version, FeatureUsageLogger logger)
    {
      Id = id;
      Description = description;
      Version = version;
      myLogger = logger;
    }

    public string Id { get; }
    public string Description { get; }
    public int Version { get; }

    private T Register<T>(string eventId, T @event)
    {
      if (!myEventIds.Add(eventId)) throw new ArgumentException($"Event '{eventId}' is registered twice in group '{Id}'");
      return @event;
    }

    internal void Log(string eventId, IEnumerable<EventPair> pairs) =>
      myLogger.Log(new FeatureUsageRecord(Id, Version, eventId, pairs.ToDictionary(pair => pair.Field.Name, pair => pair.Value)));

    public EventId RegisterEvent(string eventId, string description) => Register(eventId, new EventId(this, eventId));

    public EventId1<T1> RegisterEvent<T1>(string eventId, string description, EventField<T1> field1) =>
      Register(eventId, new EventId1<T1>(this, eventId, field1));

    public EventId2<T1, T2> RegisterEvent<T1, T2>(string eventId, string description, EventField<T1> field1, EventField<T2> field2) =>
      Register(eventId, new EventId2<T1, T2>(this, eventId, field1, field2));

    public EventId3<T1, T2, T3> RegisterEvent<T1, T2, T3>(string eventId, string description, EventField<T1> field1, EventField<T2> field2, EventField<T3> field3) =>
      Register(eventId, new EventId3<T1, T2, T3>(this, eventId, field1, field2, field3));

    public VarargEventId RegisterVarargEvent(string eventId, string description, params EventField[] fields) =>
      Register(eventId, new VarargEventId(this, eventId, fields));
  }

  public class EventId
  {
    public EventId(EventLogGroup group, string id)
    {
      Group = group;
      Id = id;
    }

    protected EventLogGroup Group { get; }
    public string Id { get; }

    public void Log() => Group.Log(Id, new EventPair[0]);
  }

  public class EventId1<T1> : EventId
  {
    private readonly EventField<T1> myField1;

    public EventId1(EventLogGroup group, string id, EventField<T1> field1) : base(group, id) => myField1 = field1;

    public void Log(T1 value1) => Group.Log(Id, new[] { myField1.With(value1) });
  }

  public class EventId2<T1, T2> : EventId
  {
    private readonly EventField<T1> myField1;
    private readonly EventField<T2> myField2;

    public EventId2(EventLogGroup group, string id, EventField<T1> field1, EventField<T2> field2) : base(group, id)
    {
      myField1 = field1;
      myField2 = field2;
    }

    public void Log(T1 value1, T2 value2) => Group.Log(Id, new[] { myField1.With(value1), myField2.With(value2) });
  }

  public class EventId3<T1, T2, T3> : EventId
  {
    private readonly EventField<T1> myField1;
    private readonly EventField<T2> myField2;
    private readonly EventField<T3> myField3;

    public EventId3(EventLogGroup group, string id, EventField<T1> field1, EventField<T2> field2, EventField<T3> field3) : base(group, id)
    {
      myField1 = field1;
      myField2 = field2;
      myField3 = field3;
    }

    public void Log(T1 value1, T2 value2, T3 value3) => Group.Log(Id, new[] { myField1.With(value1), myField2.With(value2), myField3.With(value3) });
  }

  /// <summary>An event that takes any of its fields, and no other.</summary>
  public class VarargEventId : EventId
  {
    private readonly HashSet<EventField> myFields;

    public VarargEventId(EventLogGroup group, string id, EventField[] fields) : base(group, id) => myFields = new HashSet<EventField>(fields);

    public void Log(params EventPair[] pairs)
    {
      var unknown = pairs.FirstOrDefault(pair => !myFields.Contains(pair.Field));
      if (unknown.Field != null) throw new ArgumentException($"Field '{unknown.Field.Name}' is not a field of event '{Id}'");
      Group.Log(Id, pairs);
    }
  }
}

namespace JetBrains.UsageStatistics.FUS.Collectors
{
  using JetBrains.UsageStatistics.FUS.EventLog;

  /// <summary>A collector of counted events; the platform reads its events from its group.</summary>
  public abstract class CounterUsagesCollector
  {
    public abstract EventLogGroup GetGroup();
  }

  public sealed class CounterUsagesCollectorAttribute : PartAttribute
  {
    public CounterUsagesCollectorAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) : base(instantiation) { }
  }
}
