/*
 * Defines the outcome codes of starting a session and the record kept for a started one. That
 * record holds its id, an optional inter-process handle, a nullable detach event name, the
 * collector arguments and a statistics id.
 */
using DPA.Core.Model.Id;
using JetBrains.Annotations;

namespace DPA.Core.Assembler
{
    public enum SessionStartStatus
    {
        Successful,
        ProcessFiltered,
        NoEtwHost,
        Cancelled,
        UnderDpa,
        NothingToMonitor,
        UnknownError
    }

    public struct StartedSessionInfo {
      public SessionId SessionId;
      public InterProcessHandle? Handle;

      [CanBeNull]
      public string DetachEventName;

      public global::JetBrains.Rider.Model.CollectorSessionArgs CollectorSessionArgs;
      public int StatisticsActivityId;
    }
}
