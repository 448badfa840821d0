/*
 * Fixed-layout payloads for the SQL command duration issue. The issue holds the command text id.
 * Each occurrence holds the maximum and total duration, the threshold in effect, and how many
 * commands ran in total and over that threshold.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Storage.Dal.Issues
{
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlCommandDurationDalIssuePayload
  {
    [FieldOffset(0)] public readonly StringId CommandText;

    public const int Size = 32 + 4;

    public SqlCommandDurationDalIssuePayload(StringId commandText) => CommandText = commandText;
  }

  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlCommandDurationDalOccurrencePayload : IDalOccurrencePayload
  {
    // See IOccurrence(Payload).Metric
    [FieldOffset(0)]  public readonly long MaxDuration;

    /// <summary>
    /// Fields are packed back to back: longs at 0, 8 and 16 and ints at 24 and 28, ending at byte
    /// 32, which equals Size.
    /// </summary>
    [FieldOffset(8)]  public readonly long TotalDuration;
    [FieldOffset(16)] public readonly long ActualThreshold;
    [FieldOffset(24)] public readonly int CommandsCount;
    [FieldOffset(28)] public readonly int CommandsCountOverThreshold;
    
    /// <summary>
    /// The metric is the longest single duration, not the total.
    /// </summary>
    public long Metric => MaxDuration;

    public const int Size = 8 + 8 + 8 + 4 + 4;

    /// <summary>
    /// Parameter order differs from field order: actualThreshold comes last, after the two counts.
    /// </summary>
    public SqlCommandDurationDalOccurrencePayload(long maxDuration, long totalDuration, int commandsCount, int commandsCountOverThreshold, long actualThreshold)
    {
      MaxDuration = maxDuration;
      TotalDuration = totalDuration;
      CommandsCount = commandsCount;
      CommandsCountOverThreshold = commandsCountOverThreshold;
      ActualThreshold = actualThreshold;
    }
    

    public override int GetHashCode() => MaxDuration.GetHashCode().AddHash(TotalDuration.GetHashCode()).AddHash(CommandsCount.GetHashCode()).AddHash(CommandsCountOverThreshold.GetHashCode());
  }

}
