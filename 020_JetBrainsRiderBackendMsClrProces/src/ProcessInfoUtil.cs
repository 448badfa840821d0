/*
 * Builds a per-process description for a debugger's process list on Windows, macOS and Linux:
 * which CLR runtimes a process seems to host, plus its parent pid and command line, and on Windows
 * its architecture and user. InitUserDataHolder computes system-wide lookups once and stores them
 * in a holder: pids that own a diagnostic pipe or socket, and a map from pid to (parent pid,
 * command line). The caller then passes that holder to GetProcessInfo for each process, so these
 * lookups are reused rather than repeated per process. GetProcessInfo dispatches on the running
 * platform. Windows combines loaded-runtime enumeration, pipe membership and executable
 * heuristics, while macOS and Linux use diagnostic sockets and executable heuristics. Failures are
 * logged and become null, empty sets or empty strings instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Platform.DebuggerAgent.Model;
using JetBrains.Rider.Model.debuggerHelper;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.NamedPipes;
using JetBrains.Util.Utils;
using static JetBrains.Util.PlatformUtil;
using static JetBrains.Util.Logging.LoggerStructuredEx;

namespace JetBrains.Rider.Backend.MsClrProcessEnumerator.Worker
{
  using Platform = JetBrains.Util.PlatformUtil.Platform; // not the JetBrains.Platform namespace

  public static class ProcessInfoUtil
  {
    private static readonly ILogger ourLog = Logger.GetLogger(typeof(ProcessInfoUtil));

    /// <summary>
    /// Process names of the .NET host.
    /// </summary>
    private static readonly HashSet<string> ourDotnetExeNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
      {"dotnet", "dotnet.exe"};

    private static readonly HashSet<string> ourRiderBackendExeNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
      {"Rider.Backend"};

    /// <summary>
    /// Maps a pid to (parent pid, command line); it is filled once per holder from a system-wide
    /// snapshot and is shared by the parent-pid and command-line lookups.
    /// </summary>
    private static readonly Key<IDictionary<int, Tuple<int, string>>> ourProcessToParentPidAndCmdKey =
      new Key<IDictionary<int, Tuple<int, string>>>("ourProcessToParentPidAndCmdKey");

    /// <summary>
    /// Windows only: pids parsed from named pipes matching dotnet-diagnostic-*.
    /// </summary>
    private static readonly Key<HashSet<int>> ourPossibleDotNetProcessIdsKey =
      new Key<HashSet<int>>("ourPossibleDotNetProcessIdsKey");

    /// <summary>
    /// macOS and Linux: pids that published a diagnostic endpoint, found through DiagnosticsClient
    /// or lsof.
    /// </summary>
    private static readonly Key<ISet<int>> ourProcessesWithUdsKey =
      new Key<ISet<int>>("ourPossibleDotNetProcessIdsKey");

    /// <summary>
    /// Captures the digits between "dotnet-diagnostic-" and the next dash, so the sample line
    /// n/var/tmp/dotnet-diagnostic-35366-30398253-socket yields 35366.
    /// </summary>
    private static readonly Regex ourDiagnosticSocketRegex = new Regex(".*dotnet-diagnostic-(\\d+)-.*");

    /// <summary>
    /// macOS libproc call that writes the executable path of pid into buffer and returns the byte
    /// count, or a value of zero or less on failure.
    /// </summary>
    [DllImport("libproc", SetLastError = true)]
    private static extern unsafe int proc_pidpath(int pid, [Out] byte* buffer, uint bufferSize);

    /// <summary>
    /// On Windows, we use diagnostic pipe names to find all .NET processes before collecting CLRs.
    /// </summary>
    public static IUserDataHolder InitUserDataHolder()
    {
      var userDataHolder = new UserDataHolder();

      // Computing the platform's pid set eagerly here means every later per-process call finds it
      // already cached under its key.
      switch (RuntimePlatform)
      {
        case Platform.Windows:
          userDataHolder.GetOrCreateDataNoLock(ourPossibleDotNetProcessIdsKey,
            GetDotNetProcessesFromDiagnosticPipes_Windows);
          break;
        case Platform.MacOsX:
        {
          userDataHolder.GetOrCreateDataNoLock(ourProcessesWithUdsKey, GetProcessesWithDiagnosticUds);
          break;
        }
        case Platform.Linux:
        {
          userDataHolder.GetOrCreateDataNoLock(ourProcessesWithUdsKey, GetProcessesWithDiagnosticUds);
          break;
        }
      }

      // The pid-to-parent/command-line snapshot is needed on every platform, so it is created
      // outside the switch.
      userDataHolder.GetOrCreateDataNoLock(ourProcessToParentPidAndCmdKey, GetCmdLineForAllProcesses);

      return userDataHolder;
    }

    [CanBeNull]
    public static RdProcessInfoBase GetProcessInfo(Process process, IUserDataHolder userDataHolder,
      Func<int, List<string>> alternativeRuntimesEnumerator)
    {
      // A failure for one process is logged and reported as null, so enumerating the remaining
      // processes can continue.
      try
      {
        switch (RuntimePlatform)
        {
          case Platform.Windows:
            return GetWindowsProcessInfo(process, userDataHolder, alternativeRuntimesEnumerator);
          case Platform.MacOsX:
            return GetMacOsProcessInfo(process, userDataHolder);
          case Platform.Linux:
            return GetLinuxProcessInfo(process, userDataHolder);
          default:
            return null;
        }
      }
      catch (Exception e)
      {
        ourLog.Warn(e, $"Failed to get information of {process.Id}");
        return null;
      }
    }

    [NotNull]
    private static ISet<int> GetProcessesWithDiagnosticUds()
    {
      // lsof runs only when DiagnosticsClient threw and returned null; an empty but successful
      // result is kept as is. If both fail, a shared empty set is used, so callers never see null.
      return (GetDotNetProcessesUsingDiagnosticsClient() ?? GetDotNetProcessesUsingLsof()) ?? EmptySet<int>.InstanceSet;
    }

    [CanBeNull]
    private static ISet<int> GetDotNetProcessesUsingLsof()
    {
      try
      {
        ourLog.Info("Trying to obtain dotnet processes using lsof");

        // lsof output sample:
        // p35366
        // n/var/tmp/dotnet-diagnostic-35366-30398253-socket
        var startInfo = new ProcessStartInfo("lsof", "-Fn -U")
        {
          RedirectStandardOutput = true
        };
        var p = Process.Start(startInfo);
        if (p == null)
        {
          ourLog.Warn("Unable to start UDS lookup");
          return null;
        }

        // Output is read to the end of the stream, which blocks until lsof closes its stdout.
        var lines = p.StandardOutput.ReadToEnd().SplitByNewLine();

        var result = new HashSet<int>();

        // The pid comes from the socket name itself, not from the "p" lines, so every socket named
        // after the diagnostic pattern counts, whichever process holds it.
        foreach (var line in lines)
        {
          var match = ourDiagnosticSocketRegex.Match(line);
          if (match.Success)
          {
            var groupValue = match.Groups[1].Value;
            // The regex captures only digits, so parsing fails only when the number is too large
            // for an int.
            if (!int.TryParse(groupValue, out var pid))
            {
              ourLog.Error(
                $"Unable to parse group value as int, please make sure that {nameof(ourDiagnosticSocketRegex)} is valid. Unable to parse value '{groupValue}'");
            }
            else
            {
              result.Add(pid);
            }
          }
        }

        return result;
      }
      catch (System.ComponentModel.Win32Exception e)
      {
        ourLog.Warn(e);
      }
      catch (Exception e)
      {
        ourLog.Error(e);
      }

      return null;
    }

    [CanBeNull]
    private static ISet<int> GetDotNetProcessesUsingDiagnosticsClient()
    {
      try
      {
        ourLog.Info("Trying to obtain dotnet processes using DiagnosticsClient");

        // Lists pids that published a .NET diagnostic IPC endpoint.
        var pids = Microsoft.Diagnostics.NETCore.Client.DiagnosticsClient.GetPublishedProcesses().ToSet();
        ourLog.Info($"Number of dotnet processes: {pids.Count}");
        return pids;
      }
      catch (Exception e)
      {
        ourLog.Warn(e);
      }

      return null;
    }

    /// <summary>
    /// Memoized to avoid iterating pipes for every process.
    /// </summary>
    private static bool ProcessHasDiagnosticUds(Process process, IUserDataHolder userDataHolder)
    {
      // The set is built on the first call for this holder and reused afterwards, so each process
      // costs one set lookup.
      var processesWithUds = userDataHolder.GetOrCreateDataNoLock(ourProcessesWithUdsKey,
        GetProcessesWithDiagnosticUds);
      return processesWithUds.Contains(process.Id);
    }

    private static IDictionary<int, Tuple<int, string>> GetCmdLineForAllProcesses()
    {
      try
      {
        if (RuntimePlatform == Platform.Windows)
          return GetCmdLineForAllProcesses_Windows();
        else
          return GetCmdLineForAllProcesses_Unix();
      }
      catch (Exception e)
      {
        ourLog.Warn(e);
        // On failure every parent lookup falls back to -1 and every command line to empty.
        return EmptyDictionary<int, Tuple<int, string>>.InstanceDictionary;
      }
    }

    private static RdProcessInfoBase GetLinuxProcessInfo(Process process, IUserDataHolder userDataHolder)
    {
      var commandLine = GetProcessCommandLine_Linux(process);
      var runtimes = new List<ProcessRuntimeInformation>();

      // The cheap set lookup comes first; file-system probing runs only for processes without a
      // diagnostic socket.
      if (ProcessHasDiagnosticUds(process, userDataHolder) ||
          IsGenericCoreClrProcess(process, GetProcessPath_Linux))
      {
        runtimes.Add(new GenericCoreClrRuntime());
      }

      // This is -1 when the snapshot has no entry for the pid.
      var parentPid = GetParentPid(process.Id, userDataHolder);

      return new GenericProcessInfo(commandLine, runtimes, process.Id, process.ProcessName, parentPid);
    }

    private static bool IsGenericCoreClrProcess(Process process, Func<Process, string> getProcessPath)
    {
      using var cookie = ourLog.StopwatchCookie(nameof(IsGenericCoreClrProcess));

      // A process counts as CoreCLR if it is named like the dotnet host, if its executable looks
      // self-contained, or if its name matches the backend host name. The path is requested only
      // when the first name check fails.
      return ourDotnetExeNames.Contains(process.ProcessName) ||
             IsSelfContainedCoreClrProcess(getProcessPath(process)) ||
             ourRiderBackendExeNames.Contains(process.ProcessName);
    }

    private static bool IsAssemblyExtension(FileSystemPath executablePath)
    {
      var ext = executablePath.ExtensionNoDot.ToLowerInvariant();
      return ext == "dll" || ext == "exe";
    }

    /// <summary>
    /// Probes files next to the executable. /app/MyApp.dll and /app/MyApp both give
    /// /app/MyApp.deps.json, while coreclr.dll is looked for in /app.
    /// </summary>
    private static bool IsSelfContainedCoreClrProcess(string processFileName)
    {
      try
      {
        var executablePath = FileSystemPath.TryParse(processFileName);
        // An empty path, which the path readers return on failure, means the process isn't
        // classified as self-contained.
        if (executablePath.IsEmpty)
          return false;

        var depsJson = IsAssemblyExtension(executablePath)
          ? executablePath.ChangeExtension("deps.json")
          : executablePath.AddSuffix(".deps.json");
        var coreClrDll = executablePath.Parent / "coreclr.dll";

        return depsJson.IsValidAndExistFile() || coreClrDll.IsValidAndExistFile();
      }
      catch (Exception ex)
      {
        // Errors such as malformed paths are logged at trace level only and answered with false.
        ourLog.Trace($"Failed to check if with path {processFileName} is self contained .net core", ex);
      }

      return false;
    }

    private static int GetParentPid(int pid, IUserDataHolder userDataHolder)
    {
      var processInfosMap = userDataHolder.GetOrCreateDataNoLock(ourProcessToParentPidAndCmdKey,
        GetCmdLineForAllProcesses);
      if (!processInfosMap.TryGetValue(pid, out var info))
        return -1;

      return info.Item1;
    }

    private static string GetProcessPath_Linux(Process process)
    {
      try
      {
        // The last space-separated field of the first mapping in /proc/pid/maps is taken as the
        // executable path.
        var maps = File.ReadAllLines($"/proc/{process.Id}/maps");
        if (maps.IsEmpty())
          return string.Empty;
        var firstEntry = maps[0].Split(' ');
        if (firstEntry.IsEmpty())
          return string.Empty;
        return firstEntry.Last();
      }
      catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
      {
        ourLog.Warn($"Failed to get memory maps of process {process}", ex);
        return string.Empty;
      }
    }

    private static string GetProcessCommandLine_Linux(Process process)
    {
      try
      {
        // /proc/pid/cmdline separates arguments with NUL bytes. Turning them into spaces leaves a
        // trailing space, e.g. "dotnet app.dll ".
        return File.ReadAllText($"/proc/{process.Id}/cmdline").Replace('\0', ' ');
      }
      catch (IOException ex)
      {
        ourLog.Warn($"Failed to get command line of process {process}", ex);
        return string.Empty;
      }
    }

    private static RdProcessInfoBase GetMacOsProcessInfo(Process process, IUserDataHolder userDataHolder)
    {
      // Pids missing from the snapshot fall back to parent -1 and an empty command line.
      var parentInfo = userDataHolder.GetOrCreateDataNoLock(ourProcessToParentPidAndCmdKey,
          GetCmdLineForAllProcesses)
        .TryGetValue(process.Id, Tuple.Create(-1, ""));

      var runtimes = new List<ProcessRuntimeInformation>();

      if (ProcessHasDiagnosticUds(process, userDataHolder) ||
          IsGenericCoreClrProcess(process, GetProcessPath_MacOs))
      {
        runtimes.Add(new GenericCoreClrRuntime());
      }

      var parentPid = GetParentPid(process.Id, userDataHolder);

      return new GenericProcessInfo(
        parentInfo?.Item2 ?? "",
        runtimes,
        process.Id,
        process.ProcessName,
        parentPid);
    }

    private static unsafe string GetProcessPath_MacOs(Process process)
    {
      var pid = process.Id;
      // A negative pid throws; GetProcessInfo catches this and logs it.
      if (pid < 0)
        throw new ArgumentOutOfRangeException(nameof(pid));
      const uint procPidPathInfoMaxSize = 4096;
      // The path is written into a 4096-byte stack buffer, so no heap allocation is made per
      // process.
      var buffer = stackalloc byte[(int) procPidPathInfoMaxSize];
      var pathLength = proc_pidpath(pid, buffer, procPidPathInfoMaxSize);
      // Exactly pathLength bytes are decoded as UTF-8.
      if (pathLength > 0)
        return Encoding.UTF8.GetString(buffer, pathLength);

      // Because the import sets SetLastError, a parameterless Win32Exception carries the error
      // code from proc_pidpath.
      ourLog.Warn(new Win32Exception(), $"Failed to get process path from process {process}");
      return string.Empty;
    }

    private static RdProcessInfoBase GetWindowsProcessInfo(Process process, IUserDataHolder userDataHolder,
      Func<int, List<string>> alternativeRuntimesEnumerator)
    {
      var possibleDotNetProcessIds = userDataHolder.GetOrCreateDataNoLock(ourPossibleDotNetProcessIdsKey,
        GetDotNetProcessesFromDiagnosticPipes_Windows);
      var parentInfo = userDataHolder.GetOrCreateDataNoLock(ourProcessToParentPidAndCmdKey,
          GetCmdLineForAllProcesses)
        .TryGetValue(process.Id, Tuple.Create(-1, ""));
      // A pid with a diagnostic pipe gets a CoreCLR runtime even when nothing else detects one.
      var hasEventPipe = possibleDotNetProcessIds.Contains(process.Id);

      return DoGetWindowsProcessInfo(process,
        parentInfo.Item1, parentInfo.Item2 ?? "",
        hasEventPipe, alternativeRuntimesEnumerator);
    }

    private static unsafe RdProcessInfoBase DoGetWindowsProcessInfo(
      [NotNull] Process process, int parentPid,
      [NotNull] string commandLine,
      bool hasEventPipe,
      [NotNull] Func<int, List<string>> alternativeRuntimesEnumerator)
    {
      // This stays NotSet when the handle can't be opened or architecture detection throws, and
      // then runtime enumeration is skipped.
      var processPlatform = PlatformArchitecture.NotSet;
      var processId = process.Id;
      void* processHandle = null;

      try
      {
        // A null handle, for example when access is denied, leads to an InaccessibleProcessInfo
        // that has only the pid, name and parent.
        processHandle = Kernel32Dll.OpenProcess(0x00100450u, 0, (uint) processId);

        var runtimes = new List<ProcessRuntimeInformation>();

        if (processHandle != null)
        {
          try
          {
            processPlatform = Util.ToModel(PlatformUtilWindows.GetProcessArchitecture(processHandle, out var _));
          }
          catch (Exception)
          {
            ourLog.Trace($"Can't detect platform of process {processId}");
          }

          // amd64 and arm64 processes are enumerated in-process through CorDebugFactory. Any other
          // detected architecture is delegated to the caller's enumerator, which receives the pid.
          if (processPlatform == PlatformArchitecture.Windows_amd64 ||
              processPlatform == PlatformArchitecture.Windows_arm64)
          {
            try
            {
              var versions = CorDebugFactory.GetProcessLoadedRuntimeVersions(processHandle, (uint) processId);
              ourLog.Trace($"For pid {processId} found runtime versions: {string.Join(", ", versions)}");
              runtimes.AddRange(versions.Select(version => new DesktopClrRuntime(version)));
            }
            catch (Exception)
            {
              ourLog.Trace($"Can't detect runtimes of process {processId}");
            }
          }
          else if(processPlatform != PlatformArchitecture.NotSet)
          {
            try
            {
              var versions = alternativeRuntimesEnumerator(processId);
              runtimes.AddRange(versions.Select(version => new DesktopClrRuntime(version)));
            }
            catch (Exception e)
            {
              ourLog.Warn(e, $"Can't detect runtimes of process {processId} via alternative enumerator");
            }
          }
          else
            ourLog.Verbose("Ignoring CLRs enumeration for process with unknown platform kind");

          // The pipe-based CoreCLR entry is added next to any desktop runtimes found above.
          if (hasEventPipe)
            runtimes.Add(new GenericCoreClrRuntime());

          // The name, path and command-line heuristics run only when no runtime was found, so a
          // process gets at most one heuristic entry.
          if (runtimes.Count == 0)
          {
            // Here the executable path comes from the main module name read through the
            // already-open handle, in place of a file-system lookup.
            if (IsGenericCoreClrProcess(process, _ => ProcessEx.TryGetMainModuleName(processHandle)))
            {
              runtimes.Add(new GenericCoreClrRuntime());
            }
            else if (IsUwpApp(commandLine)) // For UWP Apps, we can't just check the "IsGenericCoreClrProcess" method
            {
              // We can't check the App Container because that throws an UnauthorizedAccessException
              // https://devblogs.microsoft.com/oldnewthing/20200531-00/?p=103800
              runtimes.Add(new UwpCoreClrRuntime());
            }
          }

          // The user is resolved while the handle is still open, because the finally block closes
          // it.
          var user = GetProcessUser(processHandle);
          return new WindowsProcessInfo(process.MainWindowTitle, user, processPlatform,
            commandLine, runtimes, processId, process.ProcessName, parentPid);
        }

        return new InaccessibleProcessInfo(processId, process.ProcessName, parentPid);
      }
      finally
      {
        // Closing in finally releases the handle on every return path and on exceptions.
        if (processHandle != null)
          Kernel32Dll.CloseHandle(processHandle);
      }
    }

    private static bool IsUwpApp(string commandLine)
    {
      // A command line containing "-ServerName:" is treated as a UWP app.
      return commandLine.Contains("-ServerName:");
    }

    private static unsafe string GetProcessUser(void* hProcess)
    {
      void* hToken = null;
      try
      {
        // The result of OpenProcessToken isn't checked. If no token is obtained, the
        // WindowsIdentity constructor throws and the catch returns an empty user name.
        Advapi32Dll.OpenProcessToken(hProcess, (uint) TokenAccessLevels.Query, &hToken);
        var user = new WindowsIdentity((IntPtr) hToken);
        return user.Name;
      }
      catch (Exception e)
      {
        ourLog.Trace($"Failed to get the user of process. {e.Message}");
        return "";
      }
      finally
      {
        if (hToken != null)
          Kernel32Dll.CloseHandle(hToken);
      }
    }

    private static HashSet<int> GetDotNetProcessesFromDiagnosticPipes_Windows()
    {
      // DoCalculation runs the scan under the given name in the log.
      return ourLog.DoCalculation("GetDotNetProcessesFromDiagnosticPipes", () =>
      {
        try
        {
          var dotnetProcesses = new HashSet<int>();
          var pipeNames = NamedPipeUtils.GetNamedPipeNames("dotnet-diagnostic-*");
          foreach (var pipeName in pipeNames)
          {
            // Splitting into at most three parts turns "dotnet-diagnostic-1234" into "1234".
            // "dotnet-diagnostic-1234-5678" leaves "1234-5678", which NumberStyles.None rejects,
            // so that pipe is skipped, as are signs and whitespace.
            var segments = pipeName.Split(new[] {'-'}, 3);
            if (segments.Length >= 3 && int.TryParse(segments[2], System.Globalization.NumberStyles.None,
                  System.Globalization.CultureInfo.InvariantCulture, out var pid))
            {
              dotnetProcesses.Add(pid);
            }
          }

          // This count covers all matching pipes, including any whose pid could not be parsed.
          ourLog.Info($"{pipeNames.Count} diagnostic pipes found");
          return dotnetProcesses;
        }
        catch (Exception e)
        {
          ourLog.Error(e, "Couldn't collect possible .NET processes from diagnostic pipes");
          return new HashSet<int>();
        }
      });
    }

    private static Dictionary<int, Tuple<int, string>> GetCmdLineForAllProcesses_Unix()
    {
      using var cookie = ourLog.StopwatchCookie("GetCmdLineForAllProcesses_MacOs");
      try
      {
        var builder = new StringBuilder();
        // ps ax -o pid,ppid,args prints one header line and then one line per process, with the
        // pid, parent pid and full arguments.
        var startInfo = new InvokeChildProcess.StartInfo(FileSystemPath.CreateByCanonicalPath(Path.GetFullPath("/bin/ps")))
        {
          Arguments = new CommandLineBuilderJet()
            .AppendParameterWithQuoting("ax")
            .AppendParameterWithQuoting("-o")
            .AppendParameterWithQuoting("pid,ppid,args"),
          Timeout = TimeSpan.FromSeconds(1),
          Pipe = InvokeChildProcess.PipeStreams.Custom((chunk, _, logger) => { builder.Append(chunk + "\n"); })
        };
        var task = InvokeChildProcess.InvokeCore(Lifetime.Eternal, startInfo);
        task.Wait();
        var lines = builder.ToString().SplitByNewLine();
        var result = new Dictionary<int, Tuple<int, string>>();
        // Index 0 is the column header and is skipped.
        for (var i = 1; i < lines.Length; i++) // skip the header line
        {
          // Padded columns produce empty tokens when split on single spaces. "  123     1
          // /sbin/init -x" gives pid 123, then empty tokens that are skipped, ppid 1 and args
          // "/sbin/init -x".
          var tokens = lines[i].Trim().Split(' ');
          if (tokens.IsEmpty())
            continue;
          if (!int.TryParse(tokens[0], out var pid))
            continue;
          var index = 1;
          for (; index < tokens.Length && tokens[index].IsEmpty(); index++)
          {
          }

          if (index >= tokens.Length)
          {
            // A line with only a pid gets parent -1 and an empty command line.
            result[pid] = Tuple.Create(-1, string.Intern(""));
            continue;
          }

          // A ppid that doesn't parse becomes -1, and the remaining tokens are still kept as args.
          if (!int.TryParse(tokens[index], out var ppid))
            ppid = -1;
          var args = string.Join(" ", tokens.Skip(index + 1));
          result[pid] = Tuple.Create(ppid, args);
        }

        return result;
      }
      catch (Exception e)
      {
        ourLog.Warn(e, "Failed to get command line of processes");
        // Any failure, including a failed wait, gives an empty map, so all parents resolve to -1.
        return new Dictionary<int, Tuple<int, string>>();
      }
    }

    private static Dictionary<int, Tuple<int, string>> GetCmdLineForAllProcesses_Windows()
    {
      var result = new Dictionary<int, Tuple<int, string>>();
      using var managementSearcher =
        new ManagementObjectSearcher(
          "SELECT ProcessId, ParentProcessId, CommandLine FROM Win32_Process");
      using var managementObjectCollection = managementSearcher.Get();

      foreach (var managementObject in managementObjectCollection.Cast<ManagementBaseObject>())
      {
        try
        {
          // WMI returns these ids boxed as uint, so they are unboxed as uint before the cast to
          // int.
          var processId = (int) (uint) managementObject["ProcessId"];
          var parentProcessId = (int) (uint) managementObject["ParentProcessId"];
          // CommandLine can be null, for example for processes the query can't read;
          // GetWindowsProcessInfo replaces null with "".
          var commandLine = (string) managementObject["CommandLine"];

          result[processId] = Tuple.Create(parentProcessId, commandLine);
        }
        catch (Exception e)
        {
          // A row that fails conversion is logged and skipped, leaving that pid out of the map.
          ourLog.Warn(e);
        }
      }

      return result;
    }
  }
}
