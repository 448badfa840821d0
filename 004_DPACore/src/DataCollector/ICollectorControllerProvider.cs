using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector
{
    /// <summary>
    /// The controller may change or be absent, so watch the property, not a single value.
    /// </summary>
    public interface ICollectorControllerProvider
    {
        [NotNull]
        IReadonlyProperty<IAsyncCollectorController> CollectorController { get; }

        /// <summary>
        /// The current controller and the analysis mode its state allows for a run.
        /// </summary>
        (IAsyncCollectorController, DpaAppliedMode) GetController();
    }
}
