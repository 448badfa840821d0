/*
 * Maps engine threads of type TThread to debugger thread wrappers and tracks the active thread.
 * One lock guards the caches, the active thread and the snapshot. While a threads snapshot is
 * applied, Threads and ActiveThread answer from it and lookups prefer its threads, until
 * ClearSnapshot removes it. The IgnoreSnapshots methods read the live state instead. Subclasses
 * supply engine thread enumeration, suspension checks and the continue operations. Each public
 * continue method first lets the injected continue handlers intercept the call. Only when none
 * does so does it resume the debuggee and advance the session's debuggee timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Snapshot;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Backend.Threads
{
  public abstract class ThreadsManager<TThread> : IThreadsManager<TThread>
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ThreadsManager<TThread>>();
    private readonly IThreadShimsFactory<TThread> myThreadShimsFactory;
    private readonly IDebuggerSessionInternal mySession;
    private IThread<TThread> myActiveThread;
    private IThreadsSnapshot<TThread> myThreadsSnapshot;
    [Injected]
    public IEnumerable<IContinueHandler> ContinueHandlers { get; protected internal set; }

    private readonly object myLock = new object();
    /// <summary>
    /// Live wrappers keyed by engine thread. This class adds entries on lookup and removes none, so
    /// repeated lookups of one engine thread return the same wrapper.
    /// </summary>
    private readonly IDictionary<TThread, IThread<TThread>> myThreadsCache = new Dictionary<TThread, IThread<TThread>>();
    /// <summary>
    /// Filled from each applied snapshot and emptied by ClearSnapshot. It is consulted only while a
    /// snapshot is set.
    /// </summary>
    private readonly IDictionary<TThread, IThread<TThread>> mySnapshotThreadsCache = new Dictionary<TThread, IThread<TThread>>();

    protected ThreadsManager(IThreadShimsFactory<TThread> threadShimsFactory, IDebuggerSessionInternal session)
    {
      myThreadShimsFactory = threadShimsFactory;
      mySession = session;
    }

    public IThread<TThread> GetThread([NotNull] TThread thread)
    {
      lock (myLock)
        return DoGetThread(thread);
    }

    /// <summary>
    /// Searches Threads, so while a snapshot is set only its threads can be found. Returns null
    /// when no id matches.
    /// </summary>
    public IThread<TThread> GetThreadById(long id)
    {
      lock (myLock) 
        return Threads.FirstOrDefault(thread => thread.Id == id);
    }

    /// <remarks>The lock on thread has to be held</remarks>
    [CanBeNull]
    [ContractAnnotation("thread: null => null; thread: notnull => notnull")]
    private IThread<TThread> DoGetThread([CanBeNull] TThread thread)
    {
      // Lookup order is the snapshot cache, then the live cache, then a new wrapper stored in the
      // live cache. An engine thread missing from the snapshot therefore still gets a live
      // wrapper.
      if (thread == null)
        return null;

      // ReSharper disable SuggestVarOrType_Elsewhere
      if (myThreadsSnapshot != null && mySnapshotThreadsCache.TryGetValue(thread, out IThread<TThread> threadFromSnapshot))
        return threadFromSnapshot;

      // optimization, to not allocate DebuggerThread every time if we already cached it
      if (myThreadsCache.TryGetValue(thread, out IThread<TThread> cachedThread))
        return cachedThread;
      // ReSharper restore SuggestVarOrType_Elsewhere
      
      return (myThreadsCache[thread] 
        = new DebuggerThread<TThread>(thread, this, myThreadShimsFactory, mySession));
    }

    public IReadOnlyList<IThread<TThread>> Threads
    {
      get
      {
        lock (myLock)
        {
          if (myThreadsSnapshot != null)
            return myThreadsSnapshot.Threads;
          
          return GetEngineThreads().Select(DoGetThread).ToList();
        }
      }
    }
    
    public IThread<TThread> ActiveThread
    {
      get
      {
        lock (myLock)
        {
          if (myThreadsSnapshot != null)
            return myThreadsSnapshot.ActiveThread;
          
          return myActiveThread;
        }
      }
    }

    public IThread<TThread> GetActiveThreadIgnoreSnapshots()
    {
      lock (myLock)
        return myActiveThread;
    }

    public IReadOnlyList<IThread<TThread>> GetThreadsIgnoreSnapshots()
    {
      // Builds fresh wrappers without using the cache. The results are not the cached instances,
      // though they compare equal to them by id and session.
      lock (myLock)
        return GetEngineThreads()
          .Select(engineThread => new DebuggerThread<TThread>(engineThread, this, myThreadShimsFactory, mySession))
          .ToIReadOnlyList();
    }

    public void SetActiveThread(IThread<TThread> thread)
    {
      lock (myLock)
      {
        // A thread that is not a DebuggerThread, including null from a failed id lookup, is
        // ignored and leaves the active thread unchanged.
        if (!(thread is DebuggerThread<TThread> debuggerThread))
          return;
        
        myActiveThread = thread;
      }
    }
    
    public void SetActiveThread(long threadId)
    {
      var thread = GetThreadById(threadId);
      SetActiveThread(thread);
    }

    public void SetActiveThread(TThread thread)
    {
      var threadAsDebugger = GetThread(thread);
      SetActiveThread(threadAsDebugger);
    }

    public abstract void SetOtherThreadsToRunState(TThread thread);

    public void ContinueAllThreadsWithTimeStamp()
    {
      // Returning early skips both the resume and the timestamp increment, so an intercepting
      // handler takes over the whole continue.
      if (TryInterceptContinue()) 
        return;
      ContinueAllThreads();
      mySession.IncrementDebuggeeTimestamp();
    }

    public void ContinueWithTimeStamp()
    {
      if (TryInterceptContinue()) 
        return;
      Continue();
      mySession.IncrementDebuggeeTimestamp();
    }

    public void ContinueSingleThreadWithTimeStamp(IThread<TThread> threadToResume)
    {
      if (TryInterceptContinue()) 
        return;
      ContinueSingleThread(threadToResume);
      mySession.IncrementDebuggeeTimestamp();
    }

    public void SetThreadsSnapshotState(IThreadsSnapshot<TThread> threadsSnapshot)
    {
      lock (myLock)
      {
        ApplyNextSnapshot(threadsSnapshot);
      }
    }

    public abstract bool IsThreadSuspended(TThread thread);

    public bool IsThreadSuspended(IThread<TThread> thread) => IsThreadSuspended(thread.Thread);

    public bool IsThreadSuspended(uint threadId)
    {
      // Returns false when no thread with this id is found.
      return GetThreadById(threadId)?.IsSuspended() ?? false;
    }

    Client.Threads.IThread IThreadsManager.GetThreadById(long id) => GetThreadById(id);
    Client.Threads.IThread IThreadsManager.ActiveThread => ActiveThread;
    IReadOnlyList<Client.Threads.IThread> IThreadsManager.Threads => Threads;

    protected abstract IReadOnlyList<TThread> GetEngineThreads();
    protected abstract void ContinueAllThreads();
    protected abstract void Continue();
    protected abstract void ContinueSingleThread(IThread<TThread> threadToResume);

    private bool TryInterceptContinue()
    {
      // Handlers are tried in enumeration order, and the first one returning true ends the loop. A
      // handler that throws is logged and the next one is tried. ContinueHandlers must be injected
      // before any continue call.
      foreach (IContinueHandler continueHandler in ContinueHandlers)
      {
        try
        {
          ourLogger.WhenTrace()?.Log($"Trying to intercept continue call with '{continueHandler.GetType().Name}' handler");
          if (continueHandler.InterceptContinue())
          {
            ourLogger.WhenTrace()?.Log($"'{continueHandler.GetType().Name}' handler intercepted continue call");
            return true;
          }
        }
        catch (Exception ex)
        {
          ourLogger.Error(ex);
        }
      }

      return false;
    }

    public void ClearSnapshot()
    {
      lock (myLock)
      {
        mySnapshotThreadsCache.Clear();
        myThreadsSnapshot = null;
      }
    }

    public bool IsInSnapshotState()
    {
      lock (myLock)
      {
        return myThreadsSnapshot != null;
      }
    }

    /// <summary>
    /// Runs under the caller's lock, and the timestamp is incremented before the snapshot is
    /// stored. Snapshot cache entries are overwritten per engine thread but not cleared, so entries
    /// from an earlier snapshot remain until ClearSnapshot.
    /// </summary>
    private void ApplyNextSnapshot(IThreadsSnapshot<TThread> snapshot)
    {
      mySession.IncrementDebuggeeTimestamp();
      myThreadsSnapshot = snapshot;
      foreach (IThread<TThread> thread in snapshot.Threads)
      {
        mySnapshotThreadsCache[thread.Thread] = thread;
      }
    }
  }
}
