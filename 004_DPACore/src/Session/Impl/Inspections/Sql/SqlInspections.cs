/*
 * Two SQL inspections keep per-stack statistics for each command text. The count inspection
 * tallies start events directly. The duration inspection waits for each end event, looks up its
 * start in the executing-command cache and feeds the elapsed time into DurationStatistics. Both
 * report their tables only when the base class calls FinalizeInspection after streaming finishes.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.Sql
{
  /// <summary>
  /// Counts the runs of each command text per stack.
  /// </summary>
  public class SqlCommandCountInspection : StackStatisticsInspection
  {
    /// <summary>
    /// The same text run from two different stacks gets two separate entries and is reported twice.
    /// </summary>
    private readonly Dictionary<(string CommandText, CallstackForest.NodeEntry Node), long> myCounts = new Dictionary<(string, CallstackForest.NodeEntry), long>();

    public SqlCommandCountInspection(Lifetime lifetime, IDataEventsProvider dataEventsProvider, IAsyncDataControllerGroup asyncDataControllerGroup,
      CallstackForest callstackForest)
      : base(lifetime, dataEventsProvider, asyncDataControllerGroup, callstackForest)
    {
      dataEventsProvider.OnCommandExecuting.Advise(lifetime, command =>
      {
        var key = (command.CommandText, command.BacktraceNodeEntry);
        // GetValueOrDefault yields 0 for a new key, so the first run of a pair stores 1.
        myCounts[key] = myCounts.GetValueOrDefault(key) + 1;
      });
    }

    /// <summary>
    /// This emits one suspicion per (text, stack) pair; Report silently skips stacks without a user
    /// frame.
    /// </summary>
    protected override void FinalizeInspection()
    {
      foreach (var count in myCounts)
        Report(count.Key.Node, stacktrace => new Suspicion<SqlCommandCountIssuePayload, SqlCommandCountOccurrencePayload>(
          IssueType.SqlCommandCount, stacktrace, new SqlCommandCountIssuePayload(count.Key.CommandText), new SqlCommandCountOccurrencePayload(count.Value)));
    }
  }

  /// <summary>
  /// Times the runs of each command text per stack, from its start to its end.
  /// </summary>
  public class SqlCommandDurationInspection : StackStatisticsInspection
  {
    private readonly TimeSpan myThreshold;
    private readonly Dictionary<(string CommandText, CallstackForest.NodeEntry Node), DurationStatistics> myDurations =
      new Dictionary<(string, CallstackForest.NodeEntry), DurationStatistics>();

    public SqlCommandDurationInspection(Lifetime lifetime, IDataEventsProvider dataEventsProvider, IAsyncDataControllerGroup asyncDataControllerGroup,
      CallstackForest callstackForest, IExecutingCommandCache executingCommandCache, IInspectingRelevanceThreshold inspectingRelevanceThreshold)
      : base(lifetime, dataEventsProvider, asyncDataControllerGroup, callstackForest)
    {
      // Thresholds are stored in ticks; when the table has no entry for this type, long.MaxValue
      // is used and no run ever counts as over the threshold.
      myThreshold = TimeSpan.FromTicks(inspectingRelevanceThreshold.GetThresholds().GetValueOrDefault(IssueType.SqlCommandDuration, long.MaxValue));
      dataEventsProvider.OnCommandExecuted.Advise(lifetime, executed =>
      {
        // An end event whose command id was never cached is skipped. Otherwise the duration is end
        // minus start: started at 2.0 s and ended at 2.5 s gives 500 ms.
        if (!executingCommandCache.TryGet(executed.CommandId, out var executing)) return;
        var key = (executing.CommandText, executing.BacktraceNodeEntry);
        // A missing key gives an all-zero DurationStatistics, so the first Add sets Max to the
        // duration and Count to 1.
        myDurations[key] = myDurations.GetValueOrDefault(key).Add(executed.Timestamp - executing.Timestamp, myThreshold);
      });
    }

    protected override void FinalizeInspection()
    {
      foreach (var duration in myDurations)
        Report(duration.Key.Node, stacktrace => new Suspicion<SqlCommandDurationIssuePayload, SqlCommandDurationOccurrencePayload>(
          IssueType.SqlCommandDuration, stacktrace, new SqlCommandDurationIssuePayload(duration.Key.CommandText),
          new SqlCommandDurationOccurrencePayload(duration.Value.Max, duration.Value.Total, duration.Value.Count, duration.Value.CountOverThreshold, myThreshold)));
    }
  }

  /// <summary>
  /// Longest and total duration of some runs, and how many runs took longer than the threshold.
  /// </summary>
  public readonly struct DurationStatistics
  {
    private DurationStatistics(TimeSpan max, TimeSpan total, int count, int countOverThreshold)
    {
      Max = max;
      Total = total;
      Count = count;
      CountOverThreshold = countOverThreshold;
    }

    public TimeSpan Max { get; }
    public TimeSpan Total { get; }
    public int Count { get; }
    public int CountOverThreshold { get; }

    /// <summary>
    /// Example: Max 300 ms, Count 2, threshold 400 ms, adding 500 ms gives Max 500 ms, Total plus
    /// 500 ms, Count 3 and one more over the threshold. The comparison is strict, so a run exactly
    /// at the threshold is not counted.
    /// </summary>
    public DurationStatistics Add(TimeSpan duration, TimeSpan threshold) =>
      new DurationStatistics(duration > Max ? duration : Max, Total + duration, Count + 1, CountOverThreshold + (duration > threshold ? 1 : 0));
  }
}
