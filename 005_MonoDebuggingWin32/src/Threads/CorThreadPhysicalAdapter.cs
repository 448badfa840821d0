/*
 * Exposes one debuggee thread to the backend: its id, name, stack frames, top frame and the
 * exception it is handling. Every query reaches the raw debugger thread through the two wrapper
 * levels, myThread.Thread.Thread. The active exception is taken first from what the exception
 * events processor recorded for this thread, and only then from the thread's current exception.
 * The stack walker used for frames depends on the session's debug kind option.
 */
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.RuntimeEventProcessing;
using Mono.Debugging.Win32.Utils;


namespace Mono.Debugging.Win32.Threads {

/// <summary>
/// A physical adapter for an instance of <see cref="ICorThread"/>.
/// </summary>
public class CorThreadPhysicalAdapter : IThreadPhysicalAdapter<ICorValue>, IFrameEnumerator<ICorDebugFrame> {
  private readonly IThread<ICorThread> myThread;
  private readonly CorDebuggerSession mySession;
  private readonly ITypeUniverse myTypeUniverse;
  private readonly IValueRoleFactory<ICorValue> myRoleFactory;
  private readonly IStackWalkerFactory myStackWalkerFactory;
  private readonly CorExceptionEventsProcessor myExceptionEventsProcessor;

  public CorThreadPhysicalAdapter(IThread<ICorThread> thread, CorDebuggerSession session, ITypeUniverse typeUniverse, IValueRoleFactory<ICorValue> roleFactory, IStackWalkerFactory stackWalkerFactory, 
    CorExceptionEventsProcessor exceptionEventsProcessor) {
    myThread = thread;
    mySession = session;
    myTypeUniverse = typeUniverse;
    myRoleFactory = roleFactory;
    myStackWalkerFactory = stackWalkerFactory;
    myExceptionEventsProcessor = exceptionEventsProcessor;
  }

  public ICorValue GetActiveException() {
    var exceptionFromEvent = myExceptionEventsProcessor.GetExceptionForThread(myThread.Thread.Thread);
    // An exception recorded from an event wins. The thread's own current exception is consulted
    // only when the processor has nothing for this thread.
    var exception = exceptionFromEvent ?? myThread.Thread.Thread.GetCurrentException();
    if (exception == null) {
      return null;
    }

    return SimpleCorValue.Create(exception);
  }

  public IReadOnlyList<ICorDebugFrame> EnumerateFrames() {
    DebuggerOptions.DebugKind debugKind = mySession.Options.DebugKind;
    // A new walker is created on every call, and its type follows the session's current debug
    // kind, so changing that option changes how later frame lists are built.
    return myStackWalkerFactory.CreateStackWalker(debugKind.ToWalkerType()).Walk(myThread.Thread.Thread);
  }

  public ICorDebugFrame GetTopFrame() {
    return myThread.Thread.Thread.GetActiveFrame();
  }

  public long GetId() => myThread.Thread.Thread.GetThreadId();
  public string GetName() => myThread.Thread.Thread.GetFriendlyThreadName(mySession);
  /// <summary>
  /// Computed on each read, so every access repeats the whole exception lookup, including the call
  /// to the events processor.
  /// </summary>
  public bool HasActiveException => GetActiveException() != null;

  public IValueReference GetActiveExceptionReference() {
    if (HasActiveException) {
      // The returned reference is built from the thread, the type universe and the role factory,
      // not from the exception value just found. The method returns null when no exception is
      // active.
      return new ActiveExceptionValueReference<ICorValue>(myThread, myTypeUniverse, myRoleFactory);
    }
    return null;
  }
}

}
