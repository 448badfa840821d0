/*
 * Base for evaluations that call a runtime function in the debuggee. It keeps the function, its
 * argument values and the type and method generic arguments that derived calls pass to the eval.
 * Metadata for the function is looked up through the session on first use, and GetMethodInfo turns
 * it into a cached DisabledToInvokeMethodInfo. The static helpers turn debugger types into display
 * names, using "[Unknown type]" for null entries, and FormatGenerics wraps those names as a
 * generic argument list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Client.DisabledToInvokeMethods;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  public abstract class CorMethodCall : CorCall, IInterpretableCall, IDisableableMethodCall
  {
    public const string UnknownTypeName = "[Unknown type]";
    protected const string UnknownMethodName = "[Unknown method]";

    public ICorDebugValue[] Args { get; }

    /// <summary>
    /// Type generic arguments come first, then method generic arguments: for
    /// List&lt;int&gt;.M&lt;string&gt; this yields [int, string]. A new array is built on every
    /// read.
    /// </summary>
    protected ICorDebugType[] TypeArgs => CollectionUtil.Concat(TypeGenericArgs, MethodGenericArgs).ToArray();

    public ICorDebugFunction Function { get; }
    public ICorDebugType[] TypeGenericArgs { get; }
    public ICorDebugType[] MethodGenericArgs { get; }
    protected Lazy<MethodSpecification> LazyMethodSpecification { get; }
    [CanBeNull] private DisabledToInvokeMethodInfo? myDisabledMethodInfo;
    private CorDebuggerSession Session => base.Session;

    protected CorMethodCall([NotNull] CorDebuggerSession corDebuggerSession, ICorDebugFunction corDebugFunction,
      ICorDebugType[] typeGenericArgs, ICorDebugType[] methodGenericArgs, ICorDebugValue[] args, IThread thread,
      IValueFetchOptions options, ICorDebugEval eval) : base(corDebuggerSession, thread, options, eval)
    {
      Args = args;
      Function = corDebugFunction;
      TypeGenericArgs = typeGenericArgs;
      MethodGenericArgs = methodGenericArgs;
      // The metadata lookup is deferred until a method info first reads Value, and then it runs
      // once.
      LazyMethodSpecification = new(() => CorMetadataUtil.GetMethodInfo(Function, Session));
    }


    protected IEnumerable<string> GetTypeNames(ICorDebugType[] type)
    {
      return GetTypeNames(Session, type);
    }

    public static IEnumerable<string> GetTypeNames([NotNull] CorDebuggerSession session,
      [NotNull] ICorDebugType[] types)
    {
      return types.Select(t => t != null ? CorDebuggerSessionEx.GetTypeName(session, t) : UnknownTypeName);
    }

    protected IEnumerable<string> GetValueTypeNames(ICorDebugValue[] values)
    {
      return values.Select(val =>
        val != null ? CorDebuggerSessionEx.GetTypeName(Session, ICorDebugValueEx.GetExactType(val)) : UnknownTypeName);
    }

    public static string FormatGenerics(IEnumerable<string> typeNames)
    {
      string tparms = typeNames.AggregateString(", ");
      // For names Int32 and String this gives "<Int32, String>". An empty sequence gives "", so
      // non-generic names get no brackets.
      return tparms.IsNullOrEmpty() ? "" : "<{0}>".FormatEx(tparms);
    }

    public DisabledToInvokeMethodInfo GetMethodInfo()
    {
      // The first call stores its result, so the conversion to the lite method runs once per call
      // object.
      if (myDisabledMethodInfo.HasValue)
      {
        return myDisabledMethodInfo.Value;
      }

      var liteMethod = Mono.Debugging.MetadataLite.JetMetadataLite.JetMetadataToLite.ToLite(LazyMethodSpecification.Value.Method, LazyMethodSpecification.Value.OwnerType);
      DisabledToInvokeMethodInfo res = new DisabledToInvokeMethodInfo(liteMethod);
      myDisabledMethodInfo = res;
      return res;
    }
  }
}
