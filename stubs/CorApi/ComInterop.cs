// Stand-in for the runtime's native debugging interfaces (JetBrains.Debugger.CorApi.ComInterop):
// the ICorDebug* interfaces with the members the debugger calls, and plain in-memory objects that a
// test or the example feed as the debuggee (threads with their debug state, app domains, modules).
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.UI.Interop;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugThreadState { THREAD_RUN = 0, THREAD_SUSPEND = 1 }

  public enum CorDebugStepReason { STEP_NORMAL = 0, STEP_RETURN = 1, STEP_CALL = 2, STEP_EXCEPTION_FILTER = 3, STEP_EXCEPTION_HANDLER = 4, STEP_INTERCEPT = 5, STEP_EXIT = 6 }

  public enum CorDebugExceptionCallbackType
  {
    DEBUG_EXCEPTION_FIRST_CHANCE = 1,
    DEBUG_EXCEPTION_USER_FIRST_CHANCE = 2,
    DEBUG_EXCEPTION_CATCH_HANDLER_FOUND = 3,
    DEBUG_EXCEPTION_UNHANDLED = 4
  }

  public enum CorDebugExceptionUnwindCallbackType { DEBUG_EXCEPTION_UNWIND_BEGIN = 1, DEBUG_EXCEPTION_INTERCEPTED = 2 }

  [Flags]
  public enum CorDebugJITCompilerFlags { CORDEBUG_JIT_DEFAULT = 1, CORDEBUG_JIT_DISABLE_OPTIMIZATION = 3, CORDEBUG_JIT_ENABLE_ENC = 7 }

  public enum CorDebugMappingResult { MAPPING_PROLOG = 1, MAPPING_EPILOG = 2, MAPPING_NO_INFO = 4, MAPPING_UNMAPPED_ADDRESS = 8, MAPPING_EXACT = 16, MAPPING_APPROXIMATE = 32 }

  public interface ICorDebugController { int Continue(int isOutOfBand); }

  public interface ICorDebugProcess : ICorDebugController
  {
    ICorDebugThread[] GetThreads();
    int SetAllThreadsDebugState(CorDebugThreadState state, ICorDebugThread exceptThisThread);
    bool HasQueuedCallbacks(ICorDebugThread thread);
    int EnableLogMessages(int enable);
    int GetID(out int processId);
  }

  public interface ICorDebugProcess2 { int SetDesiredNGENCompilerFlags(CorDebugJITCompilerFlags flags); }
  public interface ICorDebugProcess8 { int EnableExceptionCallbacksOutsideOfMyCode(int enable); }

  public interface ICorDebugAppDomain : ICorDebugController
  {
    uint GetID();
    string GetName();
    int Attach();
    int GetProcess(out ICorDebugProcess process);
    ICorDebugThread[] GetThreads();
  }

  public interface ICorDebugAssembly
  {
    string GetName();
    ICorDebugAppDomain GetAppDomain();
  }

  public interface ICorDebugModule
  {
    string GetName();
    ICorDebugAssembly GetAssembly();
    Guid GetMvid();
    bool IsInMemory();
    ICorDebugFunction GetFunctionFromToken(uint token);
    ICorDebugClass GetClassFromToken(uint token);
    void SetJustMyCode(bool isJustMyCode);
  }

  public interface ICorDebugModule2 { int SetJITCompilerFlags(CorDebugJITCompilerFlags flags); }

  public interface ICorDebugClass
  {
    ICorDebugModule GetModule();
    uint GetToken();
    ICorDebugType GetParameterizedType(CorElementType elementType, ICorDebugType[] typeArgs);
  }

  public interface ICorDebugFunction
  {
    ICorDebugModule GetModule();
    ICorDebugFunctionBreakpoint CreateBreakpoint(uint ilOffset);
    uint GetToken();
    uint GetVersionNumber();
  }

  public interface ICorDebugThread
  {
    uint GetThreadId();
    int GetID(out int threadId);
    CorDebugThreadState GetDebugState();
    int SetDebugState(CorDebugThreadState state);
    ICorDebugFrame GetActiveFrame();
    ICorDebugValue GetCurrentException();
    ICorDebugValue GetCurrentCustomDebuggerNotification();
    ICorDebugProcess GetProcess();
    ICorDebugStepper CreateStepper();
    int CreateEval(out ICorDebugEval eval);
  }

  public interface ICorDebugThread2 { int InterceptCurrentException(ICorDebugFrame frame); }

  public interface ICorDebugFrame
  {
    ICorDebugFunction GetFunction();
    ICorDebugFrame GetCaller();
  }

  public interface ICorDebugILFrame : ICorDebugFrame
  {
    int SetIP(uint offset);
    int GetIP(out uint offset, out CorDebugMappingResult mappingResult);
    int GetLocalVariable(uint index, out ICorDebugValue value);
    int GetArgument(uint index, out ICorDebugValue value);
    int EnumerateLocalVariables(out ICorDebugValue[] values);
  }

  /// <summary>A value of a primitive type (bool, char, integers, floats) copied out of the debuggee.</summary>
  public interface ICorDebugGenericValue : ICorDebugValue
  {
    int GetValue(out object value);
  }

  public interface ICorDebugILFrame2
  {
    int RemapFunction(uint newILOffset);
    /// <summary>The frame's type arguments: its class's, then its method's.</summary>
    int EnumerateTypeParameters(out ICorDebugType[] typeParameters);
  }

  public interface ICorDebugValue { ICorDebugType GetExactType(); }

  /// <summary>An object of a class: its fields by the class that declares them and their token.</summary>
  public interface ICorDebugObjectValue : ICorDebugValue
  {
    int GetFieldValue(ICorDebugClass c, uint fieldDef, out ICorDebugValue value);
  }

  public interface ICorDebugArrayValue : ICorDebugValue
  {
    int GetCount(out uint count);
    int GetElementAtPosition(uint position, out ICorDebugValue value);
  }

  /// <summary>A delegate: the object and the function it calls.</summary>
  public interface ICorDebugDelegateObjectValue
  {
    int GetTarget(out ICorDebugValue target);
    int GetFunction(out ICorDebugFunction function);
  }

  public interface ICorDebugType
  {
    /// <summary>Null for a type that is no class or value type (a primitive, a string, an array).</summary>
    ICorDebugClass GetClass();
    ICorDebugType GetBase();
    CorElementType GetElementType();
    int EnumerateTypeParameters(out ICorDebugType[] typeParameters);
  }
  public struct COR_DEBUG_STEP_RANGE
  {
    public uint startOffset;
    public uint endOffset;
  }

  public interface ICorDebugStepper
  {
    int Step(int stepIn);
    int StepRange(int stepIn, COR_DEBUG_STEP_RANGE[] ranges, uint count);
    int StepOut_();
    int Deactivate();
  }

  public static class ICorDebugStepperEx
  {
    public static int StepRange(this ICorDebugStepper stepper, bool stepIn, params COR_DEBUG_STEP_RANGE[] ranges) =>
      stepper.StepRange(stepIn ? 1 : 0, ranges, (uint) ranges.Length);
  }
  public interface ICorDebugBreakpoint { int Activate(int active); }
  public interface ICorDebugFunctionBreakpoint : ICorDebugBreakpoint { ICorDebugFunction GetFunction(); uint GetOffset(); }
  public interface ICorDebugMDA { }

  public enum CorElementType
  {
    ELEMENT_TYPE_BOOLEAN = 0x02, ELEMENT_TYPE_CHAR = 0x03, ELEMENT_TYPE_I1 = 0x04, ELEMENT_TYPE_U1 = 0x05, ELEMENT_TYPE_I2 = 0x06,
    ELEMENT_TYPE_U2 = 0x07, ELEMENT_TYPE_I4 = 0x08, ELEMENT_TYPE_U4 = 0x09, ELEMENT_TYPE_I8 = 0x0A, ELEMENT_TYPE_U8 = 0x0B,
    ELEMENT_TYPE_R4 = 0x0C, ELEMENT_TYPE_R8 = 0x0D, ELEMENT_TYPE_STRING = 0x0E, ELEMENT_TYPE_VALUETYPE = 0x11, ELEMENT_TYPE_CLASS = 0x12,
    ELEMENT_TYPE_SZARRAY = 0x1D, ELEMENT_TYPE_OBJECT = 0x1C
  }

  public interface ICorDebugEval
  {
    int NewString(string value);
    int NewArray(CorElementType elementType, ICorDebugClass elementClass, uint rank, uint size, uint lowBound);
    ICorDebugValue GetResult();
  }

  public interface ICorDebugEval2
  {
    int NewStringWithLength(string value, uint length);
    int NewParameterizedArray(ICorDebugType elementType, uint rank, uint size, uint lowBound);
    int CallParameterizedFunction(ICorDebugFunction function, uint typeArgCount, ICorDebugType[] typeArgs, uint argCount, ICorDebugValue[] args);
    int NewParameterizedObject(ICorDebugFunction constructor, uint typeArgCount, ICorDebugType[] typeArgs, uint argCount, ICorDebugValue[] args);
    int NewParameterizedObjectNoConstructor(ICorDebugClass c, uint typeArgCount, ICorDebugType[] typeArgs);
  }

  public static class ICorDebugEvalEx
  {
    private static ICorDebugEval2 Eval2(ICorDebugEval eval) => eval.QueryInterface<ICorDebugEval2>();

    public static void CallParameterizedFunction(this ICorDebugEval eval, ICorDebugFunction function, ICorDebugType[] typeArgs, ICorDebugValue[] args) =>
      Eval2(eval).CallParameterizedFunction(function, (uint) typeArgs.Length, typeArgs, (uint) args.Length, args).AssertSucceeded("Could not call the function.");

    public static void NewParameterizedObject(this ICorDebugEval eval, ICorDebugFunction constructor, ICorDebugType[] typeArgs, ICorDebugValue[] args) =>
      Eval2(eval).NewParameterizedObject(constructor, (uint) typeArgs.Length, typeArgs, (uint) args.Length, args).AssertSucceeded("Could not create the object.");

    public static void NewParameterizedObjectNoConstructor(this ICorDebugEval eval, ICorDebugClass c, ICorDebugType[] typeArgs) =>
      Eval2(eval).NewParameterizedObjectNoConstructor(c, (uint) typeArgs.Length, typeArgs).AssertSucceeded("Could not create the object.");
  }

  /// <summary>The runtime's callbacks to the debugger (ICorDebugManagedCallback 1 to 4).</summary>
  public interface ICorDebugManagedCallbacks : IDisposable
  {
    int Breakpoint(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint);
    int StepComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugStepper stepper, CorDebugStepReason stepReason);
    int Break(ICorDebugAppDomain appDomain, ICorDebugThread thread);
    int Exception(ICorDebugAppDomain appDomain, ICorDebugThread thread, int unhandled);
    int EvalComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval);
    int EvalException(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval);
    int CreateProcessW(ICorDebugProcess process);
    int ExitProcess(ICorDebugProcess process);
    int CreateThread(ICorDebugAppDomain appDomain, ICorDebugThread thread);
    int ExitThread(ICorDebugAppDomain appDomain, ICorDebugThread thread);
    int LoadModule(ICorDebugAppDomain appDomain, ICorDebugModule module);
    int UnloadModule(ICorDebugAppDomain appDomain, ICorDebugModule module);
    int LoadClass(ICorDebugAppDomain appDomain, ICorDebugClass c);
    int UnloadClass(ICorDebugAppDomain appDomain, ICorDebugClass c);
    int DebuggerError(ICorDebugProcess process, int errorHr, int errorCode);
    int LogMessage(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, string logSwitchName, string message);
    int LogSwitch(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, uint reason, string logSwitchName, string parentName);
    int CreateAppDomain(ICorDebugProcess process, ICorDebugAppDomain appDomain);
    int ExitAppDomain(ICorDebugProcess process, ICorDebugAppDomain appDomain);
    int LoadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly);
    int UnloadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly);
    int ControlCTrap(ICorDebugProcess process);
    int NameChange(ICorDebugAppDomain appDomain, ICorDebugThread thread);
    int UpdateModuleSymbols(ICorDebugAppDomain appDomain, ICorDebugModule module, SharpGen.Runtime.Win32.IStream symbols);
    int EditAndContinueRemap(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction function, int accurate);
    int BreakpointSetError(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint, int error);
    int FunctionRemapOpportunity(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction oldFunction, ICorDebugFunction newFunction, uint oldILOffset);
    int CreateConnection(ICorDebugProcess process, int connectionId, string connectionName);
    int ChangeConnection(ICorDebugProcess process, int connectionId);
    int DestroyConnection(ICorDebugProcess process, int connectionId);
    int Exception(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFrame frame, uint offset, CorDebugExceptionCallbackType eventType, int flags);
    int ExceptionUnwind(ICorDebugAppDomain appDomain, ICorDebugThread thread, CorDebugExceptionUnwindCallbackType eventType, int flags);
    int FunctionRemapComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction function);
    int MDANotification(ICorDebugController controller, ICorDebugThread thread, ICorDebugMDA mda);
    int CustomNotification(ICorDebugThread thread, ICorDebugAppDomain appDomain);
    int BeforeGarbageCollection(ICorDebugProcess process);
    int AfterGarbageCollection(ICorDebugProcess process);
    int DataBreakpoint(ICorDebugProcess process, ICorDebugThread thread, IntPtr context, uint contextSize);
  }

  /// <summary>Interface queries on the native objects: a stand-in object implements the interfaces it offers.</summary>
  public static class ComInteropEx
  {
    public static T QI<T>(this object o) where T : class => o as T;
    public static T QueryInterface<T>(this object o) where T : class => o as T ?? throw new InvalidCastException($"{o} is not {typeof(T).Name}");
  }

  public static class ICorDebugThreadEx
  {
    /// <summary>Null where the thread has no managed frame.</summary>
    public static ICorDebugFrame TryGetActiveFrame(this ICorDebugThread thread)
    {
      try { return thread.GetActiveFrame(); }
      catch (Exception) { return null; }
    }
  }

  public static class ICorDebugModuleEx
  {
    public static string GetNameSafe(this ICorDebugModule module)
    {
      try { return module.GetName(); }
      catch (Exception) { return "<unknown module>"; }
    }
  }

  public static class ICorDebugClassEx
  {
    public static ICorDebugModule GetModule(this ICorDebugClass c) => c.GetModule();
  }

  public static class ICorDebugValueEx
  {
    public static ICorDebugType GetExactType(this ICorDebugValue value) => value.GetExactType();
  }

  public static class ICorDebugILFrameEx
  {
    public static (uint, CorDebugMappingResult) GetIPAndMappingResult(this ICorDebugILFrame frame)
    {
      frame.GetIP(out var ip, out var result);
      return (ip, result);
    }
  }

  // The debuggee the test or example feeds.

  public class CorDebugProcess : ICorDebugProcess, ICorDebugProcess2, ICorDebugProcess8
  {
    public List<CorDebugThread> Threads { get; } = new List<CorDebugThread>();
    public int ContinueCount { get; private set; }
    /// <summary>
    /// Defaults to the id of the process running this code. ICorDebugProcess::GetID reports the id
    /// of the debuggee's own process.
    /// </summary>
    public int Id { get; set; } = System.Diagnostics.Process.GetCurrentProcess().Id;
    /// <summary>Threads the runtime still has callbacks queued for.</summary>
    public HashSet<ICorDebugThread> ThreadsWithQueuedCallbacks { get; } = new HashSet<ICorDebugThread>();

    public CorDebugThread AddThread(uint id)
    {
      var thread = new CorDebugThread(this, id);
      Threads.Add(thread);
      return thread;
    }

    /// <summary>
    /// Unlike ICorDebugController::Continue, which resumes the debuggee after a stop, this stub
    /// only counts the call and returns success. A test reads ContinueCount to see how often the
    /// debugger let the process go.
    /// </summary>
    public int Continue(int isOutOfBand)
    {
      ContinueCount++;
      return 0;
    }

    public ICorDebugThread[] GetThreads() => Threads.ToArray<ICorDebugThread>();

    public int SetAllThreadsDebugState(CorDebugThreadState state, ICorDebugThread exceptThisThread)
    {
      foreach (var thread in Threads.Where(t => t != exceptThisThread))
        thread.DebugState = state;
      return 0;
    }

    /// <summary>
    /// Unlike the runtime, where a null thread asks whether callbacks are queued for any thread,
    /// this stub only finds a thread placed in ThreadsWithQueuedCallbacks. Null therefore gives
    /// false unless null itself was added.
    /// </summary>
    public bool HasQueuedCallbacks(ICorDebugThread thread) => ThreadsWithQueuedCallbacks.Contains(thread);
    /// <summary>
    /// The flag is ignored and success returned. The runtime would switch LogMessage callbacks on
    /// or off.
    /// </summary>
    public int EnableLogMessages(int enable) => 0;

    public int GetID(out int processId)
    {
      processId = Id;
      return 0;
    }

    /// <summary>
    /// The flags are ignored here. The runtime would apply them to precompiled images it loads
    /// afterwards.
    /// </summary>
    public int SetDesiredNGENCompilerFlags(CorDebugJITCompilerFlags flags) => 0;
    /// <summary>
    /// The flag is ignored here. The runtime would use it to decide whether exception callbacks are
    /// raised for code outside the user's code.
    /// </summary>
    public int EnableExceptionCallbacksOutsideOfMyCode(int enable) => 0;
  }

  public class CorDebugAppDomain : ICorDebugAppDomain
  {
    private readonly CorDebugProcess myProcess;
    private readonly uint myId;
    private readonly string myName;

    public CorDebugAppDomain(CorDebugProcess process, uint id, string name)
    {
      myProcess = process;
      myId = id;
      myName = name;
    }

    public uint GetID() => myId;
    public string GetName() => myName;
    /// <summary>
    /// Returns success without attaching. The runtime would begin raising callbacks for this app
    /// domain.
    /// </summary>
    public int Attach() => 0;

    public int GetProcess(out ICorDebugProcess process)
    {
      process = myProcess;
      return 0;
    }

    public ICorDebugThread[] GetThreads() => myProcess.GetThreads();
    public int Continue(int isOutOfBand) => myProcess.Continue(isOutOfBand);
  }

  public class CorDebugThread : ICorDebugThread, ICorDebugThread2
  {
    private readonly CorDebugProcess myProcess;
    private readonly uint myId;

    public CorDebugThread(CorDebugProcess process, uint id)
    {
      myProcess = process;
      myId = id;
    }

    public CorDebugThreadState DebugState { get; set; }
    public ICorDebugFrame ActiveFrame { get; set; }
    public ICorDebugValue CurrentException { get; set; }
    public ICorDebugFrame InterceptedAt { get; private set; }

    public uint GetThreadId() => myId;

    public int GetID(out int threadId)
    {
      threadId = (int) myId;
      return 0;
    }

    public CorDebugThreadState GetDebugState() => DebugState;
    public int SetDebugState(CorDebugThreadState state)
    {
      DebugState = state;
      return 0;
    }
    public ICorDebugFrame GetActiveFrame() => ActiveFrame;
    public ICorDebugValue GetCurrentException() => CurrentException;
    /// <summary>
    /// Always null. The stub never holds a custom debugger notification, whatever the thread is
    /// doing.
    /// </summary>
    public ICorDebugValue GetCurrentCustomDebuggerNotification() => null;
    public ICorDebugProcess GetProcess() => myProcess;
    public List<CorDebugStepper> Steppers { get; } = new List<CorDebugStepper>();

    public ICorDebugStepper CreateStepper()
    {
      var stepper = new CorDebugStepper();
      Steppers.Add(stepper);
      return stepper;
    }

    /// <summary>Runs an evaluation once the debugger set it up, as the debuggee would: set its result and report it.</summary>
    public Action<CorDebugEval> RunEval { get; set; }

    public int CreateEval(out ICorDebugEval eval)
    {
      eval = new CorDebugEval { Run = e => RunEval?.Invoke(e) };
      return 0;
    }

    public int InterceptCurrentException(ICorDebugFrame frame)
    {
      InterceptedAt = frame;
      return 0;
    }

    public override string ToString() => $"Thread {myId}";
  }

  public class CorDebugAssembly : ICorDebugAssembly
  {
    private readonly ICorDebugAppDomain myAppDomain;
    private readonly string myName;

    public CorDebugAssembly(ICorDebugAppDomain appDomain, string name)
    {
      myAppDomain = appDomain;
      myName = name;
    }

    public string GetName() => myName;
    public ICorDebugAppDomain GetAppDomain() => myAppDomain;
  }

  /// <summary>A module loaded from a file, or from memory when no path is given.</summary>
  public class CorDebugModule : ICorDebugModule, ICorDebugModule2
  {
    private readonly ICorDebugAssembly myAssembly;
    private readonly string myPath;
    private readonly Dictionary<uint, CorDebugFunction> myFunctions = new Dictionary<uint, CorDebugFunction>();

    public CorDebugModule(ICorDebugAssembly assembly, string path, Guid mvid)
    {
      myAssembly = assembly;
      myPath = path;
      Mvid = mvid;
    }

    public Guid Mvid { get; }

    public string GetName() => myPath ?? "<in memory>";
    public ICorDebugAssembly GetAssembly() => myAssembly;
    public Guid GetMvid() => Mvid;
    public bool IsInMemory() => myPath == null;
    /// <summary>
    /// Does nothing. The runtime would mark the module as user code or not for stepping and
    /// exception callbacks.
    /// </summary>
    public void SetJustMyCode(bool isJustMyCode) { }

    public ICorDebugClass GetClassFromToken(uint token) => new CorDebugClass(this, token);

    public ICorDebugFunction GetFunctionFromToken(uint token)
    {
      if (!myFunctions.TryGetValue(token, out var function))
        myFunctions[token] = function = new CorDebugFunction(this, token);
      return function;
    }

    /// <summary>
    /// The flags are ignored and success returned. The runtime would change how the module's code
    /// is compiled.
    /// </summary>
    public int SetJITCompilerFlags(CorDebugJITCompilerFlags flags) => 0;
  }

  public class CorDebugFunction : ICorDebugFunction
  {
    private readonly ICorDebugModule myModule;
    private readonly uint myToken;

    public CorDebugFunction(ICorDebugModule module, uint token)
    {
      myModule = module;
      myToken = token;
    }

    public List<CorDebugFunctionBreakpoint> Breakpoints { get; } = new List<CorDebugFunctionBreakpoint>();
    public ICorDebugModule GetModule() => myModule;
    public uint GetToken() => myToken;
    public uint GetVersionNumber() => 1;

    public ICorDebugFunctionBreakpoint CreateBreakpoint(uint offset)
    {
      var breakpoint = new CorDebugFunctionBreakpoint(this, offset);
      Breakpoints.Add(breakpoint);
      return breakpoint;
    }
  }

  public class CorDebugFunctionBreakpoint : ICorDebugFunctionBreakpoint
  {
    private readonly ICorDebugFunction myFunction;
    private readonly uint myOffset;

    public CorDebugFunctionBreakpoint(ICorDebugFunction function, uint offset)
    {
      myFunction = function;
      myOffset = offset;
    }

    public ICorDebugFunction GetFunction() => myFunction;
    public uint GetOffset() => myOffset;
    /// <summary>
    /// The argument is ignored, so a breakpoint here never stops anything. The runtime would enable
    /// or disable it.
    /// </summary>
    public int Activate(int active) => 0;
  }

  /// <summary>An IL frame of a function at an IL offset.</summary>
  public class CorDebugILFrame : ICorDebugILFrame, ICorDebugILFrame2
  {
    private readonly ICorDebugFunction myFunction;

    public CorDebugILFrame(ICorDebugFunction function, uint ip)
    {
      myFunction = function;
      IP = ip;
    }

    public uint IP { get; private set; }
    public ICorDebugFrame Caller { get; set; }
    public ICorDebugFunction GetFunction() => myFunction;
    public ICorDebugFrame GetCaller() => Caller;

    public int SetIP(uint offset)
    {
      IP = offset;
      return 0;
    }

    public int GetIP(out uint offset, out CorDebugMappingResult mappingResult)
    {
      offset = IP;
      // The mapping is always reported as exact. The runtime can also report prolog, epilog,
      // approximate or unmapped positions.
      mappingResult = CorDebugMappingResult.MAPPING_EXACT;
      return 0;
    }

    public ICorDebugType[] TypeParameters { get; set; } = new ICorDebugType[0];
    public ICorDebugValue[] Arguments { get; set; } = new ICorDebugValue[0];
    public ICorDebugValue[] Locals { get; set; } = new ICorDebugValue[0];

    public int GetLocalVariable(uint index, out ICorDebugValue value) => Get(Locals, index, out value);
    public int GetArgument(uint index, out ICorDebugValue value) => Get(Arguments, index, out value);

    public int EnumerateLocalVariables(out ICorDebugValue[] values)
    {
      values = Locals;
      return 0;
    }

    private static int Get(ICorDebugValue[] values, uint index, out ICorDebugValue value)
    {
      value = index < values.Length ? values[index] : null;
      return value == null ? (int) JetBrains.Interop.WinApi.HResults.E_FAIL : 0;
    }

    /// <summary>
    /// Only moves the IP within the same function. The runtime would switch the frame to the newest
    /// edited version of the function at that offset.
    /// </summary>
    public int RemapFunction(uint newILOffset) => SetIP(newILOffset);

    public int EnumerateTypeParameters(out ICorDebugType[] typeParameters)
    {
      typeParameters = TypeParameters;
      return 0;
    }
  }

  /// <summary>Records the step it was asked to make.</summary>
  public class CorDebugStepper : ICorDebugStepper
  {
    public string LastStep { get; private set; }

    public int Step(int stepIn) => Record(stepIn != 0 ? "into" : "over");
    public int StepRange(int stepIn, COR_DEBUG_STEP_RANGE[] ranges, uint count) => Record(stepIn != 0 ? "range into" : "range over");
    public int StepOut_() => Record("out");
    /// <summary>
    /// Stops nothing, since the stepper never steps. LastStep keeps the last request after
    /// deactivation.
    /// </summary>
    public int Deactivate() => 0;

    private int Record(string step)
    {
      LastStep = step;
      return 0;
    }
  }

  /// <summary>An object of the debuggee, of a class of a loaded module: its fields by token, and for a delegate its target and function.</summary>
  public class CorDebugValue : ICorDebugObjectValue, ICorDebugDelegateObjectValue
  {
    private readonly ICorDebugType myType;

    public CorDebugValue(ICorDebugType type)
    {
      myType = type;
    }

    public Dictionary<uint, ICorDebugValue> Fields { get; } = new Dictionary<uint, ICorDebugValue>();
    public ICorDebugValue Target { get; set; }
    public ICorDebugFunction Function { get; set; }

    public ICorDebugType GetExactType() => myType;

    /// <summary>
    /// The class argument is ignored and fields are looked up by token alone. Two fields with the
    /// same token declared in different classes of a hierarchy cannot be told apart here, as they
    /// would be by the runtime.
    /// </summary>
    public int GetFieldValue(ICorDebugClass c, uint fieldDef, out ICorDebugValue value) =>
      Fields.TryGetValue(fieldDef, out value) ? 0 : (int) JetBrains.Interop.WinApi.HResults.E_FAIL;

    public int GetTarget(out ICorDebugValue target)
    {
      target = Target;
      return 0;
    }

    public int GetFunction(out ICorDebugFunction function)
    {
      function = Function;
      return Function == null ? (int) JetBrains.Interop.WinApi.HResults.E_FAIL : 0;
    }
  }

  public class CorDebugArrayValue : ICorDebugArrayValue
  {
    private readonly ICorDebugValue[] myElements;

    public CorDebugArrayValue(ICorDebugType elementType, params ICorDebugValue[] elements)
    {
      ElementType = elementType;
      myElements = elements;
    }

    public ICorDebugType ElementType { get; }
    public ICorDebugType GetExactType() => new CorDebugType(CorElementType.ELEMENT_TYPE_SZARRAY, ElementType);

    public int GetCount(out uint count)
    {
      count = (uint) myElements.Length;
      return 0;
    }

    public int GetElementAtPosition(uint position, out ICorDebugValue value)
    {
      value = myElements[position];
      return 0;
    }
  }

  public class CorDebugGenericValue : ICorDebugGenericValue
  {
    private readonly object myValue;

    public CorDebugGenericValue(object value)
    {
      myValue = value;
    }

    /// <summary>The primitive type of the value held.</summary>
    public ICorDebugType GetExactType() => new CorDebugType(ElementTypeOf(myValue));

    private static CorElementType ElementTypeOf(object value)
    {
      switch (value)
      {
        case bool _: return CorElementType.ELEMENT_TYPE_BOOLEAN;
        case char _: return CorElementType.ELEMENT_TYPE_CHAR;
        case sbyte _: return CorElementType.ELEMENT_TYPE_I1;
        case byte _: return CorElementType.ELEMENT_TYPE_U1;
        case short _: return CorElementType.ELEMENT_TYPE_I2;
        case ushort _: return CorElementType.ELEMENT_TYPE_U2;
        case int _: return CorElementType.ELEMENT_TYPE_I4;
        case uint _: return CorElementType.ELEMENT_TYPE_U4;
        case long _: return CorElementType.ELEMENT_TYPE_I8;
        case ulong _: return CorElementType.ELEMENT_TYPE_U8;
        case float _: return CorElementType.ELEMENT_TYPE_R4;
        case double _: return CorElementType.ELEMENT_TYPE_R8;
        case string _: return CorElementType.ELEMENT_TYPE_STRING;
        default: throw new NotSupportedException($"{value?.GetType()} is no primitive");
      }
    }

    public int GetValue(out object value)
    {
      value = myValue;
      return 0;
    }
  }

  /// <summary>A class or value type with its type arguments, or a type of no class: a primitive, or an array of its element type.</summary>
  public class CorDebugType : ICorDebugType
  {
    private readonly ICorDebugClass myClass;
    private readonly ICorDebugType myBase;
    private readonly CorElementType myElementType = CorElementType.ELEMENT_TYPE_CLASS;
    private readonly ICorDebugType[] myTypeArguments = new ICorDebugType[0];

    public CorDebugType(ICorDebugClass corClass, ICorDebugType baseType = null)
    {
      myClass = corClass;
      myBase = baseType;
    }

    public CorDebugType(ICorDebugClass corClass, CorElementType elementType, ICorDebugType[] typeArguments) : this(corClass)
    {
      myElementType = elementType;
      myTypeArguments = typeArguments;
    }

    public CorDebugType(CorElementType elementType, ICorDebugType arrayElementType = null)
    {
      myElementType = elementType;
      if (arrayElementType != null)
        myTypeArguments = new[] { arrayElementType };
    }

    public ICorDebugClass GetClass() => myClass;
    public ICorDebugType GetBase() => myBase;
    public CorElementType GetElementType() => myElementType;

    public int EnumerateTypeParameters(out ICorDebugType[] typeParameters)
    {
      typeParameters = myTypeArguments;
      return 0;
    }
  }

  public class CorDebugClass : ICorDebugClass
  {
    private readonly ICorDebugModule myModule;
    private readonly uint myToken;

    public CorDebugClass(ICorDebugModule module, uint token)
    {
      myModule = module;
      myToken = token;
    }

    public ICorDebugModule GetModule() => myModule;
    public uint GetToken() => myToken;
    public ICorDebugType GetParameterizedType(CorElementType elementType, ICorDebugType[] typeArgs) => new CorDebugType(this, elementType, typeArgs);
  }

  /// <summary>An evaluation: records what the debugger asked the debuggee to run; the result is set by the test or example.</summary>
  public class CorDebugEval : ICorDebugEval, ICorDebugEval2
  {
    public string Request { get; private set; }
    public ICorDebugFunction Function { get; private set; }
    public ICorDebugType[] TypeArgs { get; private set; }
    public ICorDebugValue[] Args { get; private set; }
    public ICorDebugValue Result { get; set; }
    /// <summary>What the debuggee does with a request (the thread's evaluator); nothing when the test drives it itself.</summary>
    public Action<CorDebugEval> Run { get; set; }

    public ICorDebugValue GetResult() => Result;

    public int NewString(string value) => Record("new string " + value, null, null, null);
    public int NewStringWithLength(string value, uint length) => Record("new string " + value.Substring(0, (int) length), null, null, null);
    public int NewArray(CorElementType elementType, ICorDebugClass elementClass, uint rank, uint size, uint lowBound) => Record($"new {elementType}[{size}]", null, null, null);
    public int NewParameterizedArray(ICorDebugType elementType, uint rank, uint size, uint lowBound) => Record($"new array[{size}]", null, new[] { elementType }, null);

    public int CallParameterizedFunction(ICorDebugFunction function, uint typeArgCount, ICorDebugType[] typeArgs, uint argCount, ICorDebugValue[] args) =>
      Record("call", function, typeArgs.Take((int) typeArgCount).ToArray(), args.Take((int) argCount).ToArray());

    public int NewParameterizedObject(ICorDebugFunction constructor, uint typeArgCount, ICorDebugType[] typeArgs, uint argCount, ICorDebugValue[] args) =>
      Record("new object", constructor, typeArgs.Take((int) typeArgCount).ToArray(), args.Take((int) argCount).ToArray());

    public int NewParameterizedObjectNoConstructor(ICorDebugClass c, uint typeArgCount, ICorDebugType[] typeArgs) =>
      Record("new object without constructor", null, typeArgs.Take((int) typeArgCount).ToArray(), null);

    /// <summary>
    /// Runs the evaluation synchronously inside the request call, through Run. With the runtime, a
    /// request only sets the evaluation up: it runs once the process is continued, and is reported
    /// later through EvalComplete or EvalException.
    /// </summary>
    private int Record(string request, ICorDebugFunction function, ICorDebugType[] typeArgs, ICorDebugValue[] args)
    {
      Request = request;
      Function = function;
      TypeArgs = typeArgs;
      Args = args;
      Run?.Invoke(this);
      return 0;
    }
  }
}
