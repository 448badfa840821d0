/*
 * Fires an int payload when a session fails to start.
 */
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface ISessionSignals
    {
        ISignal<int> SessionStartErrorSignal { get; }
    }
}
