/*
 * Signals process start and stop records, accepts processing requests bound to a lifetime, and
 * reports readiness as an observable flag.
 */
using DPA.Core.DataCollector.Dal.Processes;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
    public interface IProcessesDataProvider
    {
        ISignal<ProcessStart> OnProcessStart { get; }

        ISignal<ProcessStop> OnProcessStop { get; }

        void RequestProcessing(Lifetime lifetime);

        IReadonlyProperty<bool> IsReady { get; }
    }
}
