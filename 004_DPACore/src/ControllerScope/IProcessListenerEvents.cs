/*
 * Offers the same four process notifications as signals to subscribe to; ProcessNotStarted carries
 * Unit because it has no payload.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rider.Model;

namespace DPA.Core.ControllerScope
{
    public interface IProcessListenerEvents
    {
        ISignal<int> StartNotified { get; }
        ISignal<int> ProcessTerminated { get; }
        ISignal<bool> ProcessWillTerminate { get; }
        ISignal<Unit> ProcessNotStarted { get; }
    }
}
