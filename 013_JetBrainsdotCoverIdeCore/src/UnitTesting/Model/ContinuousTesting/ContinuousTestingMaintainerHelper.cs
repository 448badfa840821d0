/*
 * Extension helpers for continuous-testing bookkeeping: set add and remove that run a callback
 * only when the set really changed, a walk from an element up to its nearest ancestor that is not
 * a test, and a guarded add to a blocking event queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting
{
  internal static class ContinuousTestingMaintainerHelper
  {
    public static bool Remove(this ISet<Int32<IUnitTestElement>> set, Int32<IUnitTestElement> testId, Action callback)
    {
      if (!set.Remove(testId))
        return false;
      callback();
      return true;
    }

    public static bool Add(this ISet<Int32<IUnitTestElement>> set, Int32<IUnitTestElement> testId, Action callback)
    {
      if (!set.Add(testId))
        return false;
      callback();
      return true;
    }

    /// <summary>
    /// Starts from the element's parent, not the element, and skips every ancestor of kind Test;
    /// null means the chain ran out before a non-test ancestor was found.
    /// </summary>
    public static Int32<IUnitTestElement>? TryGetTestContainerId(this IUnitTestElement element)
    {
      var cur = element.Parent;
      while (cur != null && cur.IsOfKind(UnitTestElementKind.Test))
        cur = cur.Parent;

      if (cur == null)
        return null;

      return cur.Id;
    }

    public static void AddIfPossible(this BlockingCollection<object> updatedEvents, object args)
    {
      // BlockingCollection.Add throws once CompleteAdding has been called, so events arriving
      // after completion are dropped instead.
      if (updatedEvents.IsAddingCompleted)
        return;
      updatedEvents.Add(args);
    }
  }
}
