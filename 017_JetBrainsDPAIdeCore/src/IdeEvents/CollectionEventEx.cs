/*
 * Turns collection add/remove events into a count value whose updates are throttled. The exception
 * is a change between zero and non-zero, which is published at once. Both overloads keep the last
 * seen count in a captured local. They send ordinary changes through a grouping event, which
 * writes the value when it fires after the given span.
 */
using System;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    public static class CollectionEventEx
    {
        public static IDataController<int> ThrottlingCountController<T>(
            this IReadonlyCollectionEvents<T> readonlyCollectionEvents, Lifetime lifetime, IShellLocks shellLocks,
            TimeSpan span)
        {
            var countController = DataProviders.Create(readonlyCollectionEvents.Count);
            var previousCount = readonlyCollectionEvents.Count;
            // The grouped action reads the collection's Count at the moment it fires, so a burst
            // of changes publishes only the latest count.
            var groupingEvent = shellLocks.CreateGroupingEvent(lifetime, "FastCountController", span,
                () => { countController.Value = readonlyCollectionEvents.Count; });
            readonlyCollectionEvents.AddRemove.Advise(lifetime, () =>
            {
                // If the count is empty or non-empty both before and after (for example 3 to 4),
                // the update is deferred. A change from 0 to 1 or from 1 to 0 cancels any pending
                // grouped write and publishes at once, so the empty/non-empty state never lags.
                if (previousCount > 0 == readonlyCollectionEvents.Count > 0)
                    groupingEvent.FireIncomingDontProlongate();
                else
                {
                    groupingEvent.CancelIncoming();
                    countController.Value = readonlyCollectionEvents.Count;
                }

                previousCount = readonlyCollectionEvents.Count;
            });
            return countController;
        }

        public static IDataController<int> ThrottlingCountController<T>(
            this IReadonlyCollectionEvents<T> readonlyCollectionEvents, Lifetime lifetime, IShellLocks shellLocks,
            TimeSpan span,
            Func<T, bool> filter)
        {
            // The filtered count is computed once here. After that it is kept current by
            // increments and decrements, without rescanning the collection.
            var currentCount = readonlyCollectionEvents.Where(filter).Count();
            var countController = DataProviders.Create(currentCount);
            var previousCount = currentCount;
            var groupingEvent = shellLocks.CreateGroupingEvent(lifetime, "FastCountController", span,
                () => { countController.Value = currentCount; });
            readonlyCollectionEvents.AddRemove.Advise(lifetime, c =>
            {
                // Events for items the filter rejects leave the count unchanged and skip the
                // throttling logic entirely.
                if (!filter(c.Value))
                    return;

                switch (c.Action)
                {
                    case AddRemove.Add:
                        currentCount++;
                        break;
                    case AddRemove.Remove:
                        currentCount--;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (previousCount > 0 == currentCount > 0)
                    groupingEvent.FireIncomingDontProlongate();
                else
                {
                    groupingEvent.CancelIncoming();
                    countController.Value = currentCount;
                }

                previousCount = currentCount;
            });
            return countController;
        }
    }
}
