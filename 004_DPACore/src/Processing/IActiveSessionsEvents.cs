/*
 * Exposes change events for the session collection and a writable observable count of active
 * subscriptions.
 */
using DPA.Core.Session;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface IActiveSessionsEvents {
    ICollectionEvents<ISession> Sessions { get; }
    IViewableProperty<int> ActiveSubscriptionsCount { get; }
  }
}
