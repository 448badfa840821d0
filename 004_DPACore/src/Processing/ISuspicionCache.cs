/*
 * Persists and fetches stack traces and sessions, fetching by id; each Persist call returns a
 * model of the same type.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace DPA.Core.Processing
{
  public interface ISuspicionCache {
    StackTrace PersistStackTrace(StackTrace model);

    StackTrace GetStackTrace(StackTraceId id);

    SessionInfo PersistSession(SessionInfo model);

    SessionInfo GetSession(SessionId id);
  }
}
