/*
 * Stack traces and sessions are kept in two dictionaries keyed by id, and each dictionary is
 * guarded by its own lock. Persisting a model with an empty id first swaps it for a copy that
 * carries the generator's next id. The model is then stored, replacing any entry with that id, and
 * the stored model is returned. Lookups return null for unknown ids.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage;

namespace DPA.Core.Processing.Impl
{
  /// <summary>
  /// Keeps the sessions and stack traces of the solution in memory; persisting gives a value an id
  /// when it has none yet.
  /// </summary>
  public class SuspicionCache : ISuspicionCache
  {
    private readonly IIdGenerator myIds;
    private readonly Dictionary<StackTraceId, StackTrace> myStackTraces = new Dictionary<StackTraceId, StackTrace>();
    private readonly Dictionary<SessionId, SessionInfo> mySessions = new Dictionary<SessionId, SessionInfo>();

    public SuspicionCache(IIdGenerator ids) => myIds = ids;

    public StackTrace PersistStackTrace(StackTrace model)
    {
      lock (myStackTraces)
      {
        // Callers must use the returned model, since the one they passed in still has its empty
        // id.
        if (model.Id.IsEmpty) model = new StackTrace(myIds.NextStackTraceId(), model.StackFrames);
        myStackTraces[model.Id] = model;
        return model;
      }
    }

    public StackTrace GetStackTrace(StackTraceId id)
    {
      lock (myStackTraces) return myStackTraces.TryGetValue(id, out var stackTrace) ? stackTrace : null;
    }

    public SessionInfo PersistSession(SessionInfo model)
    {
      lock (mySessions)
      {
        if (model.Id.IsEmpty) model = model.WithId(myIds.NextSessionId());
        mySessions[model.Id] = model;
        return model;
      }
    }

    public SessionInfo GetSession(SessionId id)
    {
      lock (mySessions) return mySessions.TryGetValue(id, out var session) ? session : null;
    }
  }
}
