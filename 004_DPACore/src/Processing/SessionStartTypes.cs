using System;
using DPA.Core.Assembler;
using DPA.Core.Model.Id;
using DPA.Core.Processing.Impl.ProcessTree;

namespace DPA.Core.Processing
{
  public class SessionStartOptions
  {
    public bool WithRundown { get; set; }
    public bool AttachChildren { get; set; }
    /// <summary>
    /// The root gets an empty session, only its children are analysed.
    /// </summary>
    public bool OnlyChildren { get; set; }
  }

  /// <summary>
  /// Picks the process to analyse among the children of the one started.
  /// </summary>
  public class MonitoringProcessFilter
  {
    private readonly Func<MonitoringProcessInfo, bool> myIsValidProcess;

    public MonitoringProcessFilter(Func<MonitoringProcessInfo, bool> isValidProcess) => myIsValidProcess = isValidProcess;

    public bool IsValidProcess(MonitoringProcessInfo info) => myIsValidProcess(info);
  }

  public class SessionStartResult
  {
    public SessionStartResult(SessionId sessionId)
    {
      SessionId = sessionId;
      Status = SessionStartStatus.Successful;
    }

    public SessionStartResult(SessionStartStatus status) => Status = status;

    /// <summary>
    /// Null unless the status is Successful.
    /// </summary>
    public SessionId? SessionId { get; }
    public SessionStartStatus Status { get; }
  }

  public class SuspendedRunSessionStartResult
  {
    public SuspendedRunSessionStartResult(StartedSessionInfo startedSessionInfo)
    {
      StartedSessionInfo = startedSessionInfo;
      Status = SessionStartStatus.Successful;
    }

    public SuspendedRunSessionStartResult(SessionStartStatus status) => Status = status;

    public StartedSessionInfo? StartedSessionInfo { get; }
    public SessionStartStatus Status { get; }
  }
}
