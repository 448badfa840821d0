/*
 * Tracks whether the collector host is available and publishes it as a bool data provider. In
 * EventPipe mode the check reports running without asking anything; otherwise it queries the
 * elevation API through the logger's Catch wrapper. RunEtwHost calls the injected launch action,
 * logs any failure, then refreshes the state. ScheduleStatusUpdates queues rechecks at 10, 30, 60
 * and 300 seconds, all bound to the lifetime.
 */
using System;
using System.IO.Pipes;
using DPA.Core.Assembler;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataCollector.Etw
{
  [UsedImplicitly]
  public class EtwCollectorStatus : IEtwCollectorStatus
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EtwCollectorStatus>();

    [NotNull] private readonly Lifetime myLifetime;
    [NotNull] private readonly IShellLocks myShellLocks;
    
    [NotNull] private readonly Action myRunEtwHost;
    [NotNull] private readonly ICollectorControllerMode myControllerMode;

    [NotNull] private readonly IDataController<bool> myHostIsRunning;

    public IDataProvider<bool> HostIsRunning => myHostIsRunning;

    public EtwCollectorStatus(
      Lifetime lifetime,
      IShellLocks shellLocks,
      [NotNull] Action runEtwHost,
      [NotNull] ICollectorControllerMode controllerMode)
    {
      myLifetime = lifetime;
      myShellLocks = shellLocks;
      myRunEtwHost = runEtwHost;
      myControllerMode = controllerMode ?? throw new ArgumentNullException(nameof(controllerMode));

      var isRunning = CheckIsRunning();
      ourLogger.Verbose($"{nameof(EtwCollectorStatus)} initial state {nameof(HostIsRunning)}: {isRunning}");
      // The initial value is computed in the constructor, so the provider holds a real state
      // before anyone subscribes.
      myHostIsRunning = DataProviders.Create(isRunning);
    }

    private static bool IsCompatibleElevationHostRunning()
    {
      return ourLogger.Catch(() => ProcessElevatorApi.IsCompatibleElevationHostRunning());
    }
    
    private bool CheckIsRunning()
    {
      // Short-circuits, so EventPipe mode never calls the elevation API.
      return myControllerMode.Mode == CollectorControllerMode.EventPipe
             || IsCompatibleElevationHostRunning();
    }
    
    public void RunEtwHost()
    {
      try
      {
        myRunEtwHost();
      }
      catch (ProcessElevatorApi.CancelledByUserException e)
      {
        // A user cancelling elevation is logged only at trace level as an outside cause.
        ourLogger.LogException(LoggingLevel.TRACE, e, ExceptionOrigin.OuterWorld, "CancelledByUser");
      }
      catch (Exception e)
      {
        ourLogger.LogException(e);
      }
      // Runs after success and after every caught failure, so the provider reflects whatever state
      // the launch attempt left.
      UpdateIsRunning();
    }

    public void UpdateIsRunning()
    {
      var isRunning = CheckIsRunning();
      ourLogger.Verbose($"{nameof(UpdateIsRunning)}: {isRunning}");
      myHostIsRunning.Value = isRunning;
    }

    public void ScheduleStatusUpdates()
    {
      UpdateAfter(TimeSpan.FromSeconds(10));
      UpdateAfter(TimeSpan.FromSeconds(30));
      UpdateAfter(TimeSpan.FromSeconds(60));
      UpdateAfter(TimeSpan.FromSeconds(300));
    }

    private void UpdateAfter(TimeSpan fromSeconds)
    {
      // Seconds is the seconds component of the span, not its total. The 10 and 30 second updates
      // get names ending 10sec and 30sec, while 60 and 300 seconds both end in 0sec.
      myShellLocks.TimedActions.Queue(myLifetime, "CheckIfETWServiceIsRunning" + fromSeconds.Seconds + "sec", UpdateIsRunning, fromSeconds);
    }
  }
}
