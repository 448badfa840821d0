using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Threads {

/// <summary>
/// A thread of the runtime being debugged, as the backend keys it.
/// </summary>
public interface ICorThread {
  ICorDebugThread Thread { get; }
  uint ThreadId { get; }
  CorDebugThreadState GetDebugState();
}

}
