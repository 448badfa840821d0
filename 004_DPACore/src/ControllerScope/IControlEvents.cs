/*
 * Exposes two read-only observable values for a collector session, its header and its stop reason,
 * and marks both as non-null.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.ControllerScope
{
    public interface IControlEvents
    {
        [NotNull] IReadonlyProperty<SessionHeader> Header { get; }
        [NotNull] IReadonlyProperty<CollectorSessionStopReason> StopReason { get; }
    }
}
