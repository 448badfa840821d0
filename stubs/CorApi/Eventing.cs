// Stand-in for the event arguments of the runtime's debugger callbacks
// (JetBrains.Debugger.CorApi.ComInterop.Eventing): what each callback carries, and whether the
// process should continue after it.
using System;
using SharpGen.Runtime.Win32;

namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  /// <summary>
  /// Event-argument classes for the runtime debugger's managed callbacks. CorEventArgs records the
  /// controller, the thread and the callback type, derives ThreadId from the thread (-1 when there
  /// is none), and lets a handler clear Continue, which starts as true. Each subclass adds what its
  /// callback carries. Process, module, class and assembly events pass no thread to the base.
  /// CorProcessEventArgs uses OnAfterGarbageCollection as its callback type when no type is given.
  /// </summary>
  public enum ManagedCallbackType
  {
    ManagedCallbackType_OnBreakpoint,
    ManagedCallbackType_OnStepComplete,
    ManagedCallbackType_OnBreak,
    ManagedCallbackType_OnException,
    ManagedCallbackType_OnEvalComplete,
    ManagedCallbackType_OnEvalException,
    ManagedCallbackType_OnCreateProcess,
    ManagedCallbackType_OnExitProcess,
    ManagedCallbackType_OnCreateThread,
    ManagedCallbackType_OnExitThread,
    ManagedCallbackType_OnLoadModule,
    ManagedCallbackType_OnUnloadModule,
    ManagedCallbackType_OnLoadClass,
    ManagedCallbackType_OnUnloadClass,
    ManagedCallbackType_OnDebuggerError,
    ManagedCallbackType_OnLogMessage,
    ManagedCallbackType_OnLogSwitch,
    ManagedCallbackType_OnCreateAppDomain,
    ManagedCallbackType_OnAppDomainExit,
    ManagedCallbackType_OnLoadAssembly,
    ManagedCallbackType_OnUnloadAssembly,
    ManagedCallbackType_OnControlCTrap,
    ManagedCallbackType_OnNameChange,
    ManagedCallbackType_OnUpdateModuleSymbols,
    ManagedCallbackType_OnFunctionRemapOpportunity,
    ManagedCallbackType_OnFunctionRemapComplete,
    ManagedCallbackType_OnBreakpointSetError,
    ManagedCallbackType_OnException2,
    ManagedCallbackType_OnExceptionUnwind2,
    ManagedCallbackType_OnMDANotification,
    ManagedCallbackType_OnCustomNotification,
    ManagedCallbackType_OnBeforeGarbageCollection,
    ManagedCallbackType_OnAfterGarbageCollection,
    ManagedCallbackType_OnDataBreakpoint,
    ManagedCallbackType_OnEval
  }

  public class CorEventArgs : EventArgs
  {
    public CorEventArgs(ICorDebugController controller, ICorDebugThread thread, ManagedCallbackType callbackType)
    {
      Controller = controller;
      Thread = thread;
      CallbackType = callbackType;
      ThreadId = thread == null ? -1 : (int) thread.GetThreadId();
    }

    public ICorDebugController Controller { get; }
    public ManagedCallbackType CallbackType { get; }
    /// <summary>The id of the event's thread, -1 for events without a thread.</summary>
    public int ThreadId { get; }
    public ICorDebugThread Thread { get; set; }
    public bool Continue { get; set; } = true;
    public ICorDebugAppDomain AppDomain => Controller as ICorDebugAppDomain;
  }

  public class CorProcessEventArgs : CorEventArgs
  {
    public CorProcessEventArgs(ICorDebugProcess process, ManagedCallbackType callbackType = ManagedCallbackType.ManagedCallbackType_OnAfterGarbageCollection)
      : base(process, null, callbackType) { Process = process; }

    public ICorDebugProcess Process { get; }
  }

  public class CorThreadEventArgs : CorEventArgs
  {
    public CorThreadEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType) { }
  }

  public class CorCustomNotificationEventArg : CorThreadEventArgs
  {
    public CorCustomNotificationEventArg(ICorDebugAppDomain appDomain, ICorDebugThread thread)
      : base(appDomain, thread, ManagedCallbackType.ManagedCallbackType_OnCustomNotification) { }
  }

  public class CorBreakpointEventArgs : CorThreadEventArgs
  {
    public CorBreakpointEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType) { Breakpoint = breakpoint; }

    public ICorDebugBreakpoint Breakpoint { get; }
  }

  public class CorBreakpointSetErrorEventArgs : CorBreakpointEventArgs
  {
    public CorBreakpointSetErrorEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint, int error, ManagedCallbackType callbackType)
      : base(appDomain, thread, breakpoint, callbackType) { Error = error; }

    public int Error { get; }
  }

  public class CorStepCompleteEventArgs : CorThreadEventArgs
  {
    public CorStepCompleteEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugStepper stepper, CorDebugStepReason stepReason, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType)
    {
      Stepper = stepper;
      StepReason = stepReason;
    }

    public ICorDebugStepper Stepper { get; }
    public CorDebugStepReason StepReason { get; }
  }

  public class CorEvalEventArgs : CorThreadEventArgs
  {
    public CorEvalEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType) { Eval = eval; }

    public ICorDebugEval Eval { get; }
  }

  public class CorModuleEventArgs : CorEventArgs
  {
    public CorModuleEventArgs(ICorDebugAppDomain appDomain, ICorDebugModule module, ManagedCallbackType callbackType)
      : base(appDomain, null, callbackType) { Module = module; }

    public ICorDebugModule Module { get; }
  }

  public class CorUpdateModuleSymbolsEventArgs : CorModuleEventArgs
  {
    public CorUpdateModuleSymbolsEventArgs(ICorDebugAppDomain appDomain, ICorDebugModule module, IStream stream, ManagedCallbackType callbackType)
      : base(appDomain, module, callbackType) { Stream = stream; }

    public IStream Stream { get; }
  }

  public class CorClassEventArgs : CorEventArgs
  {
    public CorClassEventArgs(ICorDebugAppDomain appDomain, ICorDebugClass c, ManagedCallbackType callbackType)
      : base(appDomain, null, callbackType) { Class = c; }

    public ICorDebugClass Class { get; }
  }

  public class CorDebuggerErrorEventArgs : CorProcessEventArgs
  {
    public CorDebuggerErrorEventArgs(ICorDebugProcess process, int hresult, int errorCode, ManagedCallbackType callbackType)
      : base(process, callbackType)
    {
      HResult = hresult;
      ErrorCode = errorCode;
    }

    public int HResult { get; }
    public int ErrorCode { get; }
  }

  public class CorLogMessageEventArgs : CorThreadEventArgs
  {
    public CorLogMessageEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, string logSwitchName, string message, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType)
    {
      Level = level;
      LogSwitchName = logSwitchName;
      Message = message;
    }

    public int Level { get; }
    public string LogSwitchName { get; }
    public string Message { get; }
  }

  public class CorLogSwitchEventArgs : CorThreadEventArgs
  {
    public CorLogSwitchEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, int reason, string logSwitchName, string parentName, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType)
    {
      Level = level;
      Reason = reason;
      LogSwitchName = logSwitchName;
      ParentName = parentName;
    }

    public int Level { get; }
    public int Reason { get; }
    public string LogSwitchName { get; }
    public string ParentName { get; }
  }

  public class CorAppDomainEventArgs : CorProcessEventArgs
  {
    public CorAppDomainEventArgs(ICorDebugProcess process, ICorDebugAppDomain appDomain, ManagedCallbackType callbackType)
      : base(process, callbackType) { AppDomain = appDomain; }

    public new ICorDebugAppDomain AppDomain { get; }
  }

  public class CorAssemblyEventArgs : CorEventArgs
  {
    public CorAssemblyEventArgs(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly, ManagedCallbackType callbackType)
      : base(appDomain, null, callbackType) { Assembly = assembly; }

    public ICorDebugAssembly Assembly { get; }
  }

  public class CorFunctionRemapOpportunityEventArgs : CorThreadEventArgs
  {
    public CorFunctionRemapOpportunityEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction oldFunction, ICorDebugFunction newFunction, int oldILOffset, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType)
    {
      OldFunction = oldFunction;
      NewFunction = newFunction;
      OldILOffset = oldILOffset;
    }

    public ICorDebugFunction OldFunction { get; }
    public ICorDebugFunction NewFunction { get; }
    public int OldILOffset { get; }
  }

  public class CorFunctionRemapCompleteEventArgs : CorThreadEventArgs
  {
    public CorFunctionRemapCompleteEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction function, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType) { Function = function; }

    public ICorDebugFunction Function { get; }
  }

  public class CorExceptionEventArgs : CorThreadEventArgs
  {
    public CorExceptionEventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, bool unhandled, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType) { Unhandled = unhandled; }

    public bool Unhandled { get; }
  }

  public class CorException2EventArgs : CorThreadEventArgs
  {
    public CorException2EventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFrame frame, int offset, CorDebugExceptionCallbackType eventType, int flags, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType)
    {
      Frame = frame;
      Offset = offset;
      EventType = eventType;
      Flags = flags;
    }

    public ICorDebugFrame Frame { get; }
    public int Offset { get; }
    public CorDebugExceptionCallbackType EventType { get; }
    public int Flags { get; }
  }

  public class CorExceptionUnwind2EventArgs : CorThreadEventArgs
  {
    public CorExceptionUnwind2EventArgs(ICorDebugAppDomain appDomain, ICorDebugThread thread, CorDebugExceptionUnwindCallbackType eventType, int flags, ManagedCallbackType callbackType)
      : base(appDomain, thread, callbackType)
    {
      EventType = eventType;
      Flags = flags;
    }

    public CorDebugExceptionUnwindCallbackType EventType { get; }
    public int Flags { get; }
  }

  public class CorMDAEventArgs : CorProcessEventArgs
  {
    public CorMDAEventArgs(ICorDebugMDA mda, ICorDebugThread thread, ICorDebugProcess process, ManagedCallbackType callbackType)
      : base(process, callbackType)
    {
      Mda = mda;
      Thread = thread;
    }

    public ICorDebugMDA Mda { get; }
  }

  public class CorDataBreakpointEventArgs : CorProcessEventArgs
  {
    public CorDataBreakpointEventArgs(ICorDebugProcess process, ICorDebugThread thread, IntPtr context, uint contextSize)
      : base(process, ManagedCallbackType.ManagedCallbackType_OnDataBreakpoint)
    {
      Thread = thread;
      Context = context;
      ContextSize = contextSize;
    }

    public IntPtr Context { get; }
    public uint ContextSize { get; }
  }
}
