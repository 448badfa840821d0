/*
 * Wraps a runtime debugger thread so that threads compare and hash by the wrapped thread object.
 * Create maps null to null, so callers that convert lists of engine threads need no separate null
 * check.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Utils;


namespace Mono.Debugging.Win32.Threads {

/// <summary>
/// Represents a thread of a <see cref="CorDebuggerSession"/>.
/// </summary>
public class CorThread : ICorThread {
  public ICorDebugThread Thread { get; }

  public uint ThreadId => Thread.GetThreadId();

  public CorDebugThreadState GetDebugState() => Thread.GetDebugState();

  /// <inheritdoc />
  public override bool Equals(object obj) {
    // Equality and the hash both come from the wrapped thread, so two wrappers built separately
    // around equal thread objects count as one key in sets and dictionaries.
    if (!(obj is CorThread otherThread))
      return false;

    return otherThread.Thread.Equals(Thread);
  }

  /// <inheritdoc />
  public override int GetHashCode() {
    return Thread.GetHashCode();
  }

  private CorThread(ICorDebugThread thread) {
    Thread = thread;
  }

  /// <summary>
  /// Creates multiple <see cref="CorThread"/>s from <see cref="ICorDebugThread"/>s.
  /// </summary>
  [CanBeNull, ContractAnnotation("null => null; notnull => notnull")]
  public static CorThread Create([CanBeNull] ICorDebugThread thread) {
    if (thread == null)
      return null;

    return new CorThread(thread);
  }
}

}
