/*
 * Supplies an EventPipe host controller whose running state is a property created as true. Nothing
 * in this class ever changes that value.
 */
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.EventPipe
{
  public class EventPipeHostController : IHostController
  {
    /// <summary>
    /// Subscribers always see true, because this property is never assigned after creation.
    /// </summary>
    public IReadonlyProperty<bool> IsHostRunning { get; } = new ViewableProperty<bool>(true);

    public void RunEtwHost()
    {
      throw new System.NotImplementedException($"{nameof(EventPipeHostController)}.{nameof(RunEtwHost)}");
    }

    public void UpdateIsRunning() { throw new System.NotImplementedException($"{nameof(EventPipeHostController)}.{nameof(UpdateIsRunning)}"); }

    public void ScheduleStatusUpdates() { throw new System.NotImplementedException($"{nameof(EventPipeHostController)}.{nameof(ScheduleStatusUpdates)}"); }
  }
}
