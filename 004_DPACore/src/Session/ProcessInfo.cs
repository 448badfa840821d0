/*
 * Holds an executable path together with an optional process id and start time, all fixed at
 * construction: the one-argument constructor leaves both id and start time null, and the
 * two-argument one leaves the start time null.
 */
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Session
{
  public class ProcessInfo
  {
    private readonly int? myProcessId;

    public ProcessInfo(string exePath) {
      ExePath = exePath;
      myProcessId = null;
    }

    public ProcessInfo(string exePath, int? processId) {
      ExePath = exePath;
      myProcessId = processId;
    }

    public ProcessInfo(string exePath, int? processId, System.DateTime? processStartTime) : this(exePath, processId) {
      ProcessStartTime = processStartTime;
    }

    public int? ProcessId => myProcessId;

    public string ExePath { get; }

    /// <summary>
    /// Null when unknown; together with the id it names the process uniquely.
    /// </summary>
    public System.DateTime? ProcessStartTime { get; }

    public override string ToString() {
      // Formats as the id followed by the path in parentheses, e.g. id 1234 and path app.exe give
      // "1234 (app.exe)"; a null id interpolates as empty, so the text then starts with a space.
      return $"{ProcessId} ({ExePath})";
    }
  }
}
