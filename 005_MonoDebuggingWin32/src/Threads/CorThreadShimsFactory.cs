using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.RuntimeEventProcessing;


namespace Mono.Debugging.Win32.Threads {

/// <summary>
/// Provides .NET-related debugging tools on threads.
/// 
/// In comparison to <see cref="CorThreadPhysicalAdapter"/> this class
/// implements core functionality of threads debugging form .NET runtime, while
/// physical adapter is a wrapper around it that provides backend abstractions for
/// collecting stacktrace and so on.
/// </summary>
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorThreadShimsFactory : IThreadShimsFactory<ICorThread> {
  /// <summary>
  /// Properties are set by injection, so the factory methods must not be called before the session
  /// container fills them.
  /// </summary>
  [Injected] public CorDebuggerSession Session { get; protected internal set; }
  [Injected] public ITypeUniverse TypeUniverse { get; protected internal set; }
  [Injected] public IValueRoleFactory<ICorValue> RoleFactory { get; protected internal set; }
  [Injected] public IStackWalkerFactory StackWalkerFactory { get; protected internal set; }
  [Injected] public IStackFrameServicesFacade<ICorDebugFrame> FrameServicesFacade { get; protected internal set; }
  [Injected] public CorExceptionEventsProcessor ExceptionEventsProcessor { get; protected internal set; }
  /// <summary>
  /// Each call builds a new adapter over the injected services; nothing is shared per thread.
  /// </summary>
  public IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<ICorThread> thread) {
    return new CorThreadPhysicalAdapter(thread, Session, TypeUniverse, RoleFactory, StackWalkerFactory, ExceptionEventsProcessor);
  }

  /// <summary>
  /// Frame reading for the call stack goes through the injected frame services.
  /// </summary>
  public ICallStack CreateCallStack(IThread<ICorThread> thread) {
    return new CallStack<ICorThread, ICorDebugFrame>(thread, Session, FrameServicesFacade);
  }
}
}
