/*
 * Extends the host controller contract with a non-null observable that holds the current ETW
 * collector host.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector.Etw
{
    public interface IEtwHostController:IHostController
    {
        [NotNull] IReadonlyProperty<IEtwCollectorHost> Host { get; }
    }
}
