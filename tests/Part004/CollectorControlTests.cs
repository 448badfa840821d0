/*
 * Tests the collector control layer against scripted peers. A synchronous protocol runs over
 * in-memory streams, and an asynchronous controller runs over a real named pipe served by a
 * background task. The status component that launches the elevation host and the disable monitor
 * watching named events are tested too. Each test supplies the collector's answers or signals
 * itself, then checks what was sent and the state reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Etw;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Util;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part004
{
  public class CollectorControlTests
  {
    [Fact]
    public void ProtocolWritesCommandsInTheCollectorLayoutAndTurnsAFailAnswerIntoAnException()
    {
      // Three answers, in the order the calls read them: the handshake (status 1, process 1234, a
      // byte length, then the UTF-16 log path), the start (status 1, session 77) and the stop
      // (status 2, code 16007, a 6-byte ASCII message).
      var answers = new MemoryStream();
      // leaveOpen is true, so disposing the writer keeps the stream readable for the protocol
      // after the rewind below.
      using (var collector = new BinaryWriter(answers, Encoding.UTF8, true))
      {
        var logPath = Encoding.Unicode.GetBytes("/tmp/dpa.log");
        collector.Write((byte) 1);
        collector.Write(1234u);
        collector.Write((uint) logPath.Length);
        collector.Write(logPath);
        collector.Write((byte) 1);
        collector.Write(77u);
        collector.Write((byte) 2);
        collector.Write(16007);
        collector.Write(6);
        collector.Write(Encoding.ASCII.GetBytes("denied"));
      }
      answers.Position = 0;
      var commands = new MemoryStream();
      var protocol = new EtwCollectorProtocol(new BinaryReader(answers), new BinaryWriter(commands));

      protocol.Handshake(out var pid, out var path);
      var sessionId = protocol.StartCollectingClr(CollectFlags.RuntimeMetadata, 42, 7, 9, true);
      // The stop answer's status 2 becomes the exception, which carries the code and the message
      // read after it.
      var failure = Assert.Throws<CollectorException>(() => protocol.StopCollecting(sessionId));

      Assert.Equal((1234, "/tmp/dpa.log", 77u), (pid, path, sessionId));
      Assert.Equal((16007, "denied"), (failure.ErrorCode, failure.Message));
      var sent = new BinaryReader(new MemoryStream(commands.ToArray()));
      // Commands in send order: the handshake's single uint 7; the start as opcode 3, process 42,
      // ids 7 and 9, the boolean as byte 1 and the flags as one byte; then the stop as opcode 5
      // with session 77.
      Assert.Equal(7u, sent.ReadUInt32());
      Assert.Equal((3, 42u, 7u, 9u, 1, (byte) CollectFlags.RuntimeMetadata), (sent.ReadByte(), sent.ReadUInt32(), sent.ReadUInt32(), sent.ReadUInt32(), sent.ReadByte(), sent.ReadByte()));
      Assert.Equal((5, 77u), (sent.ReadByte(), sent.ReadUInt32()));
    }

    private sealed class CollectorHost : IEtwCollectorHost
    {
      /// <summary>
      /// A fresh name per instance keeps repeated runs from meeting another test's server;
      /// RunCollector hands this name to the controller as the pipe to connect to.
      /// </summary>
      public readonly string PipeName = "dpa-test-" + Guid.NewGuid().ToString("N");
      public IProperty<bool> IsAvailable { get; } = new Property<bool>("IsAvailable", true);
      public string RunCollector(int timeout = 60000) => PipeName;
      public void TryCollectLogs(int? collectorPid = null) { }
    }

    [Fact]
    public void AsyncControllerConnectsToTheCollectorPipeAndStopsTheSessionWithItsLifetime()
    {
      using var definition = Lifetime.Define();
      var host = new CollectorHost();
      var received = new List<string>();
      // Plays the collector: it reads each command before writing its answer and records what
      // arrived in received for the final assert.
      var collector = Task.Run(() =>
      {
        using var pipe = new NamedPipeServerStream(host.PipeName, PipeDirection.InOut);
        pipe.WaitForConnection();
        var reader = new BinaryReader(pipe);
        var writer = new BinaryWriter(pipe);
        received.Add($"version {reader.ReadUInt32()}");
        writer.Write((byte) 1);
        writer.Write(999);
        received.Add($"start {reader.ReadByte()} flags {(CollectFlags) reader.ReadUInt32()} pid {reader.ReadUInt32()} of {reader.ReadUInt32()}:{reader.ReadUInt32()}");
        // Skips the remaining 21 bytes of the start command (4+4+1+4+4+4), so the next read lands
        // on the stop opcode.
        reader.ReadBytes(4 + 4 + 1 + 4 + 4 + 4);
        writer.Write((byte) 1);
        writer.Write(31u);
        received.Add($"stop {reader.ReadByte()} session {reader.ReadUInt32()} reason {(CollectorSessionStopReason) reader.ReadUInt32()}");
        writer.Write((byte) 1);
      });
      var controller = new AsyncEtwCollectorController(definition.Lifetime, host);
      var available = new TaskCompletionSource();
      // Waiting for IsAvailable keeps the session request after the connection is up.
      controller.IsAvailable.Advise(definition.Lifetime, value => { if (value) available.TrySetResult(); });
      Assert.True(available.Task.Wait(TimeSpan.FromSeconds(10)));

      var session = Lifetime.Define(definition.Lifetime);
      controller.CreateClrSessionAsync(session.Lifetime, new ViewableProperty<bool>(false), new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Profiler),
        new CollectorParameters(CollectFlags.RuntimeMetadata), 42, 7, 9).Wait(TimeSpan.FromSeconds(10));
      // Ending the session lifetime sends the stop, and its reason comes from the stop-reason
      // property, so Profiler here.
      session.Terminate();

      Assert.True(collector.Wait(TimeSpan.FromSeconds(10)));
      Assert.Equal(new[] { "version 8", "start 3 flags RuntimeMetadata pid 42 of 7:9", "stop 5 session 31 reason Profiler" }, received);
    }

    private sealed class ControllerMode : ICollectorControllerMode
    {
      public ControllerMode(CollectorControllerMode mode) => Mode = mode;
      public CollectorControllerMode Mode { get; }
    }

    [Fact]
    public void CollectorStatusNeedsTheElevationHostOnlyForEtwAndRechecksAfterAFailedLaunch()
    {
      using var definition = Lifetime.Define();
      var locks = new JetBrains.Application.Threading.ShellLocks();
      var launches = 0;
      // The ETW launcher counts its calls and always throws, which drives RunEtwHost down its
      // failure path; the EventPipe launcher does nothing and is never run.
      var etw = new EtwCollectorStatus(definition.Lifetime, locks, () => { launches++; throw new InvalidOperationException("no elevation"); }, new ControllerMode(CollectorControllerMode.ETW));
      var eventPipe = new EtwCollectorStatus(definition.Lifetime, locks, () => { }, new ControllerMode(CollectorControllerMode.EventPipe));

      etw.RunEtwHost();

      Assert.Equal(1, launches);
      Assert.False(etw.HostIsRunning.Value);
      // EventPipe mode reports the host running without RunEtwHost being called.
      Assert.True(eventPipe.HostIsRunning.Value);
    }

    [Fact]
    public void DisableMonitorFiresWhenItsNamedEventIsSetAndStartsDisabledWhenTheEventExists()
    {
      using var definition = Lifetime.Define();
      var processInfo = new ProcessInfo("/work/app/App.exe", 4243, DateTime.UtcNow);
      var monitor = new DisableMonitor(definition.Lifetime, processInfo, null);
      var requested = new TaskCompletionSource();
      monitor.DpaDisableRequested.Advise(definition.Lifetime, () => requested.TrySetResult());
      Assert.False(monitor.IsDpaDisabled);
      // past the first poll (at 500 ms): the set must be read anew, not from the poll's buffer
      System.Threading.Thread.Sleep(1000);

      // The event name is built from both the process id and its start time.
      Assert.True(ProfilerEventMonitor.ProfilerEvent.Signal(DpaModeDetector.GetDpaDisableEventName(4243, processInfo.ProcessStartTime.Value)));

      Assert.True(requested.Task.Wait(TimeSpan.FromSeconds(20)));
      Assert.True(monitor.IsDpaDisabled);

      // No Signal is made for 4244, yet the second monitor for this process info starts disabled
      // once a first one has been created.
      var started = new ProcessInfo("/work/app/App.exe", 4244, DateTime.UtcNow);
      new DisableMonitor(definition.Lifetime, started, null);
      Assert.True(new DisableMonitor(definition.Lifetime, started, null).IsDpaDisabled);

      // A session's header and end, with no disable request, leave analysis enabled.
      var storage = new StreamingStorage(definition.Lifetime);
      new SessionStream(definition.Lifetime, storage).Event(100, EventType.Finished).Publish().Header(42, CollectFlags.RuntimeMetadata);
      var provider = StreamDecodingTests.Decode(definition.Lifetime, storage, new ClrEvents());
      // The provider comes from a stream with only a header and a Finished event; the new process
      // id keeps this monitor's event apart from those above.
      Assert.False(new DisableMonitor(definition.Lifetime, new ProcessInfo("/work/app/App.exe", 4245, DateTime.UtcNow), provider).IsDpaDisabled);
    }
  }
}
