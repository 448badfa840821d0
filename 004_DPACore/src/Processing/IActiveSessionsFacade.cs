/*
 * Gives a read-only view of the active sessions and their subscription count, with no member that
 * changes either.
 */
using DPA.Core.Session;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface IActiveSessionsFacade {
    IReadonlyCollectionEvents<ISession> Sessions { get; }
    IReadonlyProperty<int> ActiveSubscriptionsCount { get; }
  }
}
