/*
 * Invokes a constructor of a possibly generic type in the debuggee, creating the object and
 * running the given function with its arguments.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  public class CorParameterizedConstructorMethodCall : CorParameterizedMethodCall
  {
    /// <summary>
    /// A constructor takes no method generic arguments, so an empty array is passed and TypeArgs
    /// holds only the type arguments.
    /// </summary>
    public CorParameterizedConstructorMethodCall(CorDebuggerSession session, ICorDebugFunction function,
      ICorDebugType[] typeArgs, ICorDebugValue[] args, IThread thread, IValueFetchOptions evaluationOptions,
      ICorDebugEval eval) : base(session, function, typeArgs, Array.Empty<ICorDebugType>(), args,
      thread, evaluationOptions, eval)
    {
    }

    protected override void RuntimeInvoke()
    {
      ICorDebugEvalEx.NewParameterizedObject(_eval, Function, TypeArgs, Args);
    }
  }
}
