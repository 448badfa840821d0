/*
 * Drives a separate ETW collector process through an asynchronous protocol object. The constructor
 * starts connecting without waiting and ties StopAsync to the controller lifetime. Every collector
 * call passes through DoCommandAsync, which checks that the protocol exists and is available, logs
 * collector errors and asks the host to gather the collector's logs. Each session that is started
 * registers a stop command on its own lifetime. StopAsync clears the shared protocol field first,
 * so any command issued afterwards sees a stopped collector.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Win32.SafeHandles;

#nullable enable

namespace DPA.Core.DataCollector.Etw
{
  public partial class AsyncEtwCollectorController : IAsyncCollectorController
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<AsyncEtwCollectorController>();

    private static readonly TimeSpan ourCollectorConnectionTimeout = TimeSpan.FromSeconds(5);

    private readonly Lifetime myLifetime;
    private readonly IEtwCollectorHost myEtwCollectorHost;
    private NamedPipeClientStream? myPipeStream;
    /// <summary>
    /// Null until a connection is set up and again after StopAsync; DoCommandAsync treats null or
    /// an unavailable protocol as a stopped collector.
    /// </summary>
    private AsyncEtwCollectorProtocol? myEtwCollectorProtocol;
    private LifetimeDefinition? myEtwCollectorProtocolLifetimeDefinition;
    /// <summary>
    /// Names the collector process whose logs the host is asked to gather after failures and on
    /// stop.
    /// </summary>
    private int myCollectorPid;

    public global::JetBrains.DataFlow.IProperty<bool> IsAvailable { get; }

    /// <summary>
    /// Set to true only in StopAsync, right after the protocol stop request is issued.
    /// </summary>
    private readonly ViewableProperty<bool> myIsStopped = new ViewableProperty<bool>(false);
    public IReadonlyProperty<bool> IsStopped => myIsStopped;

    public AsyncEtwCollectorController(Lifetime lifetime, IEtwCollectorHost etwCollectorHost)
    {
      myLifetime = lifetime;
      myEtwCollectorHost = etwCollectorHost;
      IsAvailable = new global::JetBrains.DataFlow.Property<bool>($"{nameof(AsyncEtwCollectorController)}.IsAvailable", false);
      // The connection is not awaited, so a command sent before the protocol is ready meets the
      // stopped check in DoCommandAsync.
      ConnectAsync().NoAwait();
      lifetime.OnTermination(() => StopAsync().NoAwait());
    }

    /// <summary>
    /// Wraps the command as one returning Unit so it shares the generic checks. A null task from
    /// the generic overload means the command was skipped or the collector answered with an error,
    /// and it is turned into a completed task.
    /// </summary>
    private async Task DoCommandAsync(Func<Task> command, bool failIfCollectorStopped = true)
    {
      await ((Task?) DoCommandAsync(async () =>{
                             await command();
                             return Unit.Instance;
                           }, failIfCollectorStopped) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Only exceptions thrown while calling command are handled here. A fault inside the returned
    /// task reaches whoever awaits it. A CollectorException yields null, as does a stopped
    /// collector when failIfCollectorStopped is false.
    /// </summary>
    private Task<T>? DoCommandAsync<T>(Func<Task<T>> command, bool failIfCollectorStopped = true)
    {
      try
      {
        if (myEtwCollectorProtocol == null || !myEtwCollectorProtocol.IsAvailable.Value)
        {
          if (failIfCollectorStopped)
            throw new ApplicationException($"{nameof(DpaEtwController)} already stopped");

          ourLogger.Warn($"{nameof(DpaEtwController)} is already stopped");
          return null;
        }
        return command();
      }
      catch (CollectorException e)
      {
        ourLogger.Error($"DpaCollecotor answered error: {e.ErrorCode} {e.Message}");
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        return null;
      }
      catch (Exception)
      {
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        throw;
      }
    }

    public Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
                                      CollectorParameters collectorParameters, int targetPid, InterProcessHandle streamingFileHandle)
    {
      return CreateClrSessionAsync(lifetime, processTerminating, stopReason, collectorParameters, targetPid, streamingFileHandle.OwnerPid, streamingFileHandle.Handle);
    }

    public async Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
                                            CollectorParameters collectorParameters, int targetPid, int handleOwnerPid, int handle)
    {
      // These warnings do not stop the event counter and metrics settings from being forwarded to
      // the protocol below.
      if (!collectorParameters.EventCountersProviders.IsNullOrEmpty())
      {
        ourLogger.Warn("Event counters are not supported in EtwCollectorController currently");
      }
      if (collectorParameters.MetricsProviderInfo != null)
      {
        ourLogger.Warn("Metrics are not supported in EtwCollectorController currently");
      }
      // Empty provider GUIDs are dropped. RefreshInterval fills two parameters of the call. The
      // unchecked int-to-uint casts wrap negative values, so -1 becomes 4294967295.
      var sessionId = await DoCommandAsync(() =>
                                              myEtwCollectorProtocol!
                                                .StartCollectingClrAsync(
                                                  collectorParameters.Flags,
                                                  (uint) targetPid,
                                                  (uint) handleOwnerPid,
                                                  (uint) handle,
                                                  collectorParameters.RefreshInterval,
                                                  collectorParameters.EventCountersProviders?.Select(x => x.ProviderGuid).Where(x => x != Guid.Empty),
                                                  collectorParameters.MetricsProviderInfo?.MetricsToString(),
                                                  collectorParameters.RefreshInterval,
                                                  collectorParameters.MetricsProviderInfo?.MaxTimeSeries,
                                                  collectorParameters.MetricsProviderInfo?.MaxHistograms))!;
      // While the session lifetime is alive, the stop is deferred to its termination and
      // stopReason is read at that moment. A lifetime that has already ended gets the stop sent at
      // once. Neither path fails if the collector has stopped.
      if (lifetime.IsAlive)
        lifetime.OnTermination(() => DoCommandAsync(() => myEtwCollectorProtocol!.StopCollectingAsync(sessionId, (uint) stopReason.Value), false).NoAwait());
      else
        DoCommandAsync(() => myEtwCollectorProtocol!.StopCollectingAsync(sessionId, (uint) stopReason.Value), false).NoAwait();
    }

    public CollectorControllerMode Mode => CollectorControllerMode.ETW;
    
    public Task CreateProcessSessionAsync(Lifetime lifetime, SafeFileHandle streamingFileHandle, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      if (streamingFileHandle == null)
        throw new ArgumentNullException(nameof(streamingFileHandle));

      // The raw handle value is narrowed to int and paired with this process's id as its owner.
      return CreateProcessSessionAsync(lifetime, System.Diagnostics.Process.GetCurrentProcess().Id, (int) streamingFileHandle.DangerousGetHandle(), stopReason);
    }

    public async Task CreateProcessSessionAsync(Lifetime lifetime, int handleOwnerPid, int handle, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      var sessionId = await DoCommandAsync(() => myEtwCollectorProtocol!.StartCollectingProcessesAsync((uint) handleOwnerPid, (uint) handle))!;
      if (lifetime.IsAlive)
        lifetime.OnTermination(() => DoCommandAsync(() => myEtwCollectorProtocol!.StopCollectingAsync(sessionId, (uint) stopReason.Value), false).NoAwait());
      else
        await DoCommandAsync(() => myEtwCollectorProtocol!.StopCollectingAsync(sessionId, (uint) stopReason.Value), false);
    }

    public Task WriteCancelHeaderAsync(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags)
    {
      ourLogger.Trace($"{nameof(WriteCancelHeaderAsync)}");
      // With failIfCollectorStopped false, a stopped collector yields a completed task and a
      // warning instead of an exception.
      return DoCommandAsync(() => myEtwCollectorProtocol!.WriteCancelHeaderClrAsync((uint) errorCode, (uint) targetPid, (uint) handleOwnerPid, (uint) handle, flags), false);
    }

    public Task WriteDebuggerBreakAsync(int pid, DateTime timestamp)
    {
      ourLogger.Verbose($"{nameof(WriteDebuggerBreakAsync)}");
      // These debugger notifications also only log a warning when the collector has stopped.
      return DoCommandAsync(() => myEtwCollectorProtocol!.WriteDebuggerBreakAsync(pid, timestamp), false);
    }

    public Task WriteDebuggerContinueAsync(int pid, DateTime timestamp)
    {
      ourLogger.Verbose($"{nameof(WriteDebuggerContinueAsync)}");
      return DoCommandAsync(() => myEtwCollectorProtocol!.WriteDebuggerContinueAsync(pid, timestamp), false);
    }

    public void CollectCollectorLogs()
    {
      myEtwCollectorHost.TryCollectLogs(myCollectorPid);
    }

    private Task StopAsync()
    {
      ourLogger.Trace($"Stop");
      // Taking the protocol out of the field first means a second StopAsync, or any later command,
      // finds it stopped and sends nothing more.
      var etwCollectorProtocol = myEtwCollectorProtocol;
      myEtwCollectorProtocol = null;
      if (etwCollectorProtocol == null || !etwCollectorProtocol.IsAvailable.Value)
      {
        ourLogger.Warn($"{nameof(DpaEtwController)} is already stopped");
        return Task.CompletedTask;
      }

      try
      {
        // The stop request is started before the state flag, the lifetime termination, the log
        // collection and the pipe disposal, and its task is returned. If any of these steps
        // throws, the exception is logged and returned as a faulted task.
        var task = etwCollectorProtocol.StopAsync();
        myIsStopped.Value = true;
        myEtwCollectorProtocolLifetimeDefinition!.Terminate();
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        myPipeStream?.Dispose();
        myPipeStream = null;
        return task;
      }
      catch (Exception e)
      {
        ourLogger.Error(e);
        return Task.FromException(e);
      }
    }
  }
}
