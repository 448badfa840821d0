/*
 * Exception callback arguments that carry a ThreadsSnapshot along with the usual
 * CorException2EventArgs data. CreateFrom copies the app domain, thread, frame, offset, flags and
 * callback type from an existing event and attaches the snapshot.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;

namespace Mono.Debugging.Win32.Snapshot
{
  public class CorExceptionSnapshotEventArgs : CorException2EventArgs
  {
    public ThreadsSnapshot ExceptionSnapshot { get; }

    public static CorExceptionSnapshotEventArgs CreateFrom(CorException2EventArgs args,
      ThreadsSnapshot exceptionSnapshot)
    {
      // The event type is always replaced with DEBUG_EXCEPTION_CATCH_HANDLER_FOUND, whatever type
      // the source event had.
      return new CorExceptionSnapshotEventArgs(exceptionSnapshot, args.AppDomain, args.Thread, args.Frame, args.Offset,
        CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND, args.Flags, args.CallbackType);
    }

    public CorExceptionSnapshotEventArgs(ThreadsSnapshot exceptionSnapshot, ICorDebugAppDomain appDomain,
      ICorDebugThread thread, ICorDebugFrame? frame, int offset, CorDebugExceptionCallbackType eventType, int flags,
      ManagedCallbackType callbackType) : base(appDomain, thread, frame, offset, eventType, flags, callbackType) =>
      ExceptionSnapshot = exceptionSnapshot;
  }
}
