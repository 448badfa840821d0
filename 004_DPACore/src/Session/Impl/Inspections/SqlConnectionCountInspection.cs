/*
 * Tracks SQL connections opened and closed during a session, and records for each connection
 * string and each call-stack node that opened it the largest number of its connections open at one
 * time. An open event stores the connection under its id and counts it against its connection
 * string and opening node. A close event finds that record and decrements the same node's count.
 * When streaming finishes, every (connection string, node) pair whose stack trace has a user frame
 * fires a suspicion carrying that peak count, and the processing state then becomes Ready. There
 * is no threshold here, so each such pair is reported.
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
using ConnectionOpened = DPA.Core.Session.Impl.Inspections.Sql.ConnectionOpened;

namespace DPA.Core.Session.Impl.Inspections
{
  public class SqlConnectionCountInspection : IInspection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlConnectionCountInspection>();

    private readonly SessionId mySessionId;
    [NotNull]
    private readonly CallstackForest myCallstackForest;
    /// <summary>
    /// Counts every (connection string, node) pair processed at finalization; the next counter
    /// counts only the pairs that fire a suspicion.
    /// </summary>
    private int myTotalSuspicionCount;
    private int myTotalSuspicionWithUserFrameCount;
    private readonly IAsyncDataController<ProcessingState> myProcessingStateDataController;

    // ReSharper disable once InconsistentNaming
    private readonly Dictionary<string, ConnectionStatistics> myConnectionStatisticsMap =
      new Dictionary<string, ConnectionStatistics>();
    // ReSharper disable once InconsistentNaming
    private readonly Dictionary<Guid, OpenedConnection> myOpenedConnectionsMap =
      new Dictionary<Guid, OpenedConnection>();

    public SqlConnectionCountInspection(
      Lifetime lifetime,
      [NotNull] IDataEventsProvider dataEventsProvider,
      [NotNull] IAsyncDataControllerGroup asyncDataControllerGroup,
      SessionId sessionId,
      [NotNull] CallstackForest callstackForest)
    {
      if (dataEventsProvider == null) throw new ArgumentNullException("dataEventsProvider");

      mySessionId = sessionId;
      myCallstackForest = callstackForest ?? throw new ArgumentNullException("callstackForest");
      dataEventsProvider.OnConnectionClosed.Advise(lifetime, OnConnectionClosed);
      dataEventsProvider.OnConnectionOpened.Advise(lifetime, OnConnectionOpened);

      // Starts as Processing and is switched to Ready only at the end of FinalizeInspection.
      myProcessingStateDataController = DataProviders
        .CreateAsync(Processing.ProcessingState.Processing, asyncDataControllerGroup);

      OnSuspicion = new Signal<Suspicion>(lifetime, "OnSuspicion" + GetType().Name);
      dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
    }

    private void FinalizeInspection()
    {
      // Visits each opening node of each connection string and passes on that node's peak count,
      // not its current count.
      foreach (ConnectionStatistics stat in myConnectionStatisticsMap.Values)
        foreach (var statistics in stat.ByNodeStatistics)
        {
          ProceedSuspicion(stat, statistics.Key, statistics.Value.MaxOpenedConnectionsCount);
        }

      ourLogger.Info("SessionId: {0} inspection generate {1} suspicions containing {2} with user frames",
        mySessionId, myTotalSuspicionCount, myTotalSuspicionWithUserFrameCount);

      myProcessingStateDataController.Value = Processing.ProcessingState.Ready;
    }

    private void ProceedSuspicion(
      ConnectionStatistics type,
      CallstackForest.NodeEntry leafNodeEntry,
      long executionCount)
    {
      // Counted before the user-frame check, so pairs without a user frame appear in the logged
      // total but fire nothing.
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

      Suspicion<SqlConnectionCountIssuePayload, SqlConnectionCountOccurrencePayload> suspicion =
        new Suspicion<SqlConnectionCountIssuePayload, SqlConnectionCountOccurrencePayload>(IssueType.SqlConnectionCount,
          stacktrace,
          new SqlConnectionCountIssuePayload(type.ConnectionString),
          new SqlConnectionCountOccurrencePayload((int) executionCount));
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

    private void OnConnectionClosed(ConnectionClosed connectionClosed)
    {
      // A close whose id was never opened, or was already closed, is logged and ignored.
      if (!myOpenedConnectionsMap.TryGetValue(connectionClosed.ConnectionId, out OpenedConnection connection))
      {
        ourLogger.Verbose("Command with id: {0} not found", connectionClosed.ConnectionId);
        return;
      }
      // Decrements the node recorded at open time, not the stack of the close event; the
      // connection-string entry exists because the open created it.
      myConnectionStatisticsMap[connection.ConnectionString].AddClosed(connection.Stacktrace);
      myOpenedConnectionsMap.Remove(connectionClosed.ConnectionId);
    }
    private void OnConnectionOpened(ConnectionOpened connectionOpened)
    {
      // A repeated open with the same id replaces the stored entry, and the count is incremented
      // again.
      myOpenedConnectionsMap[connectionOpened.Connection.ConnectionId] =
        new OpenedConnection(connectionOpened.Connection.ConnectionString, connectionOpened.BacktraceNodeEntry);

      if (!myConnectionStatisticsMap.TryGetValue(connectionOpened.Connection.ConnectionString, out ConnectionStatistics stat))
      {
        stat = new ConnectionStatistics { ConnectionString = connectionOpened.Connection.ConnectionString };
        myConnectionStatisticsMap.Add(connectionOpened.Connection.ConnectionString, stat);
      }

      stat.AddOpened(connectionOpened.BacktraceNodeEntry);
    }

    public ISignal<Suspicion> OnSuspicion { get; }

    public IAsyncDataProvider<ProcessingState> ProcessingState => myProcessingStateDataController;

    /// <summary>
    /// What a close event needs to find its counters: the connection string and the opening node.
    /// </summary>
    private struct OpenedConnection
    {
      public readonly string ConnectionString;
      public readonly CallstackForest.NodeEntry Stacktrace;

      public OpenedConnection(
        string connectionString,
        CallstackForest.NodeEntry stacktrace)
      {
        ConnectionString = connectionString;
        Stacktrace = stacktrace;
      }
    }

    private class ConnectionStatistics
    {
      public string ConnectionString;

      /// <summary>
      /// Nodes are matched with NodeIndexComparer, so entries that comparer treats as equal share
      /// one Statistics.
      /// </summary>
      public readonly Dictionary<CallstackForest.NodeEntry, Statistics> ByNodeStatistics =
        new Dictionary<CallstackForest.NodeEntry, Statistics>(CallstackForest.NodeEntry.NodeIndexComparer);

      /// <summary>
      /// Updates return a new value that the caller writes back into the dictionary, because a
      /// struct read from a dictionary is a copy. Example: (0,0) opened → (1,1), opened → (2,2),
      /// closed → (1,2), opened → (2,2); the peak reported is 2.
      /// </summary>
      public struct Statistics
      {
        public int OpenedConnectionsCount;
        public int MaxOpenedConnectionsCount;

        /// <summary>
        /// The peak is compared against the new open count, so it never decreases.
        /// </summary>
        public Statistics Opened()
        {
          return new Statistics
          {
            OpenedConnectionsCount = OpenedConnectionsCount + 1, 
            MaxOpenedConnectionsCount = Math.Max(MaxOpenedConnectionsCount, OpenedConnectionsCount + 1)
          };
        }

        /// <summary>
        /// Only the open count changes; the peak is kept.
        /// </summary>
        public Statistics Closed()
        {
          return new Statistics
          {
            OpenedConnectionsCount = OpenedConnectionsCount - 1,
            MaxOpenedConnectionsCount = MaxOpenedConnectionsCount
          };
        }
      }

      public void AddOpened(CallstackForest.NodeEntry nodeEntry)
      {
        // On a miss, recordCounts holds the default (0,0), and the added entry is overwritten on
        // the next line with (1,1).
        if (!ByNodeStatistics.TryGetValue(nodeEntry, out Statistics recordCounts))
        {
          ByNodeStatistics.Add(nodeEntry, new Statistics());
        }

        ByNodeStatistics[nodeEntry] = recordCounts.Opened();
      }

      public void AddClosed(CallstackForest.NodeEntry nodeEntry)
      {
        // Expects the node to exist; it was added by AddOpened for the same connection.
        ByNodeStatistics[nodeEntry] = ByNodeStatistics[nodeEntry].Closed();
      }
    }
  }
}
