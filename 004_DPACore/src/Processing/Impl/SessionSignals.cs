/*
 * Exposes one named int signal that others fire and advise.
 */
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl
{
  public class SessionSignals : ISessionSignals
  {
    public ISignal<int> SessionStartErrorSignal { get; } = new Signal<int>(nameof(SessionStartErrorSignal));
  }
}
