using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace JetBrains.Rider.Backend.MsClrProcessEnumerator.Worker
{
  public static class Program
  {
    /// <summary>
    /// Prints one line per running process. A process that exits during the scan has no info left
    /// after Refresh and is skipped. No alternative runtime enumerator runs beside this worker.
    /// </summary>
    public static void Main()
    {
      var userDataHolder = ProcessInfoUtil.InitUserDataHolder();
      foreach (var process in Process.GetProcesses())
      {
        process.Refresh();
        var info = ProcessInfoUtil.GetProcessInfo(process, userDataHolder, _ => new List<string>());
        if (info != null)
          Console.WriteLine(info);
      }
    }
  }
}
