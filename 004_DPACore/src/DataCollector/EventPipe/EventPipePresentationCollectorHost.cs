/*
 * Supplies an EventPipe presentation collector host that reports itself as running. It does
 * nothing when asked to run or to schedule status updates.
 */
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataCollector.EventPipe
{
  [UsedImplicitly]
  public class EventPipePresentationCollectorHost : IPresentationCollectorHost
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EventPipePresentationCollectorHost>();

    /// <summary>
    /// Each read builds a new property holding true, so two reads return distinct objects.
    /// </summary>
    public IReadonlyProperty<bool> HostIsRunning => new ViewableProperty<bool>(true);

    public void RunEtwHost()
    {
      
    }
    
    public void ScheduleStatusUpdates() { }
  }
}
