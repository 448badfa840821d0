/*
 * Like IInspection, except that the processing state is a read-only property instead of an
 * asynchronous provider.
 */
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface IInspector
  {
    ISignal<Suspicion> OnSuspicion { get; }
    IReadonlyProperty<ProcessingState> ProcessingState { get; }
  }
}
