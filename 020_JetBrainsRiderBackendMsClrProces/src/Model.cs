/*
 * Describes running processes and their .NET runtimes; the enumerator worker prints the ToString
 * text of each process. RdProcessInfoBase holds the pid, name and parent pid, and
 * InaccessibleProcessInfo adds nothing to it. GenericProcessInfo adds the command line and
 * runtimes, and WindowsProcessInfo adds window title, user and architecture; each ToString appends
 * its fields to its base's. Util.ToModel converts the runtime's Architecture value into the
 * model's PlatformArchitecture.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Platform.DebuggerAgent.Model;
using JetBrains.Rider.Model.debuggerHelper;

namespace JetBrains.Platform.DebuggerAgent.Model
{
  public enum PlatformArchitecture
  {
    /// <summary>
    /// First member, so default(PlatformArchitecture) is NotSet; ToModel also returns it for any
    /// unmapped architecture.
    /// </summary>
    NotSet,
    Windows_x86,
    Windows_amd64,
    Windows_arm,
    Windows_arm64
  }
}

namespace JetBrains.Rider.Model.debuggerHelper
{
  public abstract class ProcessRuntimeInformation
  {
    /// <summary>
    /// GetType() gives the runtime type, so each subclass prints its own class name without
    /// overriding this.
    /// </summary>
    public override string ToString() => GetType().Name;
  }

  public class GenericCoreClrRuntime : ProcessRuntimeInformation
  {
  }

  public class UwpCoreClrRuntime : ProcessRuntimeInformation
  {
  }

  public class DesktopClrRuntime : ProcessRuntimeInformation
  {
    public DesktopClrRuntime(string version)
    {
      Version = version;
    }

    public string Version { get; }

    public override string ToString() => $"{base.ToString()} {Version}";
  }

  public abstract class RdProcessInfoBase
  {
    protected RdProcessInfoBase(int pid, string processName, int parentPid)
    {
      Pid = pid;
      ProcessName = processName;
      ParentPid = parentPid;
    }

    public int Pid { get; }
    public string ProcessName { get; }
    public int ParentPid { get; }

    /// <summary>
    /// Also uses the runtime type name: a GenericProcessInfo with pid 42, name app and parent 1
    /// starts "GenericProcessInfo pid=42 name=app parentPid=1".
    /// </summary>
    public override string ToString() => $"{GetType().Name} pid={Pid} name={ProcessName} parentPid={ParentPid}";
  }

  public class InaccessibleProcessInfo : RdProcessInfoBase
  {
    public InaccessibleProcessInfo(int pid, string processName, int parentPid) : base(pid, processName, parentPid)
    {
    }
  }

  public class GenericProcessInfo : RdProcessInfoBase
  {
    public GenericProcessInfo(string commandLine, List<ProcessRuntimeInformation> runtimes, int pid,
      string processName, int parentPid) : base(pid, processName, parentPid)
    {
      CommandLine = commandLine;
      Runtimes = runtimes;
    }

    public string CommandLine { get; }
    public List<ProcessRuntimeInformation> Runtimes { get; }

    /// <summary>
    /// string.Join calls ToString on each runtime, so a DesktopClrRuntime with version 4.0 appears
    /// as "DesktopClrRuntime 4.0". A null Runtimes list makes string.Join throw.
    /// </summary>
    public override string ToString() =>
      $"{base.ToString()} runtimes=[{string.Join(", ", Runtimes)}] commandLine={CommandLine}";
  }

  public class WindowsProcessInfo : GenericProcessInfo
  {
    public WindowsProcessInfo(string mainWindowTitle, string user, PlatformArchitecture architecture,
      string commandLine, List<ProcessRuntimeInformation> runtimes, int pid, string processName, int parentPid)
      : base(commandLine, runtimes, pid, processName, parentPid)
    {
      MainWindowTitle = mainWindowTitle;
      User = user;
      Architecture = architecture;
    }

    public string MainWindowTitle { get; }
    public string User { get; }
    public PlatformArchitecture Architecture { get; }

    public override string ToString() =>
      $"{base.ToString()} architecture={Architecture} user={User} title={MainWindowTitle}";
  }
}

namespace JetBrains.Rider.Backend.MsClrProcessEnumerator.Worker
{
  public static class Util
  {
    public static PlatformArchitecture ToModel(Architecture architecture)
    {
      switch (architecture)
      {
        case Architecture.X86: return PlatformArchitecture.Windows_x86;
        case Architecture.X64: return PlatformArchitecture.Windows_amd64;
        case Architecture.Arm: return PlatformArchitecture.Windows_arm;
        case Architecture.Arm64: return PlatformArchitecture.Windows_arm64;
        default: return PlatformArchitecture.NotSet;
      }
    }
  }
}
