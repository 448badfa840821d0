/*
 * Holds duration statistics for one occurrence of a SQL command duration issue. Occurrences are
 * ranked by their slowest command, because Metric is MaxDuration in ticks.
 */
using System;
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlCommandDurationOccurrencePayload
    :
      IOccurrencePayload
  {
    public SqlCommandDurationOccurrencePayload(
      TimeSpan maxDuration,
      TimeSpan totalDuration,
      int commandsCount,
      int commandsCountOverThreshold,
      TimeSpan actualThreshold)
    {
      MaxDuration = maxDuration;
      TotalDuration = totalDuration;
      CommandsCount = commandsCount;
      CommandsCountOverThreshold = commandsCountOverThreshold;
      ActualThreshold = actualThreshold;
    }

    public TimeSpan MaxDuration { get; }
    public TimeSpan TotalDuration { get; }
    public TimeSpan ActualThreshold { get; }
    public int CommandsCount { get; }
    public int CommandsCountOverThreshold { get; }
    /// <summary>
    /// Uses integer tick division, so the remainder is dropped: 1000 ticks over 3 commands gives
    /// 333 ticks. A CommandsCount of zero throws DivideByZeroException.
    /// </summary>
    public TimeSpan AverageDuration => TimeSpan.FromTicks(TotalDuration.Ticks / CommandsCount);

    #region OccurrencePayload

    public long Metric => MaxDuration.Ticks;

    #endregion
  }
}
