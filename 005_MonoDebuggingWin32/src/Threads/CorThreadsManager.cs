/*
 * Lists the process's threads and resumes the debuggee for the base threads manager, working
 * directly on the session's runtime debugger process. Each continue variant first sets per-thread
 * debug states and then resumes the whole process through the shared DoContinue, so the states set
 * beforehand decide which threads actually run. SetOtherThreadsToRunState changes states only and
 * leaves resuming to a later continue. Failed HRESULTs go to assertion helpers rather than being
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;


namespace Mono.Debugging.Win32.Threads {
/// <summary>
/// Provides low-level functionality for .NET threads.
///
/// Interacts with corclr debugger engine directly.
/// </summary>
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorThreadsManager : ThreadsManager<ICorThread> {
  private static readonly ILogger ourLogger = Logger.GetLogger<CorThreadsManager>();

  private readonly CorDebuggerSession mySession;

  public CorThreadsManager(IThreadShimsFactory<ICorThread> threadShimsFactory, CorDebuggerSession session)
    : base(threadShimsFactory, session) {
    mySession = session;
  }

  protected override IReadOnlyList<ICorThread> GetEngineThreads() {
    var corDebugProcess = mySession.CorProcess;
    var threads = corDebugProcess.GetThreads();
    // Each raw thread is wrapped through CorThread.Create.
    return threads.Select(CorThread.Create).ToList();
  }

  /// <summary>
  /// Suspends every thread but the one to resume, which is set to run, then continues the process
  /// so only that thread runs.
  /// </summary>
  protected override void ContinueSingleThread(IThread<ICorThread> threadToResume) {
    ourLogger.Trace(() => $"Continue single thread: {threadToResume.Id}");

    var process = mySession.CorProcess;
    // The second argument is the thread exempt from the change, so every other thread is set to
    // suspended and the chosen one keeps whatever state it had before.
    var hresult = process.SetAllThreadsDebugState(CorDebugThreadState.THREAD_SUSPEND, threadToResume.Thread.Thread);
    HResultsEx.AssertSucceeded(hresult, "process.SetAllThreadsDebugState (CorDebugThreadState.THREAD_RUN)");
    // The chosen thread is set to run explicitly, because the call above left its earlier state
    // untouched, and that state may be suspended.
    hresult = threadToResume.Thread.Thread.SetDebugState(CorDebugThreadState.THREAD_RUN);
    HResultsEx.AssertSucceeded(hresult, "thread.SetDebugState (CorDebugThreadState.THREAD_RUN)");

    DoContinue();
  }

  protected override void ContinueAllThreads() {
    ourLogger.Trace(() => "Continue all threads");
    var process = mySession.CorProcess;
    // A null exempt thread applies run to every thread, lifting suspensions left by an earlier
    // single-thread continue.
    var hresult = process.SetAllThreadsDebugState(CorDebugThreadState.THREAD_RUN, null);
    HResultsEx.AssertSucceeded(hresult, "process.SetAllThreadsDebugState (CorDebugThreadState.THREAD_RUN)");

    DoContinue();
  }

  /// <summary>
  /// Resumes without touching any debug state, so threads suspended earlier stay suspended.
  /// </summary>
  protected override void Continue() {
    ourLogger.Trace(() => "Continue");
    DoContinue();
  }

  private void DoContinue() {
    var process = mySession.CorProcess;
    ourLogger.Trace(() => "Before DoContinue");
    // In the ICorDebug API a zero argument marks this as an ordinary continue, not an out-of-band
    // one.
    var hResult = process.Continue(0);
    HResultsEx.AssertSucceeded(hResult, "process.Continue ()");
    ourLogger.Trace(() => "After DoContinue");
  }

  public override void SetOtherThreadsToRunState(ICorThread thread) {
    ourLogger.Trace(() => $"Set threads to run state except: {thread.ThreadId}");

    // Unlike ContinueSingleThread, this leaves the given thread's own state unchanged and does not
    // resume the process.
    var hResult = mySession.CorProcess.SetAllThreadsDebugState(CorDebugThreadState.THREAD_RUN, thread.Thread);
    HResultsEx.AssertSucceeded(hResult, "_context.Session.CorProcess.SetAllThreadsDebugState(CorDebugThreadState.THREAD_RUN, thread)");
  }

  public override bool IsThreadSuspended(ICorThread thread) {
    var debugState = thread.GetDebugState();
    // Only the debugger-set state counts here. THREAD_RUN or any other value reads as not
    // suspended.
    return debugState == CorDebugThreadState.THREAD_SUSPEND;
  }
}
}
