namespace DPA.Core.Processing
{
  // The options and results of ISessionsController; its implementation, an older version of the
  // session start, stays out of the build, so only the types are named here.
  public class SessionStartOptions { }

  /// <summary>
  /// Picks the process to analyse among the children of the one started.
  /// </summary>
  public class MonitoringProcessFilter { }

  public class SessionStartResult { }

  public class SuspendedRunSessionStartResult { }
}
