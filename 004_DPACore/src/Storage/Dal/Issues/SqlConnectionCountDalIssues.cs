/*
 * Fixed-layout payloads for the SQL connection count issue: the connection string id for the
 * issue, and the connection count for each occurrence.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Util;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;

namespace DPA.Core.Storage.Dal.Issues
{
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlConnectionCountDalIssuePayload
  {
    [FieldOffset(0)] public readonly StringId ConnectionString;

    /// <summary>
    /// Whatever the parameter is called, the value is stored as the connection string id.
    /// </summary>
    public SqlConnectionCountDalIssuePayload(StringId commandString) => ConnectionString = commandString;

    public const int Size = 32 + 4;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlConnectionCountDalOccurrencePayload : IDalOccurrencePayload
  {
    // See IOccurrence(Payload).Metric
    [FieldOffset(0)] public readonly int Count;

    /// <summary>
    /// The int count is widened to long, so 7 connections give a metric of 7.
    /// </summary>
    public long Metric => Count;

    /// <summary>
    /// Four bytes, the width of the single int field at offset 0.
    /// </summary>
    public const int Size = sizeof(int);

    public SqlConnectionCountDalOccurrencePayload(int count) => Count = count;

    public override int GetHashCode() => Count.GetHashCode();
  }
}
