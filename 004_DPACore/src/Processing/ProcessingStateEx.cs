using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
  public static class ProcessingStateEx
  {
    /// <summary>
    /// Calls the action once, when the state is Ready: at once if it is already.
    /// </summary>
    public static void WhenReady(this IReadonlyProperty<ProcessingState> state, Lifetime lifetime, Action action) =>
      state.AdviseUntil(lifetime, value =>
      {
        if (value != ProcessingState.Ready) return false;
        action();
        return true;
      });
  }
}
