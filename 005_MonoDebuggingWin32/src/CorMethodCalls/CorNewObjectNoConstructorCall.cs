/*
 * Allocates an object of a possibly generic class in the debuggee without running a constructor,
 * passing the class and its type arguments to the eval. The description renders this as a call to
 * a parameterless .ctor.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  public class CorNewObjectNoConstructorCall : CorCall
  {
    private readonly ICorDebugClass myClassWithDefaultCtor;
    private readonly ICorDebugType[] myTypeArgs;

    public CorNewObjectNoConstructorCall(CorDebuggerSession corDebuggerSession, ICorDebugClass classWithDefaultCtor,
      ICorDebugType[] typeArgs, IThread thread, IValueFetchOptions options, ICorDebugEval eval) : base(
      corDebuggerSession, thread, options, eval)
    {
      myClassWithDefaultCtor = classWithDefaultCtor;
      myTypeArgs = typeArgs;
    }

    protected override void RuntimeInvoke()
    {
      ICorDebugEvalEx.NewParameterizedObjectNoConstructor(_eval, myClassWithDefaultCtor, myTypeArgs);
    }

    public override string Description => GetDescription();

    protected override string GetDescription()
    {
      // The type arguments are used twice: once to resolve the class's metadata name, and again,
      // formatted as <...>, appended after that name.
      var types = CorMethodCall.GetTypeNames(Session, myTypeArgs);
      string className = CorMetadataUtil.GetMetadataType(myClassWithDefaultCtor, Session, myTypeArgs).FullName;
      return $"default constructor {className}{CorMethodCall.FormatGenerics(types)}::.ctor()";
    }
  }
}
