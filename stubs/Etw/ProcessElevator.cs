// Stand-in for the ETW collector's elevation host API (JetBrains.Etw): the host is a process that
// runs collectors with administrator rights; it is running when a process of its name is. The
// collectors it runs are the stand-in of Collector.cs, in this process.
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

    /// <summary>Runs a collector (Collector.cs) serving the controller on the named pipe.</summary>
    public static void RunCollector(string pipeName) => Collector.Run(pipeName);

    /// <summary>What the collectors logged.</summary>
    public static string GetCollectorLog(int? collectorPid) => Collector.Log;

    /// <summary>The user declined the elevation prompt.</summary>
    public class CancelledByUserException : Exception
    {
      public CancelledByUserException() : base("Elevation cancelled by the user") { }
    }
  }
}
