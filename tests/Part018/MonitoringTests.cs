/*
 * Drives the monitoring processor facade of an opened solution and reads the results from the
 * frontend's monitoring model. Sessions start either through the mediator or directly through the
 * Start helper, which hands the facade stub event sources and a proxy that records filter reasons.
 * Settings written application-wide decide whether a session is filtered and which counters and
 * metrics it collects. Runtime events are then fired from hand-fed stream values. They must arrive
 * at the frontend converted, rounded and filtered, until a stop reason ends the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.ShellComponents;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Monitoring.Services;
using DPA.Monitoring.Settings;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part018
{
  public class MonitoringTests : IDisposable
  {
    private readonly LifetimeDefinition myLifetime = Lifetime.Define();
    private readonly SolutionImpl mySolution;
    private readonly MonitoringToolModel myFrontend;
    /// <summary>
    /// Transient binding to the application-wide layer; values written here change what later
    /// sessions are started with.
    /// </summary>
    private readonly IContextBoundSettingsStore mySettings;

    public MonitoringTests()
    {
      var shell = Host.Program.StartShell(myLifetime.Lifetime);
      mySolution = shell.OpenSolution(myLifetime.Lifetime, Directory.CreateTempSubdirectory().FullName);
      myFrontend = shell.Container.GetComponent<ProtocolHost>().FrontendSolutionModel.GetCurrentSolution().GetMonitoringToolModel();
      mySettings = mySolution.GetComponent<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide);
    }

    public void Dispose() => myLifetime.Terminate();

    /// <summary>Records the filter reasons a session statistics receives.</summary>
    public class Statistics : DispatchProxy
    {
      public readonly List<object> Filtered = new List<object>();

      protected override object Invoke(MethodInfo method, object[] args)
      {
        // Keeps the first argument of each MonitoringProcessFiltered call and ignores every other
        // call.
        if (method.Name == nameof(ISessionStatistics.MonitoringProcessFiltered)) Filtered.Add(args[0]);
        return null;
      }
    }

    /// <summary>
    /// Starts a session with the given id for a fixed Debug configuration and process and blocks on
    /// the result. Fresh event sources are made when none are given, and the filter reasons
    /// recorded during the start come back with the collector parameters.
    /// </summary>
    private (CollectorParameters, List<object>) Start(long id, bool underDebug, bool isChild, ClrEvents events = null, ControlEvents control = null)
    {
      var statistics = DispatchProxy.Create<ISessionStatistics, Statistics>();
      var facade = mySolution.GetComponent<MonitoringProcessorFacadeProvider>().ProcessorFacade.Value;
      var parameters = facade.SessionStarting(new MediatorSessionId(id), new BuildConfigurationInfo { Name = "Debug | Any CPU" }, new ProcessInfo("/app/App.dll", 42),
        underDebug, isChild, true, events ?? new ClrEvents(), control ?? new ControlEvents(), statistics).Result;
      return (parameters, ((Statistics) statistics).Filtered);
    }

    [Fact]
    public void ProcessStartThroughTheMediatorAddsSessionToTheFrontend()
    {
      var mediator = Host.HostCommands.Mediator(mySolution);
      var listener = new ProcessListenerEvents();

      var result = mediator.OnProcessStarting(Tests.Part004.MediationTests.ActiveConfiguration, true, "/app/App.exe", new StartingEnvironmentVars(), listener);

      Assert.True(result.Wait(TimeSpan.FromSeconds(10)));
      // Frontend sessions are keyed by the session id as a long, and this one is expected to
      // report UnderDebug.
      Assert.True(myFrontend.DotNetSessions[(long) result.Result.SessionId].UnderDebug);
      ((IProcessListener) listener).ProcessNotStarted();
    }

    [Fact]
    public void ChildProcessAndDisabledModeAreFilteredWithTheirReasons()
    {
      // A child process start records exactly one filter reason, ChildProcess.
      Assert.Equal(MonitoringFilterReason.ChildProcess, Assert.Single(Start(1, false, true).Item2));
      mySettings.SetValue(MonitoringSettings.StartModeExpr, MonitoringStartMode.Disabled);
      var (parameters, filtered) = Start(2, false, false);
      // The disabled mode filters even a non-child start and returns empty parameters.
      Assert.True(parameters.IsEmpty);
      Assert.Equal(MonitoringFilterReason.NoRunMonitoring, Assert.Single(filtered));
      // Neither filtered start, the child one included, may add a session to the frontend.
      Assert.Equal(0, myFrontend.DotNetSessions.Count);
    }

    /// <summary>Reads the values given, in order, as a collector stream would hold them.</summary>
    private sealed class Stream : IStreamSection
    {
      /// <summary>
      /// Values are dequeued in the order given and each read casts to its type, so a handler must
      /// read exactly the listed sequence.
      /// </summary>
      private readonly Queue<object> myValues;
      public Stream(params object[] values) { myValues = new Queue<object>(values); }
      public bool HasDataToRead => myValues.Count > 0;
      public string ReadUtf8String(ref byte[] bytesCache, ref char[] charsCache) => (string) myValues.Dequeue();
      public double ReadDouble() => (double) myValues.Dequeue();
      /// <summary>
      /// Every read other than the cached UTF-8 string and the double throws, so a conversion that
      /// reads other types fails the test.
      /// </summary>
      public string ReadUtf8String() => throw new NotSupportedException();
      public bool ReadBoolean() => throw new NotSupportedException();
      public byte ReadByte() => throw new NotSupportedException();
      public byte[] ReadBytes(int count) => throw new NotSupportedException();
      public void Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
      public short ReadInt16() => throw new NotSupportedException();
      public ushort ReadUInt16() => throw new NotSupportedException();
      public int ReadInt32() => throw new NotSupportedException();
      public uint ReadUInt32() => throw new NotSupportedException();
      public long ReadInt64() => throw new NotSupportedException();
      public ulong ReadUInt64() => throw new NotSupportedException();
      public Guid ReadGuid() => throw new NotSupportedException();
      public float ReadFloat() => throw new NotSupportedException();
      public void ReadArray<T>(T[] buffer, int offset, int count) where T : unmanaged => throw new NotSupportedException();
    }

    [Fact]
    public void RuntimeEventsArriveInTheSessionAsTheHandlersConvertThem()
    {
      // Turns on one event counter, gives its provider a GUID and turns on one metric, each keyed
      // as provider/name.
      mySettings.SetIndexedValue(MonitoringSettings.CountersExpr, "System.Runtime/cpu-usage", true);
      mySettings.SetIndexedValue(MonitoringSettings.CounterProvidersGuidsExpr, "System.Runtime", Guid.Parse("49592c0f-5a05-516d-aa4b-a64e02026c89"));
      mySettings.SetIndexedValue(MonitoringSettings.MetricsExpr, "App.Meter/latency", true);
      var shared = mySolution.GetComponent<DPA.Core.Settings.IMonitoringSharedSettings>();
      // Waits until the shared settings hold the one counter provider and a metrics provider
      // before the session starts.
      SpinWait.SpinUntil(() => shared.EventCountersProviders.Value.Length == 1 && shared.MetricsProviderInfo.Value != null, 20000);
      var events = new ClrEvents();
      var control = new ControlEvents();
      var (parameters, _) = Start(3, false, false, events, control);
      // The collector must be asked for exactly the EventPipe flag.
      Assert.Equal(CollectFlags.EventPipe, parameters.Flags);
      Assert.Equal("App.Meter", parameters.MetricsProviderInfo.MetricsToString());
      var provider = Assert.Single(parameters.EventCountersProviders);
      Assert.Equal(("System.Runtime", "cpu-usage", Guid.Parse("49592c0f-5a05-516d-aa4b-a64e02026c89")), (provider.ProviderName, Assert.Single(provider.Counters), provider.ProviderGuid));
      var session = myFrontend.DotNetSessions[3];
      var received = new List<object>();
      // All four event kinds go into one list, so the assertion also checks arrival order across
      // kinds.
      session.OnCounter.Advise(myLifetime.Lifetime, received.Add);
      session.OnGcEvent.Advise(myLifetime.Lifetime, received.Add);
      session.OnHeapAllocation.Advise(myLifetime.Lifetime, received.Add);
      session.OnException.Advise(myLifetime.Lifetime, received.Add);
      byte[] bytes = null;
      char[] chars = null;

      // The counter takes its third value, "CPU Usage", as its name, and 3.14159 is rounded to two
      // places, 3.14.
      events.OnMeanEventCounter.Fire(10, new MeanEventCounter(DateTime.Now, new Stream("System.Runtime", "cpu-usage", "CPU Usage", "%", 3.14159), ref bytes, ref chars));
      // gc-heap-size is not an enabled counter, so nothing reaches the frontend for it.
      events.OnMeanEventCounter.Fire(11, new MeanEventCounter(DateTime.Now, new Stream("System.Runtime", "gc-heap-size", "GC Heap Size", "MB", 1.0), ref bytes, ref chars));
      // One counter comes out per quantile: 0.5 becomes Percentile=50 with 1.234 rounded to 1.23,
      // "5,000.5" is read with its group separator as 5000.5, and "7-" with its trailing minus as
      // -7.
      events.OnHistogramValuePublished.Fire(12, new HistogramValuePublished(new Stream("App.Meter", "latency", "ms", "0.5=1.234;0.95=5,000.5; 0.99=7-"), ref bytes, ref chars));
      // The sum counter becomes an exception event that keeps the first Fire argument, 13, and
      // turns 2.7 into 2.
      events.OnSumEventCounter.Fire(13, new SumEventCounter(DateTime.Now, new Stream("System.Runtime", "exception-count", "Exception Count", "", 2.7), ref bytes, ref chars));
      // Default payloads still arrive: the GC start as a start event stamped 14, and the
      // allocation tick as a zero-valued SOH allocation.
      events.OnGcStart.Fire(14, default(GcStart));
      events.OnCompoundAllocationTick.Fire(15, default(CompoundAllocationTick));

      Assert.Equal(new object[]
      {
        new Counter("System.Runtime", "CPU Usage", "%", 3.14),
        new Counter("App.Meter", "latency", "Percentile=50,ms", 1.23),
        new Counter("App.Meter", "latency", "Percentile=95,ms", 5000.5),
        new Counter("App.Meter", "latency", "Percentile=99,ms", -7),
        new ExceptionEvent(13, 2),
        new GcEvent(14, GcEventType.Start),
        new HeapAllocation(0, 0, 0, AllocationKind.Soh)
      }, received);

      // A profiler stop reason must remove the session from the frontend.
      control.StopReasonController.Value = CollectorSessionStopReason.Profiler;
      Assert.True(SpinWait.SpinUntil(() => myFrontend.DotNetSessions.Count == 0, 20000));
    }
  }
}
