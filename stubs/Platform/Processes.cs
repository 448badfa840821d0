// Stand-in for the platform's process and OS helpers (JetBrains.Util: running platform, child
// processes, command lines, named pipes, JetBrains.Util.Utils.ProcessEx; JetBrains.Interop.WinApi: the Win32 calls) and the
// structured logger helpers (JetBrains.Util.Logging.LoggerStructuredEx).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;

namespace JetBrains.Util
{
  public static class HabitatDetector
  {
    public enum JetPlatform { Unknown, Windows, MacOsX, Linux }
  }

  public static class PlatformUtil
  {
    /// <summary>The platforms under the names older callers use.</summary>
    public static class Platform
    {
      public const HabitatDetector.JetPlatform Unknown = HabitatDetector.JetPlatform.Unknown, Windows = HabitatDetector.JetPlatform.Windows,
        MacOsX = HabitatDetector.JetPlatform.MacOsX, Linux = HabitatDetector.JetPlatform.Linux, Unix = Linux;
    }

    public static bool IsRunningUnderWindows => RuntimePlatform == Platform.Windows;

    public static HabitatDetector.JetPlatform RuntimePlatform =>
      RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Platform.Windows :
      RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? Platform.MacOsX :
      RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? Platform.Linux : Platform.Unknown;
  }

  public static class PlatformUtilWindows
  {
    /// <summary>The architecture a process runs as, from IsWow64Process2 (Windows 10 and later).</summary>
    public static unsafe Architecture GetProcessArchitecture(void* processHandle, out bool isWow64)
    {
      if (Kernel32Dll.IsWow64Process2(processHandle, out var processMachine, out var nativeMachine) == 0)
        throw new System.ComponentModel.Win32Exception();
      isWow64 = processMachine != 0;
      switch (isWow64 ? processMachine : nativeMachine)
      {
        case 0x014c: return Architecture.X86;
        case 0x8664: return Architecture.X64;
        case 0x01c4: return Architecture.Arm;
        case 0xaa64: return Architecture.Arm64;
        default: throw new NotSupportedException($"Unknown machine type {processMachine:X}/{nativeMachine:X}");
      }
    }
  }

  public class CommandLineBuilderJet
  {
    private readonly List<string> myParameters = new List<string>();

    public CommandLineBuilderJet AppendParameterWithQuoting(string parameter)
    {
      myParameters.Add(parameter.Length > 0 && parameter.IndexOfAny(new[] {' ', '\t', '"'}) < 0
        ? parameter
        : "\"" + parameter.Replace("\"", "\\\"") + "\"");
      return this;
    }

    public override string ToString() => string.Join(" ", myParameters);
  }

  public static class InvokeChildProcess
  {
    public class StartInfo
    {
      public StartInfo(FileSystemPath executable) { Executable = executable; }

      public FileSystemPath Executable { get; }
      public CommandLineBuilderJet Arguments { get; set; }
      public TimeSpan Timeout { get; set; } = System.Threading.Timeout.InfiniteTimeSpan;
      public PipeStreams Pipe { get; set; }
    }

    public enum StreamKind { StandardOutput, StandardError }

    /// <summary>Where the child's output lines go.</summary>
    public class PipeStreams
    {
      private readonly Action<string, StreamKind, ILogger> myOnLine;
      private PipeStreams(Action<string, StreamKind, ILogger> onLine) { myOnLine = onLine; }

      public static PipeStreams Custom(Action<string, StreamKind, ILogger> onLine) => new PipeStreams(onLine);

      internal void Line(string line, StreamKind kind, ILogger logger) => myOnLine(line, kind, logger);
    }

    private static readonly ILogger ourLogger = Logging.Logger.GetLogger(typeof(InvokeChildProcess));

    /// <summary>
    /// Runs the child to its end and gives its exit code; the child is killed and the task fails with
    /// TimeoutException past the timeout, or with OperationCanceledException when the lifetime ends.
    /// </summary>
    public static Task<int> InvokeCore(Lifetime lifetime, StartInfo startInfo)
    {
      return Task.Run(() =>
      {
        using var process = new Process
        {
          StartInfo = new ProcessStartInfo(startInfo.Executable.FullPath, startInfo.Arguments?.ToString() ?? "")
          {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
          }
        };
        process.OutputDataReceived += (_, e) => { if (e.Data != null) startInfo.Pipe?.Line(e.Data, StreamKind.StandardOutput, ourLogger); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) startInfo.Pipe?.Line(e.Data, StreamKind.StandardError, ourLogger); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        using (lifetime.ToCancellationToken().Register(() => Kill(process)))
        {
          if (!process.WaitForExit((int) Math.Min(int.MaxValue, startInfo.Timeout.TotalMilliseconds)))
          {
            Kill(process);
            throw new TimeoutException($"{startInfo.Executable} did not exit in {startInfo.Timeout}");
          }
          process.WaitForExit();
        }
        lifetime.ThrowIfNotAlive();
        return process.ExitCode;
      });
    }

    private static void Kill(Process process)
    {
      try { process.Kill(); } catch (InvalidOperationException) { }
    }
  }
}

namespace JetBrains.Util.Utils
{
  public static class ProcessEx
  {
    /// <summary>The full path of the process image, or null when it cannot be read.</summary>
    public static unsafe string TryGetMainModuleName(void* processHandle)
    {
      var buffer = new StringBuilder(1024);
      var size = buffer.Capacity;
      return Kernel32Dll.QueryFullProcessImageNameW(processHandle, 0, buffer, ref size) != 0 ? buffer.ToString(0, size) : null;
    }
  }
}

namespace JetBrains.Util.NamedPipes
{
  public static class NamedPipeUtils
  {
    /// <summary>Names of the named pipes matching a wildcard pattern (Windows only).</summary>
    public static IList<string> GetNamedPipeNames(string pattern) =>
      Directory.GetFiles(@"\\.\pipe\", pattern).Select(Path.GetFileName).ToList();
  }
}

namespace JetBrains.Util.Logging
{
  public static class LoggerStructuredEx
  {
    public static void Warn(this ILogger logger, string message, Exception exception) => logger.Log(Diagnostics.LoggingLevel.WARN, message, exception);
    public static void Trace(this ILogger logger, string message, Exception exception) => logger.Log(Diagnostics.LoggingLevel.TRACE, message, exception);

    /// <summary>Logs at TRACE how long the scope took, when disposed.</summary>
    public static IDisposable StopwatchCookie(this ILogger logger, string name) => Diagnostics.LogEx.PerformanceCookie(logger, name);

    public static T DoCalculation<T>(this ILogger logger, string name, Func<T> calculation)
    {
      using (logger.StopwatchCookie(name))
        return calculation();
    }
  }
}

namespace JetBrains.Interop.WinApi
{
  public static unsafe class Kernel32Dll
  {
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern void* OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern int CloseHandle(void* handle);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern int IsWow64Process2(void* process, out ushort processMachine, out ushort nativeMachine);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern int QueryFullProcessImageNameW(void* process, uint flags, StringBuilder exeName, ref int size);
  }

  public static unsafe class Advapi32Dll
  {
    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern int OpenProcessToken(void* process, uint desiredAccess, void** tokenHandle);
  }
}
