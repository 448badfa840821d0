// Stand-in for the native runtime debugging interface's factory (JetBrains.Debugger.CorApi.ComInterop):
// the desktop CLRs loaded in a process, found among its modules instead of through the shim.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public static class CorDebugFactory
  {
    /// <summary>Versions such as "v4.0.30319": the folder of each clr.dll or mscorwks.dll the process loaded.</summary>
    public static unsafe string[] GetProcessLoadedRuntimeVersions(void* processHandle, uint processId)
    {
      using var process = Process.GetProcessById((int) processId);
      return process.Modules.Cast<ProcessModule>()
        .Where(m => string.Equals(m.ModuleName, "clr.dll", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(m.ModuleName, "mscorwks.dll", StringComparison.OrdinalIgnoreCase))
        .Select(m => Path.GetFileName(Path.GetDirectoryName(m.FileName)))
        .Distinct().ToArray();
    }
  }
}
