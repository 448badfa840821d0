using System;
using System.Diagnostics;
using DPA.Core.DataCollector.Etw;
using DPA.Core.Session;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataCollector
{
  /// <summary>
  /// The collector controller of the analysis: one controller over the collector's pipe, started
  /// with the scope and stopped with its lifetime. The mode is the transport of that controller.
  /// </summary>
  public class CollectorControllerProvider : ICollectorControllerProvider, ICollectorControllerMode
  {
    public CollectorControllerProvider(Lifetime lifetime, IEtwCollectorHost collectorHost)
    {
      CollectorController = new ViewableProperty<IAsyncCollectorController>(new AsyncEtwCollectorController(lifetime, collectorHost));
    }

    public IReadonlyProperty<IAsyncCollectorController> CollectorController { get; }

    public CollectorControllerMode Mode => CollectorController.Value.Mode;

    /// <summary>
    /// Collection applies while the controller is connected and not stopped; a run then waits for
    /// no profiler to claim the process.
    /// </summary>
    public (IAsyncCollectorController, DpaAppliedMode) GetController()
    {
      var controller = CollectorController.Value;
      return (controller, controller.IsAvailable.Value && !controller.IsStopped.Value ? DpaAppliedMode.EnabledAwaitProfiler : DpaAppliedMode.Disabled);
    }
  }
}

namespace DPA.Core.DataCollector.Etw
{
  /// <summary>
  /// Starts a collector through the elevation host, on a pipe named for this process.
  /// </summary>
  public class EtwCollectorHost : IEtwCollectorHost
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EtwCollectorHost>();

    public IProperty<bool> IsAvailable { get; } = new Property<bool>($"{nameof(EtwCollectorHost)}.IsAvailable", false);

    public string RunCollector(int timeout = 60 * 1000)
    {
      var pipeName = $"JetBrains.Dpa.Collector.{Process.GetCurrentProcess().Id}.{Guid.NewGuid():N}";
      ProcessElevatorApi.RunCollector(pipeName);
      IsAvailable.Value = true;
      return pipeName;
    }

    public void TryCollectLogs(int? collectorPid = null)
    {
      ourLogger.Verbose($"Collector {collectorPid?.ToString() ?? "(not started)"} log:\n{ProcessElevatorApi.GetCollectorLog(collectorPid)}");
    }
  }
}
