/*
 * Measures how many rows SQL commands return. Each time a data reader is disposed, its row count
 * is added to statistics kept per command text and per call-stack node where the command ran. The
 * executing command is looked up by id in a shared cache, and the count is corrected for one extra
 * read before it is compared with the configured threshold. When streaming finishes, every
 * (command text, node) pair whose stack trace has a user frame fires a suspicion with the maximum,
 * total, command count, count over threshold and the threshold itself, and the processing state
 * becomes Ready.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using CommandExecuting = DPA.Core.Session.Impl.Inspections.Sql.CommandExecuting;

namespace DPA.Core.Session.Impl.Inspections
{
  [UsedImplicitly]
  public class SqlRecordCountInspection : IInspection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlRecordCountInspection>();

    private readonly SessionId mySessionId;
    [NotNull]
    private readonly CallstackForest myCallstackForest;
    [NotNull]
    private readonly IExecutingCommandCache myExecutingCommandCache;
    private int myTotalSuspicionCount;
    private int myTotalSuspicionWithUserFrameCount;
    /// <summary>
    /// Read once in the constructor; a row count counts as over it only when strictly greater.
    /// </summary>
    private readonly long myThreshold;
    private readonly IAsyncDataController<ProcessingState> myProcessingStateDataController;

    // ReSharper disable once InconsistentNaming
    private readonly Dictionary<string, CommandStatistics> myCommandStatisticsMap =
      new Dictionary<string, CommandStatistics>();

    public SqlRecordCountInspection(
      Lifetime lifetime,
      [NotNull] IDataEventsProvider dataEventsProvider,
      [NotNull] IAsyncDataControllerGroup asyncDataControllerGroup,
      SessionId sessionId,
      [NotNull] CallstackForest callstackForest,
      [NotNull] IExecutingCommandCache executingCommandCache,
      [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold)
    {
      if (dataEventsProvider == null) throw new ArgumentNullException("dataEventsProvider");

      mySessionId = sessionId;
      myThreshold = inspectingRelevanceThreshold.GetThresholds()[IssueType.SqlRecordCount];
      myCallstackForest = callstackForest ?? throw new ArgumentNullException("callstackForest");
      myExecutingCommandCache = executingCommandCache ?? throw new ArgumentNullException("executingCommandCache");
      dataEventsProvider.OnCommandDataReaderDisposing.Advise(lifetime, OnCommandDataReaderDisposing);

      // Starts as Processing and is set to Ready only after finalization has fired all suspicions.
      myProcessingStateDataController = DataProviders
        .CreateAsync(Processing.ProcessingState.Processing, asyncDataControllerGroup);

      OnSuspicion = new Signal<Suspicion>(lifetime, "OnSuspicion" + GetType().Name);
      dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
    }

    private void FinalizeInspection()
    {
      // Each command text's nodes are all reported, including those never over the threshold; the
      // threshold count travels in the payload.
      foreach (CommandStatistics stat in myCommandStatisticsMap.Values)
        foreach (var statistics in stat.ByNodeStatistics)
        {
          ProceedSuspicion(stat, statistics.Key, statistics.Value);
        }

      ourLogger.Info("SessionId: {0} inspection generate {1} suspicions containing {2} with user frames",
        mySessionId, myTotalSuspicionCount, myTotalSuspicionWithUserFrameCount);

      myProcessingStateDataController.Value = Processing.ProcessingState.Ready;
    }

    private void ProceedSuspicion(CommandStatistics type, CallstackForest.NodeEntry leafNodeEntry, RecordCounts recordCounts)
    {
      // Counted before the user-frame check, so pairs without a user frame add to the logged total
      // but fire nothing.
      myTotalSuspicionCount++;
      var stacktrace = GetStacktrace(leafNodeEntry);
      if (stacktrace.FirstUserFrame != null)
      {
        myTotalSuspicionWithUserFrameCount++;
      }
      else
      {
        return;
      }

      Suspicion<SqlRecordCountIssuePayload, SqlRecordCountOccurrencePayload> suspicion =
        new Suspicion<SqlRecordCountIssuePayload, SqlRecordCountOccurrencePayload>(IssueType.SqlRecordCount,
          stacktrace,
          new SqlRecordCountIssuePayload(type.CommandText),
          new SqlRecordCountOccurrencePayload(
            recordCounts.MaxRecordCount,
            recordCounts.TotalRecordCount,
            recordCounts.TotalCommandCount,
            recordCounts.CommandCountOverThreshold,
            myThreshold));
      OnSuspicion.Fire(suspicion);
    }

    private RuntimeStackTrace GetStacktrace(CallstackForest.NodeEntry leafNodeEntry)
    {
      RuntimeStackFrame[] runtimeStackFrames = myCallstackForest.GetFrames(leafNodeEntry);
      return new RuntimeStackTrace
      {
        StackFrames = runtimeStackFrames
      };
    }

    private void OnCommandDataReaderDisposing(CommandDataReaderDisposing commandDataReaderDisposing)
    {
      // A disposal whose command id is not in the cache is logged and dropped without touching any
      // statistics.
      if (!myExecutingCommandCache.TryGet(commandDataReaderDisposing.CommandId, out CommandExecuting commandExecuting))
      {
        ourLogger.Verbose("Command with id: {0} not found", commandDataReaderDisposing.CommandId);
        return;
      }

      if (!myCommandStatisticsMap.TryGetValue(commandExecuting.CommandText, out CommandStatistics stat))
      {
        stat = new CommandStatistics { CommandText = commandExecuting.CommandText };
        myCommandStatisticsMap.Add(commandExecuting.CommandText, stat);
      }

      // some kind of overhead
      // one extra MoveNext() call for empty select
      // for example:
      // select 1 where 0 = 1
      // always has row count == 1
      var actualRecordCount = Math.Max(0, commandDataReaderDisposing.ReadCount - 1);

      // With a threshold of 100, a count of 100 is not over it and a count of 101 is.
      stat.AddExecuted(commandExecuting.BacktraceNodeEntry, actualRecordCount, actualRecordCount > myThreshold);
    }

    public ISignal<Suspicion> OnSuspicion { get; }

    public IAsyncDataProvider<ProcessingState> ProcessingState => myProcessingStateDataController;

    /// <summary>
    /// Accumulated per node; Update returns a new value that must be written back, since the
    /// dictionary holds a copy.
    /// </summary>
    private struct RecordCounts
    {
      public long MaxRecordCount;
      public long TotalRecordCount;
      public int TotalCommandCount;
      public int CommandCountOverThreshold;

      /// <summary>
      /// A first execution sets the maximum and total to its own count and the command count to 1.
      /// </summary>
      public RecordCounts(long recordCount, bool overThreshold)
      {
        MaxRecordCount = recordCount;
        TotalRecordCount = recordCount;
        TotalCommandCount = 1;
        CommandCountOverThreshold = overThreshold ? 1 : 0;
      }

      /// <summary>
      /// Example with threshold 100: (max 5, total 5, commands 1, over 0) updated with 200 rows
      /// over the threshold gives (200, 205, 2, 1).
      /// </summary>
      public RecordCounts Update(long recordCount, bool overThreshold)
      {
        return new RecordCounts
        {
          MaxRecordCount = Math.Max(MaxRecordCount, recordCount),
          TotalRecordCount = TotalRecordCount + recordCount,
          TotalCommandCount = TotalCommandCount + 1,
          CommandCountOverThreshold = CommandCountOverThreshold + (overThreshold ? 1 : 0)
        };
      }
    }

    private class CommandStatistics
    {
      public string CommandText;

      public readonly Dictionary<CallstackForest.NodeEntry, RecordCounts> ByNodeStatistics =
        new Dictionary<CallstackForest.NodeEntry, RecordCounts>(CallstackForest.NodeEntry.NodeIndexComparer);

      public void AddExecuted(CallstackForest.NodeEntry nodeEntry, long recordCount, bool overThreshold)
      {
        // The first time a node is seen, its counts come from the constructor; after that they
        // come from Update.
        if (!ByNodeStatistics.TryGetValue(nodeEntry, out RecordCounts recordCounts))
        {
          ByNodeStatistics.Add(nodeEntry, new RecordCounts(recordCount, overThreshold));
        }
        else
        {
          ByNodeStatistics[nodeEntry] = recordCounts.Update(recordCount, overThreshold);
        }
      }
    }
  }
}
