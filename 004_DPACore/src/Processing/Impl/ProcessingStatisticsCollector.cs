/*
 * Each phase method returns a disposable that starts a stopwatch when created and, when disposed,
 * adds the elapsed time to that phase's slot in one shared array. When the lifetime terminates,
 * the six sums are passed in slot order to the statistics logger, if one was given. A phase object
 * that is never disposed adds nothing to its sum.
 */
using System;
using System.Diagnostics;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  /// <summary>
  /// Sums the time spent in each processing phase and reports the sums to the solution statistics
  /// when its lifetime ends.
  /// </summary>
  public class ProcessingStatisticsCollector : IProcessingStatisticsCollector
  {
    /// <summary>
    /// One slot per phase; indexes 0 to 5 follow the order of the six factory methods and the
    /// argument order of LogProcessingPerformance.
    /// </summary>
    private readonly TimeSpan[] myTotals = new TimeSpan[6];

    public ProcessingStatisticsCollector(Lifetime lifetime, [CanBeNull] ISolutionStatistics solutionStatistics)
    {
      lifetime.OnTermination(() =>
      {
        lock (myTotals)
          solutionStatistics?.LogProcessingPerformance(myTotals[0], myTotals[1], myTotals[2], myTotals[3], myTotals[4], myTotals[5]);
      });
    }

    public IDisposable ProcessingThread() => new Phase(this, 0);
    public IDisposable Outdating() => new Phase(this, 1);
    public IDisposable IlHashCalculation() => new Phase(this, 2);
    public IDisposable AsyncResolver() => new Phase(this, 3);
    public IDisposable Loading() => new Phase(this, 4);
    public IDisposable Cleaning() => new Phase(this, 5);

    private sealed class Phase : IDisposable
    {
      private readonly ProcessingStatisticsCollector myOwner;
      private readonly int myIndex;
      private readonly Stopwatch myStopwatch = Stopwatch.StartNew();

      public Phase(ProcessingStatisticsCollector owner, int index)
      {
        myOwner = owner;
        myIndex = index;
      }

      public void Dispose()
      {
        // Locking the array shared by all phases keeps two disposals running at once from losing
        // each other's additions.
        lock (myOwner.myTotals) myOwner.myTotals[myIndex] += myStopwatch.Elapsed;
      }
    }
  }
}
