/*
 * Declares the task-returning collector controller. It reports its mode, availability and stopped
 * state, and creates process and CLR sessions tied to a lifetime. It also writes cancel headers
 * and debugger break and continue markers for a pid and timestamp.
 */
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector
{
    public interface IAsyncCollectorController
    {
        CollectorControllerMode Mode { get; }
        IProperty<bool> IsAvailable { get; }
        IReadonlyProperty<bool> IsStopped { get; }

        Task CreateProcessSessionAsync(Lifetime lifetime, [NotNull] SafeFileHandle streamingFileHandle,
            IReadonlyProperty<CollectorSessionStopReason> stopReason);

        Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason, CollectorParameters collectorParameters,
            int targetPid, InterProcessHandle streamingFileHandle);

        /// <summary>
        /// This overload names the streaming handle by its raw value plus the pid that owns it,
        /// instead of an InterProcessHandle.
        /// </summary>
        Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason, CollectorParameters collectorParameters,
            int targetPid, int handleOwnerPid, int handle);

        /// <summary>
        /// Takes the same target pid, owner pid and handle triple as the overload above, plus an
        /// error code and the CollectFlags.
        /// </summary>
        Task WriteCancelHeaderAsync(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags);

        Task WriteDebuggerBreakAsync(int pid, System.DateTime timestamp);

        Task WriteDebuggerContinueAsync(int pid, System.DateTime timestamp);
    }
}
