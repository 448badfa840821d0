/*
 * Runs the process enumerator against the live /proc file system. One test captures what Main
 * prints; the others pass child processes they start to GetProcessInfo. When the user-data holder
 * is created, relative to the child's start, decides which parent pid the test expects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using JetBrains.Rider.Backend.MsClrProcessEnumerator.Worker;
using JetBrains.Rider.Model.debuggerHelper;
using Xunit;

namespace Tests.Part020
{
  public class ProcessInfoUtilTests
  {
    /// <summary>
    /// Yields an empty list for every pid, so any runtime a result reports must come from
    /// GetProcessInfo's own checks.
    /// </summary>
    private static readonly Func<int, List<string>> ourNoRuntimes = _ => new List<string>();

    /// <summary>Starts the executable and waits until the child has become it (its command line
    /// names it), so the test does not read the forked runtime's command line.</summary>
    private static Process Start(string executable)
    {
      var process = Process.Start(new ProcessStartInfo(executable, "30") {UseShellExecute = false});
      var deadline = DateTime.UtcNow.AddSeconds(10);
      // /proc cmdline separates arguments with NUL bytes, so a prefix test on the path is enough;
      // after ten seconds the loop returns anyway.
      while (!File.ReadAllText($"/proc/{process.Id}/cmdline").StartsWith(executable) && DateTime.UtcNow < deadline)
        System.Threading.Thread.Sleep(10);
      return process;
    }

    [Fact]
    public void MainListsProcessesAndNamesItselfWithItsRuntime()
    {
      var output = new StringWriter();
      var stdout = Console.Out;
      Console.SetOut(output);
      try { Program.Main(); }
      finally { Console.SetOut(stdout); }

      using var self = Process.GetCurrentProcess();
      // stat reads "pid (name) state ppid ...", so splitting after the closing paren skips a name
      // with spaces; field 1 of the rest is the parent pid.
      var parentPid = File.ReadAllText("/proc/self/stat").Split(") ")[1].Split(' ')[1];
      Assert.Matches($"pid={self.Id} name={self.ProcessName} parentPid={parentPid} runtimes=\\[GenericCoreClrRuntime\\] commandLine=\\S+",
        output.ToString());
      // The trailing space keeps pid=12 and the like from matching.
      Assert.Contains("pid=1 ", output.ToString());
    }

    [Fact]
    public void ProcessStartedAfterTheSnapshotHasNoParentAndIsSkippedOnceExited()
    {
      var holder = ProcessInfoUtil.InitUserDataHolder();
      using var sleep = Start("/bin/sleep");

      var info = Assert.IsType<GenericProcessInfo>(ProcessInfoUtil.GetProcessInfo(sleep, holder, ourNoRuntimes));
      // The holder was made before the child started, and the expected parent is -1.
      Assert.Equal(-1, info.ParentPid);
      // NUL separators come back as spaces, one after each argument.
      Assert.Equal("/bin/sleep 30 ", info.CommandLine);
      Assert.Empty(info.Runtimes);

      sleep.Kill();
      sleep.WaitForExit();
      sleep.Refresh(); // as Main does before each process
      Assert.Null(ProcessInfoUtil.GetProcessInfo(sleep, holder, ourNoRuntimes));
    }

    [Fact]
    public void ExecutableWithDepsJsonBesideItIsCoreClr()
    {
      var directory = Directory.CreateTempSubdirectory().FullName;
      var app = Path.Combine(directory, "app");
      File.Copy("/bin/sleep", app);
      File.WriteAllText(app + ".deps.json", "{}");
      using var process = Start(app);
      try
      {
        // The holder is made after the child starts, so the parent is found, unlike the -1 case
        // above.
        var info = (GenericProcessInfo) ProcessInfoUtil.GetProcessInfo(process, ProcessInfoUtil.InitUserDataHolder(), ourNoRuntimes);
        Assert.Equal(Environment.ProcessId, info.ParentPid);
        // The deps.json beside the file alone yields this runtime, since ourNoRuntimes adds none.
        Assert.IsType<GenericCoreClrRuntime>(Assert.Single(info.Runtimes));
      }
      finally
      {
        process.Kill();
      }
    }
  }
}
