using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.SymReaders;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.ExternalProviders;
using Mono.Debugging.Win32.Breakpoints;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Enc;
using Mono.Debugging.Win32.Steppers;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging
{
  public static class DebuggerOptions
  {
    /// <summary>How the debugger drives the runtime: through its COM debugging interface, or over a dump.</summary>
    public enum DebugKind
    {
      COM,
      Dump
    }
  }
}

namespace Mono.Debugging.Win32
{
  /// <summary>The debugger kind of the .NET runtime's native debugging interface.</summary>
  public class CorDebuggerType : DebuggerType
  {
  }

  public class CorDebuggerSessionOptions : DebuggerSessionOptions
  {
    public DebuggerOptions.DebugKind DebugKind { get; set; } = DebuggerOptions.DebugKind.COM;
    public bool DisableJitOptimizationOnModuleLoad { get; set; } = true;
    public bool IgnorePrecompiledAssemblies { get; set; } = true;
    public bool StepOverPropertiesAndOperators { get; set; } = true;
    public IViewableProperty<bool> ProcessExceptionsOutsideMyCode { get; } = new ViewableProperty<bool>(false);
    public bool BreakOnUnhandledExceptions { get; set; } = true;
    public bool BreakOnUserUnhandledExceptions { get; set; } = true;
    public bool TrackHandledExceptionsInAsyncCode { get; set; }
    public List<string> UserUnhandledExceptionsIgnoreList { get; } = new List<string>();
  }

  /// <summary>The results of evaluations the runtime reports go to the sinks of running evaluations.</summary>
  public interface ICorEvalCallbacks
  {
    void OnComplete(object sender, CorEvalEventArgs e);
    void OnException(object sender, CorEvalEventArgs e);
  }

  public class EvaluationInfo
  {
    public EvaluationInfo(string evalDescription) { EvalDescription = evalDescription; }
    public string EvalDescription { get; }
  }

  /// <summary>
  /// The debugger thread: runtime callbacks arrive on the runtime's threads and are handled here
  /// one after another, in the order they came.
  /// </summary>
  public class CorQueuedTasks
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CorQueuedTasks>();
    private readonly BlockingCollection<(string, Action)> myTasks = new BlockingCollection<(string, Action)>();
    private readonly Thread myThread;
    private int myPending;

    public CorQueuedTasks(Lifetime lifetime)
    {
      myThread = new Thread(Run) { IsBackground = true, Name = "Debugger thread" };
      myThread.Start();
      lifetime.OnTermination(() => myTasks.CompleteAdding());
    }

    public bool IsMainThread() => Thread.CurrentThread == myThread;

    public void QueueRuntimeEventToMainThread(string name, Action action)
    {
      Interlocked.Increment(ref myPending);
      myTasks.Add((name, action));
    }

    /// <summary>Waits until every queued task has run.</summary>
    public bool WaitForIdle(TimeSpan timeout) => SpinWait.SpinUntil(() => Volatile.Read(ref myPending) == 0, timeout);

    /// <summary>On the debugger thread, runs the queued tasks for up to the time given; elsewhere that thread runs them itself.</summary>
    public void PumpWhilePossible(TimeSpan time)
    {
      var deadline = DateTime.UtcNow + time;
      while (IsMainThread() && DateTime.UtcNow < deadline && myTasks.TryTake(out var task))
        Execute(task.Item1, task.Item2);
    }

    private void Run()
    {
      foreach (var (name, action) in myTasks.GetConsumingEnumerable())
        Execute(name, action);
    }

    private void Execute(string name, Action action)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        ourLogger.Error(e, $"Task {name} failed");
      }
      finally
      {
        Interlocked.Decrement(ref myPending);
      }
    }
  }

  /// <summary>
  /// A session over the .NET runtime's native debugging interface: the session components of parts
  /// 001 and 005 for this debugger kind, the process being debugged, and what the session reports to
  /// the front end.
  /// </summary>
  public class CorDebuggerSession : DebuggerSession
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CorDebuggerSession>();
    private readonly List<ICorEvalCallbacks> mySinks = new List<ICorEvalCallbacks>();
    private readonly Dictionary<string, Catchpoint> myCatchpoints = new Dictionary<string, Catchpoint>();

    /// <param name="register">The caller's registrations: the IDE's providers (type debug info, output assemblies...).</param>
    public CorDebuggerSession(Lifetime lifetime, ICorDebugProcess process, Action<ContainerBuilder> register = null)
      : base(lifetime, new CorDebuggerType(), new[] { typeof(DebuggerSession).Assembly, typeof(CorDebuggerSession).Assembly }, register)
    {
      CorProcess = process;
      QueuedTasks = new CorQueuedTasks(lifetime);
      Options = new CorDebuggerSessionOptions { EvaluationOptions = base.Options.EvaluationOptions };
      SymbolReaderFactory = new SymManagedReaderFactory(lifetime);
    }

    public ICorDebugProcess CorProcess { get; }
    public new CorDebuggerSessionOptions Options { get; }
    public CorQueuedTasks QueuedTasks { get; }
    public IManagedSymbolReaderFactory SymbolReaderFactory { get; }
    public DebugSymbolsKind SymbolsKind => DebugSymbolsKind.Any;
    public IFileExistenceCache FileExistenceCache => null;

    public bool IsStarted { get; private set; }
    public bool IsRunning { get; private set; }
    public bool HasExited { get; private set; }
    public bool CanTerminateCorDebug { get; private set; }
    public bool IsEvaluating => EvaluationInfos.Any();
    public bool NeedStopOnBreakpoint { get; set; }
    public bool IsEvalOnBreak { get; set; }
    public List<EvaluationInfo> EvaluationInfos { get; } = new List<EvaluationInfo>();

    public ISignal<Unit> OnBreakOnEvaluation { get; } = new Signal<Unit>();
    public ISignal<CorThread> CrossThreadDependencyNotified { get; } = new Signal<CorThread>();

    public new CorAppDomainsManager AppDomainsManager => GetComponent<CorAppDomainsManager>();
    public CorBreakpointsManager BreakpointsManager => GetComponent<CorBreakpointsManager>();
    public CorStepper Stepper => GetComponent<CorStepper>();
    public EncDeltaApplier EncDeltaApplier => GetComponent<EncDeltaApplier>();
    public ActiveStatementsRemappingManager ActiveStatementsRemappingManager => GetComponent<ActiveStatementsRemappingManager>();
    public IThreadsManager<ICorThread> ThreadsManager => GetComponent<IThreadsManager<ICorThread>>();
    public CorDebuggingHelper DebuggingHelper => GetComponent<CorDebuggingHelper>();

    public void OnStarted() => IsStarted = IsRunning = true;

    public void OnTargetDebug(int level, string category, string message) => DebuggerOutput.Fire($"[{category}] {message}");

    /// <summary>A stop, an exit or any other event of the debuggee; the debuggee is no longer running after it.</summary>
    public void OnTargetEvent(TargetEventArgs args)
    {
      IsRunning = false;
      HasExited |= args.Type == TargetEventType.TargetExited;
      TargetEvent.Fire(args);
    }

    /// <summary>The front end's continue: the debuggee runs again, from the debugger thread.</summary>
    public void Continue() => QueuedTasks.QueueRuntimeEventToMainThread("Continue", () =>
    {
      IsRunning = true;
      ThreadsManager.ContinueWithTimeStamp();
    });

    /// <summary>Steps the active thread out of its frame with the session's stepper, and lets the debuggee run.</summary>
    public void StepOut()
    {
      var thread = (CorThread) ThreadsManager.ActiveThread.Thread;
      Stepper.StepOut(CorStepContext.Create(this, thread, thread.Thread.CreateStepper()));
      Continue();
    }

    /// <summary>The process's id, and its name as the system knows it; an empty name when it is no process of this machine (any more).</summary>
    public ProcessInfo GetProcessInfo()
    {
      CorProcess.GetID(out var id);
      try
      {
        return new ProcessInfo(id, System.Diagnostics.Process.GetProcessById(id).ProcessName);
      }
      catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
      {
        return new ProcessInfo(id, "");
      }
    }

    public void ResetTimeStampHandlesAndThreads() => IncrementDebuggeeTimestamp();

    public IEnumerable<ICorEvalCallbacks> GetSinks()
    {
      lock (mySinks) return mySinks.ToList();
    }

    public void AddSink(ICorEvalCallbacks sink)
    {
      lock (mySinks) mySinks.Add(sink);
    }

    public void RemoveSink(ICorEvalCallbacks sink)
    {
      lock (mySinks) mySinks.Remove(sink);
    }

    public void SetCanTerminateCorDebug() => CanTerminateCorDebug = true;

    public void NotifyExitDuringEvalIfNeeded()
    {
      if (IsEvaluating)
        ourLogger.Warn("Debuggee exited during evaluation");
    }

    public void TerminateOnUnrecoverableError(TargetExitedErrorReport report) => OnTargetEvent(new TargetExitedEventArgs(-1, report, true));

    /// <summary>Made by the compiler: the method or its type is marked CompilerGenerated.</summary>
    public bool IsCompilerGenerated([CanBeNull] CorMethodInfo methodInfo) =>
      methodInfo != null && (IsCompilerGenerated(methodInfo.Method.CustomAttributes) || IsCompilerGenerated(methodInfo.Method.DeclaringType.CustomAttributes));

    private static bool IsCompilerGenerated(IEnumerable<IMetadataCustomAttribute> attributes) =>
      attributes.Any(a => a.TypeName == "System.Runtime.CompilerServices.CompilerGeneratedAttribute");

    public bool IsPropertyOrOperatorMethod([CanBeNull] CorMethodInfo methodInfo) =>
      methodInfo != null && methodInfo.Method.IsSpecialName &&
      (methodInfo.Method.Name.StartsWith("get_") || methodInfo.Method.Name.StartsWith("set_") || methodInfo.Method.Name.StartsWith("op_"));

    public void AddCatchpoint(Catchpoint catchpoint) => myCatchpoints[catchpoint.ExceptionName] = catchpoint;

    /// <summary>The catchpoint of the thread's current exception or of one of its base types.</summary>
    public Catchpoint GetCatchpoint(CorThread thread, bool exceptionOccursInUserCode) =>
      GetCurrentExceptionWithBaseTypes(thread).Select(name => myCatchpoints.TryGetValue(name, out var catchpoint) ? catchpoint : null).FirstOrDefault(c => c != null);

    public ICorDebugValue GetCurrentException(CorThread thread) => thread.Thread.GetCurrentException();

    /// <summary>The full names of the current exception's type and of its base types, most derived first.</summary>
    public IEnumerable<string> GetCurrentExceptionWithBaseTypes(ICorThread thread)
    {
      var type = thread.Thread.GetCurrentException()?.GetExactType();
      for (; type != null; type = type.GetBase())
      {
        var name = (CorMetadataUtil.GetMetadataType(type.GetClass(), this) as IMetadataClassType)?.Type.FullyQualifiedName;
        if (name == null)
          yield break;
        yield return name;
      }
    }
  }

  /// <summary>Per app domain state of evaluations in the debuggee: none is kept yet.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebuggingHelper : Mono.Debugging.TypeSystem.IDebuggingHelper
  {
    public void RemoveAppDomain(ulong id)
    {
    }
  }

  /// <summary>No build output is known unless the IDE tells it.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorOutputAssembliesProvider : IOutputAssembliesProvider
  {
    public IOutputAssembliesInfo CachedOutputAssembliesInfo { get; set; }
    public System.Threading.Tasks.Task<IOutputAssembliesInfo> GetOutputAssemblies() => System.Threading.Tasks.Task.FromResult(CachedOutputAssembliesInfo);
  }
}
