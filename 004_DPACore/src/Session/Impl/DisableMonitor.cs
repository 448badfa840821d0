/*
 * Watches a named OS event, built from the profiled process's id and start time, that is set to
 * ask for DPA to be switched off. If the event already exists when the constructor tries to create
 * it, DPA counts as disabled at once. Otherwise a task completes when the event is set: on Windows
 * through a wait handle, elsewhere by polling every 500 ms. TryRaise then fires
 * DpaDisableRequested once a request is seen and, when the session header says rundown is in use,
 * the rundown has also finished.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Processing.Impl;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Threading;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class DisableMonitor : IDisableMonitor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DisableMonitor>();

    public DisableMonitor(Lifetime lifetime, ProcessInfo processInfo, [CanBeNull] IClrDataProvider clrDataProvider)
    {
      // Without both process id and start time no event name can be built, so IsDpaDisabled stays
      // false and DpaDisableRequested stays null.
      if (!processInfo.ProcessId.HasValue)
      {
        ourLogger.Info($"Dpa profiler monitoring for process:{processInfo.ExePath}");
        return;
      }

      if (!processInfo.ProcessStartTime.HasValue)
      {
        ourLogger.Info($"Dpa profiler monitoring for process pid:{processInfo.ProcessId}");
        return;
      }

      myEventName = DpaModeDetector.GetDpaDisableEventName(processInfo.ProcessId.Value, processInfo.ProcessStartTime.Value);
      // Child lifetime that owns the event; it is terminated when streaming finishes, which ends
      // the wait and closes the handle.
      var eventLifetimeDefinition = Lifetime.Define(lifetime, "JBDpa event");

      // False here means the event already existed, so this process is treated as disabled; the
      // signal is still created, but nothing in this class fires it.
      if (!EventTaskFactory.TryCreateMonitoringTask(myEventName, eventLifetimeDefinition.Lifetime, out var task))
      {
        ourLogger.Info($"Dpa disabled: {myEventName}");
        IsDpaDisabled = true;
        DpaDisableRequested = new SimpleSignal(lifetime, myEventName);
        return;
      }

      ourLogger.Verbose($"Dpa enabled: {myEventName}");
      if (clrDataProvider is not null)
        clrDataProvider.RundownFinished.Advise(lifetime, _ =>
        {
          myRundownFinished = true;
          TryRaise();
        });

      if (clrDataProvider is not null)
        clrDataProvider.StreamingFinished.Advise(lifetime, _ => eventLifetimeDefinition.Terminate());

      if (clrDataProvider is not null)
        clrDataProvider.SessionHeader.Advise(lifetime, header =>
       {
         // Until a header arrives, no rundown wait is assumed, so a request seen first fires the
         // signal immediately.
         myRundownWaitRequired = header.WithRundown;

         TryRaise();
       });


      // Cancelled and faulted tasks are ignored; only a task that runs to completion counts as a
      // disable request.
      task.ContinueWith(f =>
      {
        if (f.IsCanceled || f.IsFaulted)
          return;

        ourLogger.Info($"Dpa disable requested: {myEventName}");
        myDisableRequested = true;
        TryRaise();
      });

      DpaDisableRequested = new SimpleSignal(lifetime, myEventName);
    }


    /// <summary>
    /// Can be called from the event task or from provider callbacks. The signal fires at most once
    /// because it is cleared after firing. IsDpaDisabled is set only once a disable was requested.
    /// </summary>
    private void TryRaise()
    {
      if (myDisableRequested)
      {
        IsDpaDisabled = true;
        if(myRundownWaitRequired)
        {
          if(myRundownFinished)
          {
            if (DpaDisableRequested is not null)
            {
              ourLogger.Info($"Dpa disable raised: {myEventName}");
              DpaDisableRequested.Fire();
              DpaDisableRequested = null;
            }
          }
        }
        else
        {
          if (DpaDisableRequested is not null)
          {
            ourLogger.Info($"Dpa disable raised: {myEventName}");
            DpaDisableRequested.Fire();
            DpaDisableRequested = null;
          }
        }
      }
    }

    public bool IsDpaDisabled { get; private set; }
    public ISimpleSignal DpaDisableRequested { get; private set; }

    /// <summary>
    /// Written from the event task and from provider callbacks that may run on other threads, hence
    /// volatile.
    /// </summary>
    private volatile bool myDisableRequested;
    private volatile bool myRundownFinished;
    private volatile bool myRundownWaitRequired;

    private readonly string myEventName;

    internal static class EventTaskFactory
    {
      public static bool TryCreateMonitoringTask(string name, Lifetime lifetime, out Task task)
      {
        if (!PlatformUtil.IsRunningUnderWindows)
          return TryCreateLinuxMonitoringTask(name, lifetime, out task);

        return TryCreateWindowsMonitoringTask(name, lifetime, out task);
      }


      private static bool TryCreateWindowsMonitoringTask(string name, Lifetime lifetime, out Task task)
      {
        ourLogger.Verbose($"Creating event with name: {name}");
        // Manual-reset and initially unset; createdNew reports whether this call made the event or
        // opened one already present.
        var profilingEvent = new EventWaitHandle(false, EventResetMode.ManualReset, name, out bool createdNew);
        if (!createdNew)
        {
          ourLogger.Info($"Event with name: {name} already exist");

          profilingEvent.Close();
          task = null;
          return false;
        }

        // Passes no timeout, and the wait is tied to the lifetime's cancellation token; the
        // termination callback closes the handle.
        task = profilingEvent.ToTask(default(TimeSpan?), lifetime.ToCancellationToken());
        lifetime.OnTermination(() => profilingEvent.Close());
        return true;
      }


      private static bool TryCreateLinuxMonitoringTask(string name, Lifetime lifetime, out Task task)
      {
        ourLogger.Verbose($"Creating event with name: {name}");
        var profilingEvent = UnixEventWaitHandle.Create(false, EventResetMode.ManualReset, name, out bool createdNew);
        if (!createdNew)
        {
          ourLogger.Info($"Event with name: {name} already exist");

          profilingEvent.Close();
          task = null;
          return false;
        }

        task = ToTask(lifetime, profilingEvent, name);
        lifetime.OnTermination(() => profilingEvent.Close());
        return true;
      }


      /// <summary>
      /// Polls the handle every 500 ms with a zero-timeout WaitOne; a terminated lifetime cancels
      /// the delay or fails the execution check, and either ends the loop.
      /// </summary>
      private static async Task ToTask(Lifetime lifetime, UnixEventWaitHandle unixEventWaitHandle, string name)
      {
        while (true)
        {
          await Task.Delay(TimeSpan.FromMilliseconds(500), lifetime.ToCancellationToken()).ConfigureAwait(false);
          ourLogger.Verbose($"Check event, name: {name}");
          // The check runs only while the lifetime is still alive; otherwise the loop stops before
          // the handle is read.
          using var execution = lifetime.UsingExecuteIfAlive();
          if (!execution.Succeed)
            break;
          if (unixEventWaitHandle.WaitOne(0))
          {
            ourLogger.Verbose($"Event is set, name: {name}");
            break;
          }

          if (!lifetime.IsAlive)
            break;
        }

        unixEventWaitHandle.Close();
      }
    }
  }
}
