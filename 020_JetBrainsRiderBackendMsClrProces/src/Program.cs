using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using JetBrains.Rider.Model.debuggerHelper;

namespace JetBrains.Rider.Backend.MsClrProcessEnumerator.Worker
{
  public static class Program
  {
    /// <summary>
    /// Prints one line per running process. A process that exits during the scan has no info left
    /// after Refresh and is skipped. No alternative runtime enumerator runs beside this worker.
    /// Outside Windows the info carries no architecture, so it is read from the executable's header.
    /// </summary>
    public static void Main()
    {
      var userDataHolder = ProcessInfoUtil.InitUserDataHolder();
      foreach (var process in Process.GetProcesses())
      {
        process.Refresh();
        var info = ProcessInfoUtil.GetProcessInfo(process, userDataHolder, _ => new List<string>());
        if (info != null)
          Console.WriteLine(info is WindowsProcessInfo ? info.ToString() : $"{info} architecture={GetArchitecture(process.Id)}");
      }
    }

    /// <summary>
    /// The ELF machine field (offset 18) of /proc/pid/exe; unknown when the file cannot be read, as
    /// for kernel threads, or is no ELF file.
    /// </summary>
    private static string GetArchitecture(int pid)
    {
      try
      {
        var header = new byte[20];
        using (var exe = File.OpenRead($"/proc/{pid}/exe"))
          exe.ReadExactly(header);
        if (header[0] != 0x7F || header[1] != 'E' || header[2] != 'L' || header[3] != 'F')
          return "unknown";
        switch (BitConverter.ToUInt16(header, 18))
        {
          case 3: return Architecture.X86.ToString();
          case 62: return Architecture.X64.ToString();
          case 40: return Architecture.Arm.ToString();
          case 183: return Architecture.Arm64.ToString();
          default: return "unknown";
        }
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return "unknown";
      }
    }
  }
}
