/*
 * Implements both the writable events view and the read-only facade over the same two objects, so
 * changes made through ISessionsControllerEvents are exactly what facade consumers observe.
 */
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

// ReSharper disable once CheckNamespace

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  class SessionsControllerEvents : ISessionsControllerFacade, ISessionsControllerEvents
  {
    private readonly ICollectionEvents<ISession> mySessions;
    IReadonlyCollectionEvents<ISession> ISessionsControllerFacade.Sessions => mySessions;
    ICollectionEvents<ISession>         ISessionsControllerEvents.Sessions => mySessions;

    public SessionsControllerEvents(Lifetime lifetime)
    {
      // The list lives on a lifetime nested in the given one, so it ends when the outer lifetime
      // ends.
      mySessions = new ListEvents<ISession>(Lifetime.Define(lifetime, nameof(SessionsControllerEvents)).Lifetime, "ActiveSessions");
    }
    
    /// <summary>
    /// Starts at zero and is created at field initialization, independent of the lifetime.
    /// </summary>
    readonly IAsyncDataController<int> myActiveSubscriptionsCount = DataProviders.CreateAsync(0);

    IAsyncDataProvider<int> ISessionsControllerFacade.ActiveSubscriptionsCount => myActiveSubscriptionsCount;
    IAsyncDataController<int> ISessionsControllerEvents.ActiveSubscriptionsCount => myActiveSubscriptionsCount;
  }
}
