using System;
using System.Collections.Generic;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.MemoryAllocations
{
  /// <summary>
  /// A sampled allocation with its resolved stack.
  /// </summary>
  public readonly struct AllocationTick
  {
    public AllocationTick(DataCollector.Dal.Clr.AllocationTick tick, CallstackForest.NodeEntry backtraceNodeEntry)
    {
      Tick = tick;
      BacktraceNodeEntry = backtraceNodeEntry;
    }

    public DataCollector.Dal.Clr.AllocationTick Tick { get; }
    public CallstackForest.NodeEntry BacktraceNodeEntry { get; }
  }
}

namespace DPA.Core.Session.Impl.Inspections.Sql
{
  /// <summary>
  /// A started SQL command with the resolved stack that started it.
  /// </summary>
  public readonly struct CommandExecuting
  {
    public CommandExecuting(CallstackForest.NodeEntry backtraceNodeEntry, TimeSpan timestamp, Guid commandId, string commandText)
    {
      BacktraceNodeEntry = backtraceNodeEntry;
      Timestamp = timestamp;
      CommandId = commandId;
      CommandText = commandText;
    }

    public CallstackForest.NodeEntry BacktraceNodeEntry { get; }
    public TimeSpan Timestamp { get; }
    public Guid CommandId { get; }
    public string CommandText { get; }
  }

  /// <summary>
  /// An opened connection with the resolved stack that opened it.
  /// </summary>
  public readonly struct ConnectionOpened
  {
    public ConnectionOpened(DataCollector.Dal.Sql.ConnectionOpened connection, CallstackForest.NodeEntry backtraceNodeEntry)
    {
      Connection = connection;
      BacktraceNodeEntry = backtraceNodeEntry;
    }

    public DataCollector.Dal.Sql.ConnectionOpened Connection { get; }
    public CallstackForest.NodeEntry BacktraceNodeEntry { get; }
  }
}

namespace DPA.Core.Session.Impl.Inspections.Asp
{
  /// <summary>
  /// The start times of the ASP.NET Core steps running in each request, by trace identifier; steps
  /// of one request nest, so the last started is the first to end.
  /// </summary>
  public class ExecutingMap
  {
    private readonly Dictionary<string, Stack<TimeSpan>> myStarts = new Dictionary<string, Stack<TimeSpan>>();

    public ExecutingMap(Lifetime lifetime, IClrEvents clrEvents)
    {
      clrEvents.OnAspBeforeEvent.Advise(lifetime, before =>
      {
        lock (myStarts)
        {
          if (!myStarts.TryGetValue(before.TraceIdentifier, out var starts))
            myStarts.Add(before.TraceIdentifier, starts = new Stack<TimeSpan>());
          starts.Push(before.Timestamp);
        }
      });
    }

    public bool TryTakeStart(string traceIdentifier, out TimeSpan start)
    {
      lock (myStarts)
      {
        start = default;
        if (!myStarts.TryGetValue(traceIdentifier, out var starts) || starts.Count == 0) return false;
        start = starts.Pop();
        if (starts.Count == 0) myStarts.Remove(traceIdentifier);
        return true;
      }
    }
  }
}
