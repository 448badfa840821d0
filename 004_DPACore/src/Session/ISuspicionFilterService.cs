/*
 * Same shape as IInspector: a suspicion signal and a read-only processing state property.
 */
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface ISuspicionFilterService
  {
    ISignal<Suspicion> OnSuspicion { get; }
    IReadonlyProperty<ProcessingState> ProcessingState { get; }
  }
}
