using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  /// <summary>
  /// Emits suspicions and exposes its progress through ProcessingState.
  /// </summary>
  public interface IInspection
  {
    ISignal<Suspicion> OnSuspicion { get; }
    IReadonlyProperty<ProcessingState> ProcessingState { get; }
  }
}
