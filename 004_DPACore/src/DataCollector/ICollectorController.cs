/*
 * Declares the void-returning counterpart of the async collector controller. It has the same mode,
 * availability, session creation and marker writes, adds a call that gathers collector logs, and
 * has no stopped-state property.
 */
using DPA.Core.Assembler;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.DataCollector
{
    public interface ICollectorController
    {
        CollectorControllerMode Mode { get; }

        IProperty<bool> IsAvailable { get; }

        /// <summary>
        /// stopReason is passed as an observable rather than a plain value, so changes made after
        /// the call stay visible to the session.
        /// </summary>
        void CreateProcessSession(Lifetime lifetime, [NotNull] SafeFileHandle streamingFileHandle,
            IReadonlyProperty<CollectorSessionStopReason> stopReason);

        void CreateClrSession(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason, CollectorParameters collectorParameters,
            int targetPid, InterProcessHandle streamingFileHandle);

        /// <summary>
        /// Identifies the stream by handle value and owner pid rather than by an
        /// InterProcessHandle.
        /// </summary>
        void CreateClrSession(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
            IReadonlyProperty<CollectorSessionStopReason> stopReason, CollectorParameters collectorParameters,
            int targetPid, int handleOwnerPid, int handle);

        void WriteCancelHeader(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags);

        void CollectCollectorLogs();

        void WriteDebuggerBreak(int pid, System.DateTime timestamp);

        void WriteDebuggerContinue(int pid, System.DateTime timestamp);
    }
}
