// Stand-in for the signals of the older reactive API (JetBrains.DataFlow.ISignal, Signal): named
// signals, the same as the lifetimes library's, for code that sees only this namespace.
using JetBrains.Diagnostics;

namespace JetBrains.DataFlow
{
  public interface ISignal<T> : JetBrains.Collections.Viewable.ISignal<T>
  {
  }

  public class Signal<T> : JetBrains.Collections.Viewable.Signal<T>, ISignal<T>
  {
    public Signal() { }
    public Signal(string id) { Id = id; }
    public Signal(string id, ILog log) : this(id) { }
    public Signal(JetBrains.Lifetimes.Lifetime lifetime, string id) : this(id) { }
    public string Id { get; }
    public override string ToString() => Id;
  }

  public static class SignalEx
  {
    /// <summary>A handler that does not take the value.</summary>
    public static void Advise<T>(this ISignal<T> signal, JetBrains.Lifetimes.Lifetime lifetime, System.Action handler) => signal.Advise(lifetime, _ => handler());
  }
}
