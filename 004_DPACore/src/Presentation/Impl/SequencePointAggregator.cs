/*
 * Keeps a map from each sequence point to the active issues whose stack traces pass through it,
 * updated from the highlighting filter service's add and remove events. Keys match by
 * SequencePoint.IdComparer and issues by Issue.IdComparer. This code creates an entry on the first
 * issue for a point and removes it when that point's last issue leaves.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Session;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Interop;
using JetBrains.Util.Logging;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public class SequencePointAggregator
  {
    private readonly ILogger myLogger;

    [ThreadSafe]
    private class MyConcurrentSet<T> : IReadOnlySet<T>
    {
      private readonly ConcurrentDictionary<T, byte> myDictionary;

      public MyConcurrentSet([NotNull] IEqualityComparer<T> comparer)
      {
        // Concurrency level 2 and initial capacity 4, with the caller's comparer deciding
        // identity.
        myDictionary = new ConcurrentDictionary<T, byte>(2, 4, comparer);
      }

      public bool Contains(T item)
      {
        return myDictionary.ContainsKey(item);
      }

      public IEnumerator<T> GetEnumerator()
      {
        return myDictionary.Keys.GetEnumerator();
      }

      public void Add(T item)
      {
        // Assigning through the indexer makes Add idempotent: adding the same issue twice still
        // leaves one entry.
        myDictionary[item] = 0;
      }

      public void Remove(T item)
      {
        myDictionary.TryRemove(item, out var _);
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      public int Count => myDictionary.Count;

      /// <summary>
      /// The snapshot keeps the dictionary's comparer, so set comparisons use the same equality as
      /// Contains.
      /// </summary>
      private ISet<T> Snapshot() => new HashSet<T>(myDictionary.Keys, myDictionary.Comparer);
      public bool IsProperSubsetOf(IEnumerable<T> other) => Snapshot().IsProperSubsetOf(other);
      public bool IsProperSupersetOf(IEnumerable<T> other) => Snapshot().IsProperSupersetOf(other);
      public bool IsSubsetOf(IEnumerable<T> other) => Snapshot().IsSubsetOf(other);
      public bool IsSupersetOf(IEnumerable<T> other) => Snapshot().IsSupersetOf(other);
      public bool Overlaps(IEnumerable<T> other) => Snapshot().Overlaps(other);
      public bool SetEquals(IEnumerable<T> other) => Snapshot().SetEquals(other);
    }

    public DictionaryEvents<SequencePoint, IReadOnlySet<Issue>> SequencePointToIssues { get; }

    public SequencePointAggregator(Lifetime lifetime, IHighlightingFilterService highlightingFilterService)
    {
      myLogger = Logger.GetLogger<SequencePointAggregator>();

      SequencePointToIssues = new DictionaryEvents<SequencePoint, IReadOnlySet<Issue>>(
        lifetime,
        new PropertyId<KeyValuePair<SequencePoint, IReadOnlySet<Issue>>>(nameof(SequencePointAggregator)),
        new Dictionary<SequencePoint, IReadOnlySet<Issue>>(SequencePoint.IdComparer));
      highlightingFilterService.ActiveIssues.AddRemove.Advise(lifetime, args =>
      {
        var issue = args.Value.Value;
        myLogger.Trace("Advise {0}, Ack {1}, IssueId: {2}", args.Action, args.IsAcknowledging, args.Value.Key);
        // Null frames and frames without a sequence point are skipped. When several frames share
        // one point, the repeated Add keeps a single entry. On removal, once the first frame
        // empties and drops the entry, later frames find no set.
        foreach (var stackFrame in issue.StackTrace.StackFrames.WhereNotNull())
        {
          var sequencePoint = stackFrame.SequencePoint;
          if (sequencePoint == null)
            continue;

          if (args.IsAdding)
          {
            var issues =
              (MyConcurrentSet<Issue>) SequencePointToIssues.GetOrCreateValue(sequencePoint,
                () => new MyConcurrentSet<Issue>(Issue.IdComparer));
            issues.Add(issue);
          }
          else if (args.IsRemoving)
          {
            var issuesSet = SequencePointToIssues.GetValueSafe(sequencePoint);              
            if (issuesSet != null)
            {
              var set = (MyConcurrentSet<Issue>) issuesSet;
              set.Remove(issue);
              // Dropping the emptied entry means lookups such as IssueTypes see no entry rather
              // than an empty set.
              if (set.Count == 0)
                SequencePointToIssues.Remove(sequencePoint);
            }
          }
        }
      });
    }
  }
}
