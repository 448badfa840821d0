// Stand-in for the platform utilities (JetBrains.Util, JetBrains.Util.Concurrency,
// JetBrains.Util.DataStructures) as the debugger engine core of part 001 calls them: lock cookies,
// collection helpers, a small set type and logger helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.Util.Concurrency
{
  public static class ReaderWriterLockSlimEx
  {
    public static IDisposable UsingReadLock(this ReaderWriterLockSlim rwLock)
    {
      rwLock.EnterReadLock();
      return new DisposeAction(rwLock.ExitReadLock);
    }

    public static IDisposable UsingWriteLock(this ReaderWriterLockSlim rwLock)
    {
      rwLock.EnterWriteLock();
      return new DisposeAction(rwLock.ExitWriteLock);
    }
  }
}

namespace JetBrains.Util.DataStructures
{
  public static class CompactSetEx
  {
    public static HashSet<T> ToJetHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null) => new HashSet<T>(source, comparer);
  }

  /// <summary>A read-only set; Empty has no items.</summary>
  public class CompactSet<T> : IReadOnlyCollection<T>
  {
    public static readonly CompactSet<T> Empty = new CompactSet<T>(Enumerable.Empty<T>());
    private readonly HashSet<T> myItems;
    public CompactSet(IEnumerable<T> items) { myItems = new HashSet<T>(items); }
    public int Count => myItems.Count;
    public bool Contains(T item) => myItems.Contains(item);
    public IEnumerator<T> GetEnumerator() => myItems.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace JetBrains.Util
{
  public static class DebuggerCollectionEx
  {
    public static T[] ToArray<T>(this T[] source) => (T[]) source.Clone();
    public static IReadOnlyList<T> ToIReadOnlyList<T>(this IEnumerable<T> source) => source as IReadOnlyList<T> ?? source.ToList();
    public static T FirstNotNull<T>(this IEnumerable<T> source) where T : class => source.FirstOrDefault(x => x != null);
    public static IEnumerable<TResult> SelectNotNull<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) where TResult : class =>
      source.Select(selector).Where(x => x != null);
    public static HashSet<T> ToJetHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null) => new HashSet<T>(source, comparer);
    public static bool IsEmpty<T>(this Stack<T> stack) => stack.Count == 0;
    public static T TryPeek<T>(this Stack<T> stack) where T : class => stack.Count == 0 ? null : stack.Peek();
    public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
    {
      var seen = new HashSet<TKey>();
      return source.Where(x => seen.Add(keySelector(x)));
    }
    public static IEnumerable<T> Union<T>(this IEnumerable<T> source, T item) => source.Union(new[] {item});
  }

  public static class DebuggerLoggerEx
  {
    /// <summary>The trace level of the log, given only when tracing is on.</summary>
    public static LogWithLevel? Trace(this ILogger logger) => logger.WhenTrace();

    /// <summary>The function's result, or default after logging its exception as a warning.</summary>
    public static T CatchWarn<T>(this ILogger logger, Func<T> function)
    {
      try { return function(); }
      catch (Exception e)
      {
        logger.Warn(e);
        return default;
      }
    }
  }

  public static class LifetimeUtil
  {
    public static T WithLifetime<T>(T value, Lifetime lifetime) where T : IDisposable => value.WithLifetime(lifetime);
  }
}
