/*
 * Returns true only when the unhandled exception's runtime type full name is exactly
 * System.Threading.ThreadAbortException, letting the session continue past it.
 */
using Mono.Debugging.Autofac;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Exceptions;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class ThreadAbortedExceptionHandler : ISoftDebuggerUnhandledExceptionHandler
{
    public bool ShouldContinueOnException(ObjectMirror exception)
    {
        var value = (Value) exception;
        return value.Type.FullName == "System.Threading.ThreadAbortException";
    }
}
