/*
 * Declares the stored forms of issue and occurrence payloads. Each uses explicit layout, with its
 * Size constant as the declared size and every field at a fixed byte offset, so a record's byte
 * image depends only on these declarations. Issue payloads hold one StringId that points into the
 * string storage. Occurrence payloads hold counters and implement IDalOccurrencePayload, whose
 * Metric picks the field they are ranked by. They also override GetHashCode, folding their fields
 * together with AddHash.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model.Id;
using DPA.Core.Util;

namespace DPA.Core.Storage.Dal.Issues
{
  // The stored forms of the payloads IssueTypeScopesRegistrations pairs with each issue type; like
  // the per-type ones beside them, each has a fixed size for the record storage.

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct EmptyDalIssuePayload
  {
    /// <summary>
    /// A struct with no fields still takes one byte, and the declared size states that explicitly.
    /// </summary>
    public const int Size = 1;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct AllocationDalIssuePayload
  {
    /// <summary>
    /// Changing any Size or FieldOffset here changes the byte image of every stored record of this
    /// type.
    /// </summary>
    [FieldOffset(0)] public readonly StringId TypeName;

    public const int Size = 32 + 4;

    public AllocationDalIssuePayload(StringId typeName) => TypeName = typeName;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlCommandTextDalIssuePayload
  {
    [FieldOffset(0)] public readonly StringId CommandText;

    public const int Size = 32 + 4;

    public SqlCommandTextDalIssuePayload(StringId commandText) => CommandText = commandText;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlConnectionStringDalIssuePayload
  {
    [FieldOffset(0)] public readonly StringId ConnectionString;

    public const int Size = 32 + 4;

    public SqlConnectionStringDalIssuePayload(StringId connectionString) => ConnectionString = connectionString;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct AllocationDalOccurrencePayload : IDalOccurrencePayload
  {
    [FieldOffset(0)] public readonly long TotalAmount;
    [FieldOffset(8)] public readonly int Count;

    /// <summary>
    /// 8 + 4 = 12 bytes: TotalAmount fills offsets 0 to 7 and Count fills 8 to 11, with no padding.
    /// </summary>
    public const int Size = sizeof(long) + sizeof(int);

    public AllocationDalOccurrencePayload(long totalAmount, int count)
    {
      TotalAmount = totalAmount;
      Count = count;
    }

    /// <summary>
    /// Ranked by the total amount, not by the count.
    /// </summary>
    public long Metric => TotalAmount;

    /// <summary>
    /// With TotalAmount 5 and Count 2: 5.GetHashCode() is 5, times 397 gives 1985, and 1985 ^ 2
    /// gives 1987.
    /// </summary>
    public override int GetHashCode() => TotalAmount.GetHashCode().AddHash(Count);
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct TotalCountDalOccurrencePayload : IDalOccurrencePayload
  {
    [FieldOffset(0)] public readonly long TotalCount;

    public const int Size = sizeof(long);

    public TotalCountDalOccurrencePayload(long totalCount) => TotalCount = totalCount;

    public long Metric => TotalCount;

    public override int GetHashCode() => TotalCount.GetHashCode();
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlRecordCountDalOccurrencePayload : IDalOccurrencePayload
  {
    [FieldOffset(0)] public readonly long MaxRecordCount;
    [FieldOffset(8)] public readonly long TotalRecordCount;
    [FieldOffset(16)] public readonly long ActualThreshold;
    [FieldOffset(24)] public readonly int CommandCount;
    [FieldOffset(28)] public readonly int CommandCountOverThreshold;

    /// <summary>
    /// 8 + 8 + 8 + 4 + 4 = 32: the last int sits at offset 28 and ends exactly at byte 32.
    /// </summary>
    public const int Size = 8 + 8 + 8 + 4 + 4;

    /// <summary>
    /// actualThreshold comes last in the parameter list even though it is stored at offset 16, so
    /// callers must follow the parameter order, not the layout.
    /// </summary>
    public SqlRecordCountDalOccurrencePayload(long maxRecordCount, long totalRecordCount, int commandCount, int commandCountOverThreshold, long actualThreshold)
    {
      MaxRecordCount = maxRecordCount;
      TotalRecordCount = totalRecordCount;
      CommandCount = commandCount;
      CommandCountOverThreshold = commandCountOverThreshold;
      ActualThreshold = actualThreshold;
    }

    /// <summary>
    /// Ranked by the largest record count of a single command, not by the total.
    /// </summary>
    public long Metric => MaxRecordCount;

    /// <summary>
    /// Each AddHash step multiplies by 397 before the XOR, so the order of the folded fields
    /// matters to the result.
    /// </summary>
    public override int GetHashCode() => MaxRecordCount.GetHashCode().AddHash(TotalRecordCount.GetHashCode()).AddHash(CommandCount).AddHash(CommandCountOverThreshold);
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct DurationDalOccurrencePayload : IDalOccurrencePayload
  {
    [FieldOffset(0)] public readonly long MaxDuration;
    [FieldOffset(8)] public readonly long TotalDuration;
    [FieldOffset(16)] public readonly long ActualThreshold;
    [FieldOffset(24)] public readonly int Count;
    [FieldOffset(28)] public readonly int CountOverThreshold;

    /// <summary>
    /// Same 32-byte shape as the record count payload, with durations in place of record counts.
    /// </summary>
    public const int Size = 8 + 8 + 8 + 4 + 4;

    public DurationDalOccurrencePayload(long maxDuration, long totalDuration, int count, int countOverThreshold, long actualThreshold)
    {
      MaxDuration = maxDuration;
      TotalDuration = totalDuration;
      Count = count;
      CountOverThreshold = countOverThreshold;
      ActualThreshold = actualThreshold;
    }

    /// <summary>
    /// Ranked by the longest single duration.
    /// </summary>
    public long Metric => MaxDuration;

    public override int GetHashCode() => MaxDuration.GetHashCode().AddHash(TotalDuration.GetHashCode()).AddHash(Count).AddHash(CountOverThreshold);
  }
}
