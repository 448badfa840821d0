/*
 * Exposes the current FilterState as an observable read-only property.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.SolutionComponents
{
  public interface IFilterSettings
  {
    IReadonlyProperty<Processing.Impl.FilterState> FilterState { get; }
  }
}
