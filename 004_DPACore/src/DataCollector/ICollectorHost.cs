/*
 * Declares two host contracts that share a running flag, a host start call and scheduled status
 * updates; only the controller contract also offers an explicit status refresh.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector
{
    public interface IHostController
    {
        [NotNull] IReadonlyProperty<bool> IsHostRunning { get; }

        void RunEtwHost();

        void UpdateIsRunning();

        void ScheduleStatusUpdates();
    }

    public interface IPresentationCollectorHost
    {
        IReadonlyProperty<bool> HostIsRunning { get; }

        void RunEtwHost();

        void ScheduleStatusUpdates();
    }
}
