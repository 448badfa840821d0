/*
 * Gives a session's modules, suspicion signal, id and info, and reports the end of the session
 * through a plain .NET event.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface ISession
  {
    ISessionModules Modules { get; }
    ISignal<Suspicion> OnSuspicion { get; }
    event System.Action EvSessionFinished;
    SessionId Id { get; }
    SessionInfo Info { get; }
  }
}
