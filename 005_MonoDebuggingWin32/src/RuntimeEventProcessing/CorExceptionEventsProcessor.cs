using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.ObjectId;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.ObjectId;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Snapshot;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;



namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExceptionEventsProcessor : IObjectIdListener
  {
    private readonly Lifetime myLifetime;
    private readonly CorDebuggerSession mySession;
    private readonly CorRuntimeEventProcessor myEventProcessor;
    private readonly IObjectIdManager<ICorValue> myObjectIdManager;

    private readonly Dictionary<ICorDebugThread, PinnedExceptionInfo> myActiveExceptionsByThread =
      new();

    // Exception snapshots (Snapshot/*) need the front end's frame and value model: nothing raises them yet, they stay out with their classes.
#if EXCEPTION_SNAPSHOTS
    private readonly Dictionary<string, List<ThreadsSnapshot>> mySavedProcessSnapshots =
      new();
#endif

    public CorExceptionEventsProcessor(
      Lifetime lifetime,
      ILogger logger,
      CorDebuggerSession session,
      CorRuntimeEventProcessor eventsProcessor,
      IObjectIdManager<ICorValue> objectIdManager)
    {
      myLifetime = lifetime;
      mySession = session;
      myEventProcessor = eventsProcessor;
      myObjectIdManager = objectIdManager;
      eventsProcessor.OnFrameIPChanged.Advise(lifetime, OnFrameIPChanged);
      myObjectIdManager.RegisterObjectIdListener(this, lifetime);
    }

    [Injected]
    // ReSharper disable once NotNullMemberIsNotInitialized
    internal CorExternalCodeInfoProvider ExternalCodeInfoProvider { get; set; }

    private int mySavedExceptionCounter;
    private static readonly ILogger ourLogger = Logger.GetLogger<CorExceptionEventsProcessor>();

    public void OnException2(CorException2EventArgs e)
    {
      ourLogger.Trace($"OnException2, event type = {e.EventType}");
      // During an evaluation that is not allowed to stop, the exception is left to the evaluated
      // code and the process continues.
      if (mySession.IsEvaluating && !mySession.NeedStopOnBreakpoint)
      {
        ourLogger.Warn("Exception happens on evaluation under lock, continue.");
        ourLogger.Warn(
          $"Current evaluations: [{String.Join(", ", mySession.EvaluationInfos.Select(info => info.EvalDescription))}]");
        e.Continue = true;
      }
      else
      {
        // Stop program execution after processing event.
        e.Continue = false;
        // Any failure while deciding resumes the process, so a debugger error never leaves the
        // target stopped without a break event.
        try
        {
          OnException2Core(e);
        }
        catch(Exception ex)
        {
          ourLogger.Error(ex, "Failed to execute OnException2Core. Resume process");
          // if OnException2Core fails due to exception, continue running program.
          e.Continue = true;
        }
      }
    }

#if EXCEPTION_SNAPSHOTS
    private void OnExceptionSnapshot(CorExceptionSnapshotEventArgs eventArgs)
    {
      var activeThread = mySession.ThreadsManager.ActiveThread;
      if (activeThread == null)
      {
        ourLogger.Error("Active thread should not be null");
        return;
      }

      if (!mySession.Options.BreakOnUserUnhandledExceptions)
      {
        ourLogger.Info(
          "Continue on exception snapshot due to break on user-unhandled exceptions being disabled");
        return;
      }

      if (UserUnhandledExceptionIsInIgnoreList(activeThread.Thread))
      {
        ourLogger.Info(
          "Continue on exception snapshot due to exception in ignore list");
        return;
      }

      // Stop program execution after processing event.
      eventArgs.Continue = false;

      mySession.ThreadsManager.SetThreadsSnapshotState(eventArgs.ExceptionSnapshot);

      mySession.QueuedTasks.QueueRuntimeEventToMainThread(
        "Exception Break",
        () => OnExceptionBreak(
          new HandledExceptionTargetEventArgs(true, eventArgs.ExceptionSnapshot.IsExceptionInMyCode, null),
          eventArgs.ExceptionSnapshot.ActiveThread));
    }
#endif

    /// <summary>
    /// Offset -1 on a catch-handler callback combined with NeedStopOnBreakpoint identifies this
    /// mode.
    /// </summary>
    private bool IsCorDebugExceptionHandlerInAllowBreakpointsMode(CorException2EventArgs e)
    {
      return
        mySession.NeedStopOnBreakpoint
        && e.EventType == CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND
        && e.Offset == -1;
    }

    private void OnException2Core(CorException2EventArgs e)
    {
      var thread = e.Thread;
      if (thread is null)
      {
        ourLogger.Error("CorException2EventArgs should contain information about thread");
        return;
      }

      var existingExceptionInfoOnThread = myActiveExceptionsByThread.TryGetValue(thread, out var info);
      // A handled exception pinned earlier is dropped when a new catch or unhandled callback
      // arrives, so the new callback is judged on its own. Unhandled entries are kept.
      if (info is { IsUnhandled: false } && e.EventType is CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND or CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED)
      {
        // Invalidate existing exception info, exception can be changed through property setters in catch blocks without explicitly throwing
        ourLogger.Trace("Invalidate exception for thread, because exception should skip");
        InvalidateActiveExceptionForThread(thread);
      }

      var args = GetTargetEventArgs(e);
      if (args == null)
      {
        ourLogger.Trace("Decided to continue execution.");
        e.Continue = true;
        return;
      }

      // A missing ICorDebugThread2 or an IL frame rules out interception, so the code breaks
      // immediately at the current position.
      var thread2 = thread.QI<ICorDebugThread2>();
      var exceptionFrame = TryGetActiveFrame(e)?.QI<ICorDebugILFrame>();
      if (thread2 is null || exceptionFrame is null)
      {
        // Shouldn't happen actually, eval and some other calls break threads in managed code.
        OnExceptionBreak(args, e);
        return;
      }

      
      // This is checked only after the catch-up breaks above, so a repeated callback for an
      // exception already pinned on this thread resumes silently instead of intercepting again.
      if (existingExceptionInfoOnThread)
      {
        // Sometimes an exception can escape and be recaught several times in the same handler frame, we only want a single break in this case
        ourLogger.Trace("Skip exception, because we've already stopped at this exception");
        e.Continue = true;
        return;
      }
      
      // Exceptions thrown outside user code are not rewound; the break happens where the handler
      // was found.
      if (!ExceptionOccursInUserCode(e))
      {
        OnExceptionBreak(args, e);
        return;
      }

      // Intercepting makes the runtime unwind to this frame instead of running the handler, so
      // execution can be rewound to the throw site. If it fails, the break happens at the handler
      // position without rewinding.
      if (!thread2.InterceptCurrentException(exceptionFrame).SUCCEEDED())
      {
        ourLogger.Trace("Could not intercept current exception");
        OnExceptionBreak(args, e);
        return;
      }

      var (throwIp, mappingResult) = exceptionFrame.GetIPAndMappingResult();
      ourLogger.Trace()?.Log($"Exception frame throw ip: {throwIp}, mapping result: {mappingResult}");

      // Only a non-exact IL mapping triggers the search; an exact mapping is used as the throw
      // offset unchanged.
      if (mappingResult != CorDebugMappingResult.MAPPING_EXACT)
      {
        throwIp = TryGetRealThrowIp(exceptionFrame, throwIp);
      }
      
      // This entry must exist before the unwind handler runs, because that handler reads ThrowIp
      // from it; it also makes later callbacks for the same exception on this thread continue
      // without a second break.
      myActiveExceptionsByThread[thread] = GetPinnedExceptionInfo(thread, e.EventType, throwIp);
      // We need to restore IP on the same thread only, but we don't have UniqueRuntimeThreadId yet as we haven't synchronized threads, that's why we just remember managed thread id instead.
      var initialThreadId = thread.GetThreadId();

      // We want to restore the correct IP after the finally block is executed.
      myEventProcessor.OnExceptionUnwind2.AdviseUntil(myLifetime, unwind2EventArgs =>
      {
        var debugThread = unwind2EventArgs.Thread;
        if (debugThread is null)
        {
          ourLogger.Error("CorExceptionUnwind2EventArgs should contain information about thread");
          return false;
        }

        if (initialThreadId != debugThread.GetThreadId())
        {
          // Returning false keeps this one-shot handler subscribed, so events from other threads
          // never consume it; only an unwind on the thread that threw ends the wait.
          return false; // wait for OnExceptionUnwind2 for the same thread, we don't care about events from other threads while finally block is evalualted.
        }

        if (myActiveExceptionsByThread.TryGetValue(debugThread, out var exceptionInfo))
        {
          ourLogger.Catch(() =>
          {
            // The first attempt sets the exact throw offset. If the frame reports a different IP
            // afterwards, the code falls back to the start of the last sequence point at or before
            // that offset, e.g. throw at 0x1C with sequence points at 0x10 and 0x20 gives 0x10.
            HResultsEx.AssertSucceeded(ActiveFrame(debugThread).SetIP(exceptionInfo.ThrowIp), "Can't set ip");
            var activeFrame = ActiveFrame(debugThread);
            var (activeFrameIp, _) = activeFrame.GetIPAndMappingResult();
            if (activeFrameIp != exceptionInfo.ThrowIp)
            {
              ourLogger.Warn($"Current frame IP ({activeFrameIp}) differs from required ({exceptionInfo.ThrowIp}). Trying to set ip to sequence point start offset");
              var method = CorSymbolUtil.GetSymbolMethod(activeFrame.GetFunction(), mySession, false);
              // LastOrDefault over points with Offset <= ThrowIp picks the containing sequence
              // point, assuming the points are ordered by offset.
              var firstSp = method?.SequencePoints.LastOrDefault(sp => sp.Offset <= exceptionInfo.ThrowIp);
              if (firstSp is not null)
              {
                HResultsEx.AssertSucceeded(activeFrame.SetIP((uint)firstSp.Offset), "Can't set ip");
                return;
              }
              ourLogger.Warn($"Can't find sequence point that has less offset than exception throw ip ({exceptionInfo.ThrowIp})");
            }
          }, ExceptionOrigin.NonUserCode);
        }

        OnExceptionBreak(args, unwind2EventArgs);
        // Returning true ends the AdviseUntil subscription, so each intercepted exception restores
        // the IP and raises at most one break.
        return true; // stop listening
      });

      e.Continue = true;

      // <local>

      ICorDebugILFrame ActiveFrame(ICorDebugThread corDebugThread)
      {
        return Assertion.NotNull(corDebugThread.GetActiveFrame().QI<ICorDebugILFrame>(), "Active frame must not be null");
      }

      // </local>
    }
    
    // in case there is a catch that didn't take exception into account, ip would be outside of a throw or outside try catch block
    // that just means that it is somewhere inside the catch frame
    // that means that we can try to find the containing sequence point and look for the throw instruction there
    private uint TryGetRealThrowIp(ICorDebugILFrame exceptionFrame, uint initialThrowIp)
    {
      try
      {
        var getMethodBodySuccess =
          exceptionFrame.GetFunction().TryReadIlMethodBody(mySession, out var methodBody,
            debugLog: false);
        if (!getMethodBodySuccess)
          return initialThrowIp;

        var symbolMethod = CorSymbolUtil.GetSymbolMethod(exceptionFrame.GetFunction(), mySession, false);
        var containingSequencePoint = symbolMethod?.SequencePoints.LastOrDefault(sp => sp.Offset <= initialThrowIp);
        if (containingSequencePoint is null)
          return initialThrowIp;

        var nextSequencePoint = symbolMethod!.SequencePoints.FirstOrDefault(sp => sp.Offset > initialThrowIp);

        // The throw opcode is searched from the reported IP forward, but only inside the
        // containing sequence point's range [containing, next); with no next point the range runs
        // to the end of the method. For example, IP 0x12 with points at 0x10 and 0x30 accepts a
        // throw at 0x12..0x2F.
        var throwInstruction = methodBody.Instructions.SkipWhile(x => x.Offset < initialThrowIp).FirstOrDefault(x =>
        {
          if (x.Offset >= containingSequencePoint.Offset)
          {
            if (nextSequencePoint is null || x.Offset < nextSequencePoint.Offset)
              return x.Code == Opcodes.Throw;
          }

          return false;
        });
        if (throwInstruction is not null)
        {
          ourLogger.Trace($"Found throw instruction in method body, ip = {throwInstruction.Offset}");
          // An identical offset falls through to the final return, which yields the same value.
          if (throwInstruction.Offset != initialThrowIp)
          {
            ourLogger.Warn($"Throw instruction has a different offset, initial throw ip: {initialThrowIp}, real throw ip: {throwInstruction.Offset}");
            return (uint)throwInstruction.Offset;
          }
        }
        else
        {
          ourLogger.Warn("Wasn't able to find throw instruction in current function body");
          ourLogger.Trace()?.Log("Full list of instructions: ["
            + String.Join(Environment.NewLine,
              methodBody.Instructions.Select(inst => inst.ToString()))
            + "]");
          }
      }
      catch (Exception ex)
      {
        ourLogger.Error(ex);
      }

      // Every failure path, including exceptions while reading the body or symbols, returns the
      // original IP, so the caller always gets a usable offset.
      return initialThrowIp;
    }

    private static PinnedExceptionInfo GetPinnedExceptionInfo(ICorDebugThread corDebugThread, CorDebugExceptionCallbackType callbackType, uint throwIp)
    {
      var exception = corDebugThread.GetCurrentException();
      if (exception is null)
      {
        throw new ArgumentException("GetCurrentException should not return null at this point");
      }

      bool isUnhandled = callbackType == CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED;
      return new PinnedExceptionInfo(exception, isUnhandled, throwIp);
    }

    private void OnExceptionBreak(TargetEventArgs args, CorThreadEventArgs e)
    {
      e.Continue = false;
      // Continue is set to false before the thread lookup, so the process stays stopped even if
      // the code after this line throws.
      OnExceptionBreak(args, mySession.ThreadsManager.GetThread(CorThread.Create(e.Thread)));
    }

    private void OnExceptionBreak(
      TargetEventArgs args,
      IThread<ICorThread> thread)
    {
      // A break raised while an evaluation is allowed to stop notifies the session first, unless
      // the evaluation itself runs on a break.
      if (mySession.NeedStopOnBreakpoint && !mySession.IsEvalOnBreak)
      {
        mySession.OnBreakOnEvaluation.Fire();
      }

      // Cached handles and threads are reset and all steppers deactivated before the thread
      // becomes active and the event is raised, so the front end sees fresh state.
      mySession.ResetTimeStampHandlesAndThreads();
      mySession.Stepper.DeactivateAll();
      mySession.ThreadsManager.SetActiveThread(thread);

      args.Process = mySession.GetProcessInfo();
      args.Thread = thread;
      mySession.OnTargetEvent(args);
    }

    [CanBeNull]
    private TargetEventArgs GetTargetEventArgs(CorException2EventArgs e)
    {
      switch (e.EventType)
      {
        // First-chance callbacks never break; only catch-handler-found and unhandled callbacks can
        // produce event arguments.
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_FIRST_CHANCE:
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_USER_FIRST_CHANCE:
          return null;
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND:
          var exceptionOccursInUserCode = ExceptionOccursInUserCode(e);
          return GetArgsForHandledException(e, exceptionOccursInUserCode);
        case CorDebugExceptionCallbackType.DEBUG_EXCEPTION_UNHANDLED:
          return GetArgsForUnhandledException(e);
        default:
          // Any other callback type is unexpected and throws; OnException2 catches this and
          // resumes the process.
          throw new ArgumentOutOfRangeException();
      }
    }
    
#if EXCEPTION_SNAPSHOTS
    private void OnHandledExceptionBeingSkipped(
      ICorDebugThread exceptionThread,
      ICorDebugFrame handlerFrame,
      ICorDebugAppDomain appDomain,
      bool exceptionOccursInUserCode)
    {
      try
      {
        // A snapshot is saved only for handlers in user code that are state machine MoveNext
        // methods, and only when async tracking is enabled.
        if (!mySession.Options.TrackHandledExceptionsInAsyncCode
            || !IsUserCodeHandlerFrame(handlerFrame)
            || !IsStateMachineFunction(handlerFrame))
        {
          return;
        }

        ourLogger.Trace("Exception handler frame is compiler-generated, but also is in user code, save it");

        var managedThread = mySession.ThreadsManager.GetThread(CorThread.Create(exceptionThread));
        var activeException = ((IThread)managedThread).ActiveException;
        if (activeException is null)
        {
          ourLogger.Error("ActiveException should not be null at this point");
          return; // shouldn't happen
        }

        // An existing object id is reused, so repeated saves of the same exception append to one
        // list. New labels use a counter that increases per save.
        var saveObjectId = myObjectIdManager.GetObjectId(activeException)
                           ?? myObjectIdManager.MakeObjectId(activeException, $"$saved_exception_{mySavedExceptionCounter++}", false);

        var domainID = appDomain.GetID();
        var threads = appDomain.GetThreads();
        if (((IThread)managedThread).CallStack is not ICallStack<ICorDebugFrame> callStack)
        {
          ourLogger.Warn("Unable to get callstack");
          return;
        }
        // The handler frame's index in the call stack tells the snapshot where the handler sits; a
        // frame that is absent from the stack ends the save.
        var atIndex = callStack.Frames.Select(frame => frame.Frame).AsIList().IndexOf(handlerFrame);
        if (atIndex < 0)
        {
          ourLogger.Warn("Unable to find handler frame index");
          return;
        }

        ThreadsSnapshot threadsSnapshot;
        using (ourLogger.PerformanceCookie("Creating threads snapshot"))
        {
          threadsSnapshot = ThreadsSnapshot.Create(managedThread, domainID, threads, mySession.ThreadsManager, exceptionOccursInUserCode, mySession, atIndex);
        }

        // Several snapshots can be stored under one object id label; OnObjectIdRemoved drops them
        // all together.
        if (!mySavedProcessSnapshots.TryGetValue(saveObjectId, out var val))
        {
          val = new List<ThreadsSnapshot>();
          mySavedProcessSnapshots[saveObjectId] = val;
        }

        val.Add(threadsSnapshot);
      }
      catch (Exception ex)
      {
        ourLogger.Error(ex);
      }
    }
#endif

    private bool ExceptionOccursInUserCode(CorEventArgs e)
    {
      var activeFrame = TryGetActiveFrame(e);
      bool exceptionOccursInUserCode = ExternalCodeInfoProvider.GetFrameInfo(activeFrame) !=
                                       ExternalCodeInfo.External;
      ourLogger.Trace($"Exception occurs in user code = {exceptionOccursInUserCode}");
      return exceptionOccursInUserCode;
    }

    [CanBeNull]
    private ICorDebugFrame TryGetActiveFrame(CorEventArgs e)
    {
      try
      {
        return e.Thread?.GetActiveFrame();
      }
      catch (Exception ex)
      {
        // Sometimes we can get exception here. E.g. next are frames on the callstack:
        // 1) extern
        // 2) unjitted frame
        // When we get GetActiveFrame() we get an exception frame which represents frame #1 (extern). Calling ICorDebugFrame.GetFunction() we get FAIL status code (and exception is being thrown because of this).
        ourLogger.Error(ex, $"Failed to get active frame");
        return null;
      }
    }

    [CanBeNull]
    private TargetEventArgs GetArgsForUnhandledException(CorException2EventArgs e)
    {
      if (!mySession.Options.BreakOnUnhandledExceptions)
      {
        ourLogger.Trace($"Break on unhandled exceptions is {mySession.Options.BreakOnUnhandledExceptions}.");
        return null;
      }

      var thread = e.Thread;
      if (thread is null)
      {
        ourLogger.Error("CorException2EventArgs should contain information about thread");
        return null;
      }

      var corThread = CorThread.Create(thread);

      var thr = mySession.ThreadsManager.GetThread(corThread);
      var activeException = thr.ActiveException;

      var exceptionOccursInUserCode = ExceptionOccursInUserCode(e);
      var exceptionTargetEventArgs =
        new UnhandledExceptionTargetEventArgs(exceptionOccursInUserCode)
        {
          Thread = thr,
          Process = mySession.GetProcessInfo()
        };
      return exceptionTargetEventArgs;
    }

    [CanBeNull]
    private TargetEventArgs GetArgsForHandledException(CorException2EventArgs e,
      bool exceptionOccursInUserCode)
    {
      bool exceptionIsHandledInUserCode = IsUserCodeHandlerFrame(e.Frame);

      var thread = e.Thread;
      if (thread is null)
      {
        ourLogger.Error("CorException2EventArgs should contain information about thread");
        return null;
      }

      var corThread = CorThread.Create(thread);
      var catchpoint = mySession.GetCatchpoint(corThread, exceptionOccursInUserCode);
      ourLogger.Trace($"Exception handled is in user code = {exceptionIsHandledInUserCode}");
      ourLogger.Trace($"Catchpoint for exception = {catchpoint}");

      bool CatchpointIsMissingOrNotValid()
      {
        var topFrame = mySession.ThreadsManager.GetThread(corThread).CallStack.TopFrame;
        if (topFrame is null)
          return true;

        return !catchpoint.Enabled
               || BreakEventsUtil.ShouldContinueOnCatchpoint(catchpoint, exceptionOccursInUserCode,
                 ourLogger, mySession, topFrame, mySession.GetCurrentException(corThread));
      }

      // Handlers outside user code that have user frames beneath them take the user-unhandled
      // path, which checks catchpoints and the ignore list first.
      if (!exceptionIsHandledInUserCode
          && mySession.Options.BreakOnUserUnhandledExceptions
          && FrameUtil.HasUserCodeFramesBefore(corThread.Thread, e.Frame, mySession,
            ExternalCodeInfoProvider))
      {
        return GetArgsForUserUnhandedException(e, exceptionOccursInUserCode, catchpoint);
      }

      // With no catchpoint, or one that is disabled, lacks a top frame, or has its condition
      // unmet, the exception continues.
      if (catchpoint == null || CatchpointIsMissingOrNotValid())
      {
        ourLogger.Trace("Catchpoint is null, disabled or doesn't have break condition fulfilled, continue.");
        return null;
      }

      if (catchpoint.JustMyCode && !exceptionOccursInUserCode)
      {
        ourLogger.Trace(
          "Catchpoint is only for my code, exception frame is outside my code, continue.");
        return null;
      }

      return new HandledExceptionTargetEventArgs(false, exceptionOccursInUserCode,
        catchpoint.ExceptionName);
    }

    private bool IsUserCodeHandlerFrame(ICorDebugFrame frame)
    {
      return ExternalCodeInfoProvider.GetFrameInfo(frame) == ExternalCodeInfo.UserCode;
    }

    private bool IsStateMachineFunction(ICorDebugFrame frame)
    {
      var ilFrame = frame.QI<ICorDebugILFrame>();
      if (ilFrame is null)
        return false;
      return ilFrame.GetFunction().IsStateMachineMoveNextMethod(mySession);
    }

    [CanBeNull]
    private TargetEventArgs GetArgsForUserUnhandedException(
      CorException2EventArgs e,
      bool exceptionOccursInUserCode,
      [CanBeNull] Catchpoint catchpoint)
    {
      ourLogger.Trace()?.Log(
        "Exception is not in user code, break on user-unhandled exceptions is enabled, call stack contains user code.");

      var corThread = CorThread.Create(e.Thread);
      if (corThread == null)
      {
        ourLogger.Error("CorException2EventArgs should contain information about thread");
        return null;
      }

      // A catchpoint takes precedence over the ignore list: its condition alone decides whether to
      // break.
      if (catchpoint != null)
      {
        // We were searching for user-unhandled exceptions but there is actually a catchpoint in user code
        // that could handle this exception, so just treat this exception as just handled and do not
        // break on user-unhandled exception.

        ourLogger.Trace()?.Log(
          "Found catchpoint, treat this exception as handled");

        var topFrame = mySession.ThreadsManager.GetThread(corThread).CallStack.TopFrame;
        if (topFrame is null)
        {
          ourLogger.Warn(
            "Unable to get top frame while processing user-unhandled exception with catchpoint, continue");
          return null;
        }

        if (!BreakEventsUtil.ShouldContinueOnCatchpoint(catchpoint, exceptionOccursInUserCode, ourLogger,
              mySession, topFrame, mySession.GetCurrentException(corThread)))
        {
          return new HandledExceptionTargetEventArgs(true, exceptionOccursInUserCode,
            catchpoint.ExceptionName);
        }
      }
      else if (!UserUnhandledExceptionIsInIgnoreList(corThread))
      {
        return new HandledExceptionTargetEventArgs(true, exceptionOccursInUserCode);
      }

      return null;
    }

    private bool UserUnhandledExceptionIsInIgnoreList(ICorThread corThread)
    {
      // Both lists replace '+' with '.', so nested type names match in either notation; the
      // ignore-list entries are also normalized first. A match against any base type is enough to
      // continue.
      var exceptions = mySession.GetCurrentExceptionWithBaseTypes(corThread)
        .Select(element => element.Replace("+", "."))
        .ToList();
      var ignoreList =
        mySession.Options.UserUnhandledExceptionsIgnoreList
          .Select(element => TypeNamingUtil.NormalizeTypeName(element).Replace("+", "."))
          .ToHashSet();
      ourLogger.Trace()?.Log($"Current exception list [{String.Join(", ", exceptions)}], " +
                             $"ignore list [{String.Join(", ", ignoreList)}]");
      if (exceptions.All(exception => !ignoreList.Contains(exception)))
      {
        return false;
      }

      ourLogger.Info($"Current exception list [{String.Join(", ", exceptions)}] " +
                     $"intersects with ignore list [{String.Join(", ", ignoreList)}], continue on user-unhandled exception");
      return true;
    }

    /// <summary>
    /// Returns the exception pinned for the thread when the debugger stopped on it, otherwise the thread's current exception.
    /// </summary>
    /// <returns>CorDebugValue with the actual exception</returns>
    [CanBeNull]
    public ICorDebugValue GetExceptionForThread([NotNull] ICorDebugThread thread)
    {
      CorExceptionEventsProcessor.PinnedExceptionInfo info = myActiveExceptionsByThread.GetValueSafe(thread);
      // A pinned value keeps the exception seen at the break even after the thread's current
      // exception changes.
      return info?.Exception ?? thread.GetCurrentException();
    }
    
    private void OnFrameIPChanged(FrameIPChangeArg obj)
    {
      ourLogger.Trace("Invalidate exception for thread, because frame ip changed");
      // Moving the IP moves execution away from the throw site, so the pinned exception and its
      // ThrowIp no longer apply.
      InvalidateActiveExceptionForThread(obj.Thread);
    }

    private void InvalidateActiveExceptionForThread(ICorDebugThread thread)
    {
      CorExceptionEventsProcessor.PinnedExceptionInfo info = myActiveExceptionsByThread.GetValueSafe(thread);
      // The pin is released before the entry is removed; a thread with no entry does nothing.
      info?.Dispose();
      myActiveExceptionsByThread.Remove(thread);
    }

    public void OnObjectIdRemoved(string label)
    {
#if EXCEPTION_SNAPSHOTS
      mySavedProcessSnapshots.Remove(label);
#endif
    }
    
    /// <summary>
    /// Holds a pinned reference to the exception so the value stays valid across the unwind and
    /// later inspection, until Dispose releases it.
    /// </summary>
    private class PinnedExceptionInfo : IDisposable
    {
      private PinnedICorDebugValueCookie<ICorDebugValue> myValueCookie;

      public bool IsUnhandled { get; }
      public uint ThrowIp { get; }

      public ICorDebugValue Exception => myValueCookie.Value;

      public PinnedExceptionInfo([NotNull] ICorDebugValue exception, bool isUnhandled, uint throwIp)
      {
        IsUnhandled = isUnhandled;
        ThrowIp = throwIp;
        myValueCookie = exception.GetPinnedValueCookie();
      }

      public void Dispose()
      {
        myValueCookie.Dispose();
      }
    }
  }
}
