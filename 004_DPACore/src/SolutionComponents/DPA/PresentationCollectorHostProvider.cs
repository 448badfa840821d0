using DPA.Core.DataCollector;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents.DPA
{
  /// <summary>
  /// Holds the collector host of the current presentation, if any.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class PresentationCollectorHostProvider : IPresentationCollectorHostProvider
  {
    public ViewableProperty<IPresentationCollectorHost> PresentationCollectorHost { get; } = new ViewableProperty<IPresentationCollectorHost>(null);
  }
}
