/*
 * Creates a string object in the debuggee that holds the given text.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  public class CorNewStringCall : CorCall
  {
    private readonly string myString;

    public CorNewStringCall(CorDebuggerSession corDebuggerSession, string @string, IThread thread,
      IValueFetchOptions options,
      ICorDebugEval eval) : base(corDebuggerSession, thread, options, eval)
    {
      myString = @string;
    }

    protected override void RuntimeInvoke()
    {
      // QI returns null when the eval does not implement ICorDebugEval2. In that case the older
      // NewString call, which takes no explicit length, is used.
      ICorDebugEval2? eval = _eval.QI<ICorDebugEval2>();
      if (eval != null)
      {
        // The length counts UTF-16 code units, so "héllo" passes 5.
        HResultsEx.AssertSucceeded(eval.NewStringWithLength(myString, (uint) myString.Length),
          "eval.NewString(((ushort*)pch), uint iLength)");
      }
      else
      {
        HResultsEx.AssertSucceeded(_eval.NewString(myString), "eval.NewString(((ushort*)pch))");
      }
    }

    protected override string GetDescription()
    {
      // The description puts the full string text in without quotes.
      return "NewString " + myString;
    }
  }
}
