/*
 * Fixed-layout payloads for the SQL command count issue: the issue part holds the command text id,
 * and each occurrence holds how many times that command ran.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Util;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;

namespace DPA.Core.Storage.Dal.Issues
{
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlCommandCountDalIssuePayload
  {
    [FieldOffset(0)] public readonly StringId CommandText;

    /// <summary>
    /// The attribute fixes the struct size to this constant, which may be larger than the field it
    /// holds.
    /// </summary>
    public const int Size = 32 + 4;

    public SqlCommandCountDalIssuePayload(StringId commandText) => CommandText = commandText;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlCommandCountDalOccurrencePayload : IDalOccurrencePayload
  {
    // See IOccurrence(Payload).Metric
    [FieldOffset(0)] public readonly long ExecutedCount;

    /// <summary>
    /// The executed count is the metric itself, so 12 executions report 12.
    /// </summary>
    public long Metric => ExecutedCount;


    /// <summary>
    /// Eight bytes, the width of the single long field at offset 0.
    /// </summary>
    public const int Size = sizeof(long);

    public SqlCommandCountDalOccurrencePayload(long executedCount) => ExecutedCount = executedCount;

    public override int GetHashCode() => ExecutedCount.GetHashCode();
  }
}
