/*
 * Declares asynchronous operations to start a monitoring session for a process, either suspended
 * or normal, to detach a session and to stop monitoring. Two views of the live session list and
 * the active subscription count go with it: a writable one for the controller side and a read-only
 * facade for consumers.
 */
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface ISessionsController
  {
    Task<SuspendedRunSessionStartResult> StartSuspendedRunSessionAsync(
      ProcessInfo processInfo, CollectFlags flags, bool attachChildren, bool createDetacher,
      ISessionStatistics sessionStatistics);

    Task<SessionStartResult> StartSessionAsync(ProcessInfo processInfo, CollectFlags flags,
      SessionStartOptions sessionStartOptions, [CanBeNull] MonitoringProcessFilter rootProcessFilter,
      ISessionStatistics sessionStatistics);

    Task DetachSessionAsync([CanBeNull] SessionId sessionId, bool processTerminating);
    Task StopMonitoringAsync();
  }
  
  public interface ISessionsControllerEvents
  {
    ICollectionEvents<ISession> Sessions { get; }
    IAsyncDataController<int> ActiveSubscriptionsCount { get; }
  }

  /// <summary>
  /// Exposes the same data as ISessionsControllerEvents, but with read-only collection and provider
  /// types.
  /// </summary>
  public interface ISessionsControllerFacade
  {
    IReadonlyCollectionEvents<ISession> Sessions { get; }
    IAsyncDataProvider<int> ActiveSubscriptionsCount { get; }
  }
}
