/*
 * Defines two kinds of value attached to issues. Issue payloads are identities: their Equals and
 * GetHashCode decide which findings of one issue type are the same issue, and Accept sends each
 * payload to the visitor overload for its own struct type. Occurrence payloads are measurements at
 * one stack, and Metric reduces each one to a single long. That long is a byte count, an event
 * count, a duration in ticks or a row count, depending on the struct.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  /// <summary>
  /// The identity of an issue whose type and stack say everything (the ASP duration issues).
  /// </summary>
  public readonly struct EmptyIssuePayload : IIssuePayload, IIssuePayload<EmptyIssuePayload>
  {
    /// <summary>
    /// Every empty payload equals every other, so only the issue type and stack can set two such
    /// issues apart; hash 0 keeps that consistent.
    /// </summary>
    public bool Equals(EmptyIssuePayload other) => true;
    public override bool Equals(object obj) => obj is EmptyIssuePayload;
    public override int GetHashCode() => 0;
    /// <summary>
    /// Inside the struct, this has the static type of this struct, so overload resolution picks the
    /// matching visitor method even when the payload was reached through the interface.
    /// </summary>
    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args) => visitor.Accept(this, args);
  }

  /// <summary>
  /// The identity of an allocation issue: the allocated type.
  /// </summary>
  public readonly struct AllocationIssuePayload : IIssuePayload, IIssuePayload<AllocationIssuePayload>
  {
    public AllocationIssuePayload(string typeName) => TypeName = typeName;

    public string TypeName { get; }

    /// <summary>
    /// Ordinal string ==, so type names that differ only in case are separate issues.
    /// </summary>
    public bool Equals(AllocationIssuePayload other) => TypeName == other.TypeName;
    /// <summary>
    /// A payload of another struct never matches, even with the same text:
    /// AllocationIssuePayload("X") is not equal to SqlCommandTextIssuePayload("X").
    /// </summary>
    public override bool Equals(object obj) => obj is AllocationIssuePayload other && Equals(other);
    /// <summary>
    /// The hash must change together with Equals: equal names have to hash alike.
    /// </summary>
    public override int GetHashCode() => HashEx.ComputeStringHash(TypeName);
    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args) => visitor.Accept(this, args);
    public override string ToString() => TypeName;
  }

  /// <summary>
  /// The whole command text is the identity, so two texts that differ only in spacing or literals
  /// are two issues.
  /// </summary>
  public readonly struct SqlCommandTextIssuePayload : IIssuePayload, IIssuePayload<SqlCommandTextIssuePayload>
  {
    public SqlCommandTextIssuePayload(string commandText) => CommandText = commandText;

    public string CommandText { get; }

    /// <summary>
    /// Compares the strings ordinally, as the other string payloads do.
    /// </summary>
    public bool Equals(SqlCommandTextIssuePayload other) => CommandText == other.CommandText;
    public override bool Equals(object obj) => obj is SqlCommandTextIssuePayload other && Equals(other);
    public override int GetHashCode() => HashEx.ComputeStringHash(CommandText);
    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args) => visitor.Accept(this, args);
    public override string ToString() => CommandText;
  }

  /// <summary>
  /// Identifies a connection issue by its full connection string, compared ordinally.
  /// </summary>
  public readonly struct SqlConnectionStringIssuePayload : IIssuePayload, IIssuePayload<SqlConnectionStringIssuePayload>
  {
    public SqlConnectionStringIssuePayload(string connectionString) => ConnectionString = connectionString;

    public string ConnectionString { get; }

    public bool Equals(SqlConnectionStringIssuePayload other) => ConnectionString == other.ConnectionString;
    public override bool Equals(object obj) => obj is SqlConnectionStringIssuePayload other && Equals(other);
    public override int GetHashCode() => HashEx.ComputeStringHash(ConnectionString);
    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args) => visitor.Accept(this, args);
    public override string ToString() => ConnectionString;
  }

  /// <summary>
  /// The bytes allocated at one stack and how many allocations were sampled there; the metric is
  /// the bytes.
  /// </summary>
  public readonly struct AllocationOccurrencePayload : IOccurrencePayload
  {
    /// <summary>
    /// For example, a payload built with (350, 3) has Metric 350; Count plays no part in the
    /// metric.
    /// </summary>
    public AllocationOccurrencePayload(long totalAmount, int count)
    {
      TotalAmount = totalAmount;
      Count = count;
    }

    public long TotalAmount { get; }
    public int Count { get; }
    public long Metric => TotalAmount;
  }

  public readonly struct TotalCountOccurrencePayload : IOccurrencePayload
  {
    /// <summary>
    /// The count is its own metric.
    /// </summary>
    public TotalCountOccurrencePayload(long totalCount) => TotalCount = totalCount;

    public long TotalCount { get; }
    public long Metric => TotalCount;
  }

  /// <summary>
  /// Durations of the runs at one stack; the metric is the longest run, in ticks.
  /// </summary>
  public readonly struct DurationOccurrencePayload : IOccurrencePayload
  {
    /// <summary>
    /// Only MaxDuration feeds Metric; the total, the counts and the threshold are carried for
    /// display and take no part in ordering.
    /// </summary>
    public DurationOccurrencePayload(TimeSpan maxDuration, TimeSpan totalDuration, int count, int countOverThreshold, TimeSpan actualThreshold)
    {
      MaxDuration = maxDuration;
      TotalDuration = totalDuration;
      Count = count;
      CountOverThreshold = countOverThreshold;
      ActualThreshold = actualThreshold;
    }

    public TimeSpan MaxDuration { get; }
    public TimeSpan TotalDuration { get; }
    public int Count { get; }
    public int CountOverThreshold { get; }
    public TimeSpan ActualThreshold { get; }
    /// <summary>
    /// TimeSpan ticks are 100 ns, so a longest run of 1.5 ms gives Metric 15000.
    /// </summary>
    public long Metric => MaxDuration.Ticks;
  }

  /// <summary>
  /// Rows read by the runs of one command at one stack; the metric is the most rows one run read.
  /// </summary>
  public readonly struct SqlRecordCountOccurrencePayload : IOccurrencePayload
  {
    /// <summary>
    /// For example, runs reading 10, 500 and 40 rows give MaxRecordCount 500, TotalRecordCount 550
    /// and CommandCount 3 when built that way.
    /// </summary>
    public SqlRecordCountOccurrencePayload(long maxRecordCount, long totalRecordCount, int commandCount, int commandCountOverThreshold, long actualThreshold)
    {
      MaxRecordCount = maxRecordCount;
      TotalRecordCount = totalRecordCount;
      CommandCount = commandCount;
      CommandCountOverThreshold = commandCountOverThreshold;
      ActualThreshold = actualThreshold;
    }

    public long MaxRecordCount { get; }
    public long TotalRecordCount { get; }
    public int CommandCount { get; }
    public int CommandCountOverThreshold { get; }
    public long ActualThreshold { get; }
    /// <summary>
    /// Only the largest single read counts, so many small reads never outrank one large read.
    /// </summary>
    public long Metric => MaxRecordCount;
  }
}
