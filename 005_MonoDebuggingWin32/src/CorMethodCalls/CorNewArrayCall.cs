/*
 * Creates a one-dimensional array in the debuggee through an ICorDebugEval. The element kind is
 * given by a CorElementType, and class elements can also take an ICorDebugClass.
 */
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  public class CorNewArrayCall : CorCall
  {
    private readonly CorElementType myElemType;
    [CanBeNull] private readonly ICorDebugClass myCorElemClass;
    private readonly int mySize;

    public CorNewArrayCall([NotNull] CorDebuggerSession corDebuggerSession, CorElementType elemType,
      [CanBeNull] ICorDebugClass corElemClass, int size, [NotNull] IThread thread, [NotNull] IValueFetchOptions options,
      [NotNull] ICorDebugEval eval) : base(corDebuggerSession, thread, options, eval)
    {
      myElemType = elemType;
      myCorElemClass = corElemClass;
      mySize = size;
    }

    protected override void RuntimeInvoke()
    {
      // The unchecked cast does not test the range, so a negative size such as -1 becomes
      // 4294967295 before it reaches the runtime.
      uint size = unchecked((uint) mySize);
      // The arguments are rank 1, one dimension of size elements and lower bound 0. A failed
      // HRESULT is reported with the requested size formatted with digit grouping.
      HResultsEx.AssertSucceeded( _eval.QueryInterface<ICorDebugEval>().NewArray(myElemType, myCorElemClass, 1, size, 0),
        $"Could not create a new array of size {mySize:N0}.");
    }

    protected override string GetDescription()
    {
      string metadataType = (myCorElemClass == null ? null : CorMetadataUtil.GetMetadataType(myCorElemClass, Session).FullName) ?? "null";
      return $"NewArray size: {mySize}, myCorElemClass: {metadataType}, elemType: {myElemType}";
    }
  }
}
