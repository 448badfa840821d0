/*
 * Publishes the current processor facade as a read-only observable property whose value
 * subscribers can follow.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Rider.Model;

namespace DPA.Core.ControllerScope
{
    public interface IProcessorFacadeProvider
    {
        IReadonlyProperty<IProcessorFacade> ProcessorFacade { get; }
    }
}
