/*
 * Keeps one collector controller alive for as long as the lifetime passed to the constructor, and
 * forwards process, cancel and CLR session requests to it. Each lifetime it creates, for the
 * controller, a process session or a CLR session, is ended by a termination posted through
 * ScheduleWithGlobalLifetime on the task scheduler rather than inline. The constructor must run
 * its bracket before the other methods are called, because they all use the controller it assigns.
 * The CLR session request runs as a scheduled task and reports success as a bool instead of
 * throwing.
 */
using System;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Session;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Processing.Impl
{
  public class DataGatheringController : IDataGatheringController
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DataGatheringController>();

    [NotNull]
    private readonly ITaskScheduler myTaskScheduler;

    /// <summary>
    /// Assigned only by the opening action of the constructor's bracket; every public method
    /// dereferences it without a null check.
    /// </summary>
    private ICollectorController myCollectorController;

    public DataGatheringController(Lifetime lifetime,
      [NotNull] ITaskScheduler taskScheduler,
      CollectorControllerMode collectorMode,
      [NotNull] ILogsCollector logsCollector)
    {
      if (logsCollector == null) throw new ArgumentNullException("logsCollector");
      myTaskScheduler = taskScheduler ?? throw new ArgumentNullException("taskScheduler");

      // The controller gets its own LifetimeDefinition instead of the outer lifetime, so that its
      // termination can be moved onto the scheduler in the closing action.
      lifetime.Bracket(
        () =>
        {
          var controllerLifetimeDefinition = new LifetimeDefinition();

          ourLogger.Verbose("Creating ICollectorController");

          myCollectorController = CollectorControllerUtil
            .CreateCollectorController(controllerLifetimeDefinition.Lifetime, collectorMode, logsCollector);

          return controllerLifetimeDefinition;
        },
        controllerLifetimeDefinition =>
        {
          // Wait blocks termination of the outer lifetime until the scheduled termination of the
          // controller's lifetime has finished.
          taskScheduler.ScheduleWithGlobalLifetime(_ => { controllerLifetimeDefinition.Terminate(); }).Wait();
        });
    }

    public void CreateProcessSession(
      Lifetime lifetime,
      SafeFileHandle streamingHandle)
    {
      // The session lifetime is separate from the caller's lifetime so that, when the caller's
      // lifetime ends, the session is ended on the scheduler.
      LifetimeDefinition processSessionLifetimeDefinition = new LifetimeDefinition();
      lifetime.OnTermination(() =>
      {
        // Unlike the constructor's closing action, this scheduled termination is not awaited.
        myTaskScheduler.ScheduleWithGlobalLifetime(_ => { processSessionLifetimeDefinition.Terminate(); });
      });

      myCollectorController.CreateProcessSession(processSessionLifetimeDefinition.Lifetime,
        streamingHandle);
    }

    public void WriteCancelHeader(int errorCode, int processId,
      InterProcessHandle streamingHandle, bool withRundown)
    {
      // The InterProcessHandle is passed on as its owner process id and raw handle.
      myCollectorController.WriteCancelHeader(errorCode, processId, streamingHandle.OwnerPid,
        streamingHandle.Handle, withRundown);
    }

    public Task<bool> CreateClrSessionForProcessAsync(
      Lifetime processLifetime,
      IProperty<bool> processTerminating,
      DataCollector.CollectFlags flags,
      int processId,
      InterProcessHandle streamingHandle, bool withRundown,
      string processExePathForLogging = null)
    {
      // Ties the scheduled work to the process lifetime and names it after this method.
      AsyncLifetime asyncLifetime = new AsyncLifetime(processLifetime,
        $"{nameof(CreateClrSessionForProcessAsync)}");

      return myTaskScheduler.Schedule(asyncLifetime, token =>
      {
        try
        {
          // result.Succeed is what the task returns, so a bracket that does not succeed yields
          // false.
          var result = asyncLifetime.Instance.TryBracket(() =>
            {
              LifetimeDefinition etwSessionLifetimeDefinition
                = Lifetime.Define("ClrSessionForProcess termination lifetime");
              myCollectorController.CreateClrSession(etwSessionLifetimeDefinition.Lifetime,
                processTerminating, flags, processId, streamingHandle,
                withRundown);
              return etwSessionLifetimeDefinition;
            },
            etwSessionLifetimeDefinition =>
            {
              // The closing action only posts the termination of the ETW session lifetime to the
              // scheduler and does not wait for it.
              myTaskScheduler.ScheduleWithGlobalLifetime(
                _ => { etwSessionLifetimeDefinition.Terminate(); });
            });

          return result.Succeed;
        }
        catch (Exception e)
        {
          // Any exception is logged and turned into false, so the returned task carries a result
          // instead of the exception.
          ourLogger.LogExceptionSilently(e);
          return false;
        }
      });
    }
  }
}
