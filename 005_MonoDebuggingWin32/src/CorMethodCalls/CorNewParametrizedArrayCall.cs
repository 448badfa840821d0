/*
 * Creates a one-dimensional array in the debuggee through ICorDebugEval2.NewParameterizedArray.
 * Because the element type is a full ICorDebugType, it can be a generic instance.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  public class CorNewParametrizedArrayCall : CorCall
  {
    private readonly ICorDebugType myElemType;
    private readonly int mySize;

    public CorNewParametrizedArrayCall(CorDebuggerSession session, ICorDebugType elemType, int size,
      IThread thread,
      IValueFetchOptions options, ICorDebugEval eval) : base(session, thread, options, eval)
    {
      myElemType = elemType;
      mySize = size;
    }

    protected override void RuntimeInvoke()
    {
      // The unchecked cast means a negative size such as -2 becomes 4294967294 instead of
      // throwing.
      uint uiSize = unchecked((uint) mySize);
      // The arguments are rank 1, one dimension of uiSize elements and lower bound 0. Any failed
      // HRESULT is raised with the requested size in the message.
      HResultsEx.AssertSucceeded(_eval.QueryInterface<ICorDebugEval2>()
          .NewParameterizedArray(myElemType, 1, uiSize, 0
          ),
        $"Could not create a new array of size {mySize:N0}.");
    }

    protected override string GetDescription()
    {
      string metadataType = CorMetadataUtil.GetMetadataType(myElemType, Session).FullName;
      return $"NewParametrizedArray size: {mySize}, myElemType:{metadataType}";
    }
  }
}
