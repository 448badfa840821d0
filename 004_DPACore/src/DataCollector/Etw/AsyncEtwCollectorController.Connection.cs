using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Etw
{
  public partial class AsyncEtwCollectorController
  {
    /// <summary>
    /// Starts the collector through the host, connects to the pipe it names and shakes hands; the
    /// controller is available from then on. A failure leaves it unavailable, with the collector's
    /// logs kept.
    /// </summary>
    private async Task ConnectAsync()
    {
      try
      {
        var pipeName = myEtwCollectorHost.RunCollector();
        var pipeStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        await pipeStream.ConnectAsync((int) ourCollectorConnectionTimeout.TotalMilliseconds, myLifetime).ConfigureAwait(false);
        myPipeStream = pipeStream;
        myEtwCollectorProtocolLifetimeDefinition = Lifetime.Define(myLifetime, nameof(AsyncEtwCollectorProtocol));
        var protocol = new AsyncEtwCollectorProtocol(myEtwCollectorProtocolLifetimeDefinition.Lifetime, pipeStream);
        myCollectorPid = await protocol.HandshakeAsync().ConfigureAwait(false);
        myEtwCollectorProtocol = protocol;
        IsAvailable.Value = true;
        ourLogger.Verbose($"Connected to collector {myCollectorPid} on {pipeName}");
      }
      catch (OperationCanceledException) when (myLifetime.IsNotAlive)
      {
      }
      catch (Exception e)
      {
        ourLogger.Warn(e, "Cannot connect to the collector");
        myEtwCollectorHost.TryCollectLogs(myCollectorPid == 0 ? null : myCollectorPid);
      }
    }
  }

  /// <summary>
  /// The collector protocol of the asynchronous controller, on the same pipe framing as
  /// EtwCollectorProtocol: a command byte and its arguments, answered by Ok or by Fail with a code
  /// and a reason. Commands go one at a time, off the caller's thread.
  /// </summary>
  public class AsyncEtwCollectorProtocol
  {
    public const uint ProtocolVersion = 8;

    private enum Answer : byte { Ok = 1, Fail = 2 }

    private enum Commands : byte
    {
      StartCollectingClr = 3,
      StartCollectingProcesses = 4,
      StopCollecting = 5,
      Stop = 6,
      WriteCancelHeader = 7,
      DebuggerBreak = 8,
      DebuggerContinue = 9
    }

    private readonly BinaryReader myReader;
    private readonly BinaryWriter myWriter;
    private readonly SemaphoreSlim myLock = new SemaphoreSlim(1, 1);
    private readonly ViewableProperty<bool> myIsAvailable = new ViewableProperty<bool>(true);

    public AsyncEtwCollectorProtocol(Lifetime lifetime, Stream pipe)
    {
      myReader = new BinaryReader(pipe, Encoding.UTF8, true);
      myWriter = new BinaryWriter(pipe, Encoding.UTF8, true);
      lifetime.OnTermination(() => myIsAvailable.Value = false);
    }

    public IReadonlyProperty<bool> IsAvailable => myIsAvailable;

    /// <summary>
    /// Sends the version; the collector answers with its process id.
    /// </summary>
    public Task<int> HandshakeAsync() => Run(() =>
    {
      myWriter.Write(ProtocolVersion);
      myWriter.Flush();
      ReadAnswer();
      return myReader.ReadInt32();
    });

    /// <summary>
    /// Layout after the command: uint32 flags, pid, handle owner pid and handle, int32 refresh
    /// interval, the counter providers as an int32 count of Guids, the metrics as a string (empty
    /// for none), int32 max time series and max histograms (-1 for default). The answer carries the
    /// uint32 session id.
    /// </summary>
    public Task<uint> StartCollectingClrAsync(CollectFlags flags, uint pid, uint handleOwnerPid, uint handle, int refreshInterval,
      IEnumerable<Guid>? counterProviders, string? metrics, int metricsInterval, int? maxTimeSeries, int? maxHistograms) => Run(() =>
    {
      var providers = counterProviders?.ToList() ?? new List<Guid>();
      WriteCommand(Commands.StartCollectingClr);
      myWriter.Write((uint) flags);
      myWriter.Write(pid);
      myWriter.Write(handleOwnerPid);
      myWriter.Write(handle);
      myWriter.Write(refreshInterval);
      myWriter.Write(providers.Count);
      foreach (var provider in providers) myWriter.Write(provider.ToByteArray());
      myWriter.Write(metrics ?? "");
      myWriter.Write(metricsInterval);
      myWriter.Write(maxTimeSeries ?? -1);
      myWriter.Write(maxHistograms ?? -1);
      myWriter.Flush();
      ReadAnswer();
      return myReader.ReadUInt32();
    });

    public Task<uint> StartCollectingProcessesAsync(uint handleOwnerPid, uint handle) => Run(() =>
    {
      WriteCommand(Commands.StartCollectingProcesses);
      myWriter.Write(handleOwnerPid);
      myWriter.Write(handle);
      myWriter.Flush();
      ReadAnswer();
      return myReader.ReadUInt32();
    });

    public Task StopCollectingAsync(uint sessionId, uint stopReason) => Command(Commands.StopCollecting, () =>
    {
      myWriter.Write(sessionId);
      myWriter.Write(stopReason);
    });

    public Task WriteCancelHeaderClrAsync(uint errorCode, uint pid, uint handleOwnerPid, uint handle, CollectFlags flags) => Command(Commands.WriteCancelHeader, () =>
    {
      myWriter.Write(errorCode);
      myWriter.Write(pid);
      myWriter.Write(handleOwnerPid);
      myWriter.Write(handle);
      myWriter.Write((uint) flags);
    });

    public Task WriteDebuggerBreakAsync(int pid, DateTime timestamp) => Command(Commands.DebuggerBreak, () =>
    {
      myWriter.Write(pid);
      myWriter.Write(timestamp.ToUniversalTime().Ticks);
    });

    public Task WriteDebuggerContinueAsync(int pid, DateTime timestamp) => Command(Commands.DebuggerContinue, () =>
    {
      myWriter.Write(pid);
      myWriter.Write(timestamp.ToUniversalTime().Ticks);
    });

    public Task StopAsync() => Command(Commands.Stop, () => { }).ContinueWith(task =>
    {
      myIsAvailable.Value = false;
      return task;
    }).Unwrap();

    private Task Command(Commands command, Action writeArguments) => Run(() =>
    {
      WriteCommand(command);
      writeArguments();
      myWriter.Flush();
      ReadAnswer();
      return true;
    });

    private void WriteCommand(Commands command) => myWriter.Write((byte) command);

    private void ReadAnswer()
    {
      if ((Answer) myReader.ReadByte() != Answer.Fail) return;
      var code = myReader.ReadInt32();
      var reason = Encoding.ASCII.GetString(myReader.ReadBytes(myReader.ReadInt32()));
      throw new CollectorException(code, reason);
    }

    private async Task<T> Run<T>(Func<T> exchange)
    {
      await myLock.WaitAsync().ConfigureAwait(false);
      try
      {
        return await Task.Run(exchange).ConfigureAwait(false);
      }
      catch (IOException)
      {
        myIsAvailable.Value = false;
        throw;
      }
      finally
      {
        myLock.Release();
      }
    }
  }

  /// <summary>
  /// The synchronous collector controller; the asynchronous one names it in its messages, nothing
  /// here uses it.
  /// </summary>
  public class DpaEtwController
  {
  }
}
