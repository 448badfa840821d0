/*
 * Exposes only which controller mode, ETW or EventPipe, is in effect.
 */
namespace DPA.Core.DataCollector
{
    public interface ICollectorControllerMode
    {
        CollectorControllerMode Mode { get; }
    }
}
