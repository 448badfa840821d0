// Stand-in for the debugger client API (Mono.Debugging.Client) as parts 003 and 005 use it: break
// events, the target events a session reports to the front end, module and notification events,
// the heuristic path resolver, object id listeners, the additional stepper contracts and the calls
// checked against the methods the user forbade to invoke.
using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client
{
  public abstract class BreakEvent
  {
    public bool Enabled { get; set; } = true;
  }

  public class Breakpoint : BreakEvent
  {
    public Breakpoint(string fileName, int line)
    {
      FileName = fileName;
      Line = line;
    }

    public string FileName { get; }
    public int Line { get; }
    public override string ToString() => $"{FileName}:{Line}";
  }

  public class Catchpoint : BreakEvent
  {
    public Catchpoint(string exceptionName, bool justMyCode = false)
    {
      ExceptionName = exceptionName;
      JustMyCode = justMyCode;
    }

    public string ExceptionName { get; }
    public bool JustMyCode { get; }
    public override string ToString() => ExceptionName;
  }

  public enum TargetEventType
  {
    TargetReady,
    TargetStopped,
    TargetInterrupted,
    TargetHitBreakpoint,
    TargetExited,
    ExceptionThrown,
    UnhandledException
  }

  public class ProcessInfo
  {
    public ProcessInfo(long id, string name)
    {
      Id = id;
      Name = name;
    }

    public long Id { get; }
    public string Name { get; }
    /// <summary>Whether this debugger runs as a 64-bit process, the default for the debuggee's bitness.</summary>
    public static bool Is64BitProcess => Environment.Is64BitProcess;
  }

  public class TargetEventArgs : EventArgs
  {
    public TargetEventArgs(TargetEventType type)
    {
      Type = type;
    }

    public TargetEventType Type { get; }
    public ProcessInfo Process { get; set; }
    public IThread Thread { get; set; }
    public BreakEvent BreakEvent { get; set; }
  }

  public class HandledExceptionTargetEventArgs : TargetEventArgs
  {
    public HandledExceptionTargetEventArgs(bool isUserUnhandled, bool isExceptionInMyCode, string exceptionName = null)
      : base(TargetEventType.ExceptionThrown)
    {
      IsUserUnhandled = isUserUnhandled;
      IsExceptionInMyCode = isExceptionInMyCode;
      ExceptionName = exceptionName;
    }

    public bool IsUserUnhandled { get; }
    public bool IsExceptionInMyCode { get; }
    public string ExceptionName { get; }
  }

  public class UnhandledExceptionTargetEventArgs : TargetEventArgs
  {
    public UnhandledExceptionTargetEventArgs(bool isExceptionInMyCode) : base(TargetEventType.UnhandledException)
    {
      IsExceptionInMyCode = isExceptionInMyCode;
    }

    public bool IsExceptionInMyCode { get; }
  }

  public class TargetExitedErrorReport
  {
    public TargetExitedErrorReport(int hresult, string message)
    {
      HResult = hresult;
      Message = message;
    }

    public int HResult { get; }
    public string Message { get; }
  }

  public class TargetExitedEventArgs : TargetEventArgs
  {
    public TargetExitedEventArgs(int exitCode, TargetExitedErrorReport errorReport = null, bool isForceTerminationRequired = false)
      : base(TargetEventType.TargetExited)
    {
      ExitCode = exitCode;
      ErrorReport = errorReport;
      IsForceTerminationRequired = isForceTerminationRequired;
    }

    public int ExitCode { get; }
    public TargetExitedErrorReport ErrorReport { get; }
    public bool IsForceTerminationRequired { get; }
  }
}

namespace Mono.Debugging.Client.Events
{
  public class ModuleLoadedEventArgs : EventArgs
  {
    public ModuleLoadedEventArgs(AssemblyName assemblyName, string location, string appDomainName, Guid mvid)
    {
      AssemblyName = assemblyName;
      Location = location;
      AppDomainName = appDomainName;
      Mvid = mvid;
    }

    public AssemblyName AssemblyName { get; }
    public string Location { get; }
    public string AppDomainName { get; }
    public Guid Mvid { get; }
  }

  public class NotificationEventArgs : EventArgs
  {
    public NotificationEventArgs(string message, NotificationType type, NotificationSubject subject, bool exceptionOnContinue)
    {
      Message = message;
      Type = type;
      Subject = subject;
      ExceptionOnContinue = exceptionOnContinue;
    }

    public string Message { get; }
    public NotificationType Type { get; }
    public NotificationSubject Subject { get; }
    public bool ExceptionOnContinue { get; }
  }
}

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Is told the symbol document urls and module directories seen, to resolve a path the user names
  /// that the symbols spell differently; it keeps each once.
  /// </summary>
  public class HeuristicPathResolver
  {
    private readonly HashSet<string> myDocuments = new HashSet<string>();
    private readonly HashSet<JetBrains.Util.FileSystemPath> myDirectories = new HashSet<JetBrains.Util.FileSystemPath>();

    public void AddDocumentInfos(IEnumerable<string> urls)
    {
      lock (myDocuments) myDocuments.UnionWith(urls);
    }

    public void AddDirectory(JetBrains.Util.FileSystemPath directory)
    {
      lock (myDirectories) myDirectories.Add(directory);
    }
  }
}

namespace Mono.Debugging.Client.ObjectId
{
  public interface IObjectIdListener
  {
    void OnObjectIdRemoved(string label);
  }
}

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>A stepper that may make a step itself, in place of the plain step of the engine.</summary>
  public interface IAdditionalStepper<TThread, TStepContext>
  {
    int Priority { get; }
    bool TryStepInto(TStepContext stepContext);
    bool TryStepOver(TStepContext stepContext);
    bool TryStepOut(TStepContext stepContext);
  }

  /// <summary>Sees a completed step first; true when it keeps stepping instead of stopping.</summary>
  public interface IStepHandler<TThread, TAfterStepState, TStepContext>
  {
    bool TryStepComplete(TAfterStepState state);
  }
}

namespace Mono.Debugging.Client.DisabledToInvokeMethods
{
  /// <summary>The method a call would run (the debugger's metadata-lite method), to check it against the methods the user forbade to invoke.</summary>
  public struct DisabledToInvokeMethodInfo
  {
    public DisabledToInvokeMethodInfo(object method)
    {
      Method = method;
    }

    public object Method { get; }
  }

  public interface IDisableableMethodCall
  {
    DisabledToInvokeMethodInfo GetMethodInfo();
  }
}
