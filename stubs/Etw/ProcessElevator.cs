// Stand-in for the ETW collector's elevation host API (JetBrains.Etw): the host is a process that
// runs collectors with administrator rights; it is running when a process of its name is.
using System;
using System.Diagnostics;

namespace JetBrains.Etw
{
  public static class ProcessElevatorApi
  {
    public const string HostProcessName = "JetBrains.Etw.Collector.Host";

    public static bool IsCompatibleElevationHostRunning()
    {
      var processes = Process.GetProcessesByName(HostProcessName);
      foreach (var process in processes) process.Dispose();
      return processes.Length > 0;
    }

    /// <summary>The user declined the elevation prompt.</summary>
    public class CancelledByUserException : Exception
    {
      public CancelledByUserException() : base("Elevation cancelled by the user") { }
    }
  }
}
