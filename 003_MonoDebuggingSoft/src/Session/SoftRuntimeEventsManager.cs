using JetBrains.Collections.Viewable;
using JetBrains.Core;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.HotReload;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// Decides whether an exception the debuggee did not handle lets execution continue.
  /// </summary>
  public interface ISoftDebuggerUnhandledExceptionHandler
  {
    bool ShouldContinueOnException(ObjectMirror exception);
  }
}

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>
  /// Runtime events other session components listen to.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftRuntimeEventsManager : IHotReloadRuntimeEvents
  {
    public ISignal<Unit> ProcessStarted { get; } = new Signal<Unit>();
    ISource<Unit> IHotReloadRuntimeEvents.ProcessStarted => ProcessStarted;
    public ISignal<TypeMirror> TypeLoaded { get; } = new Signal<TypeMirror>();
  }
}
