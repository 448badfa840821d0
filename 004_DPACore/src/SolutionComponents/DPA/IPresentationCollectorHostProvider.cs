/*
 * Exposes a concrete ViewableProperty, so holders can set the host and not just observe it.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.SolutionComponents.DPA
{
  public interface IPresentationCollectorHostProvider
  {
    ViewableProperty<DataCollector.IPresentationCollectorHost> PresentationCollectorHost { get; }
  }
}
