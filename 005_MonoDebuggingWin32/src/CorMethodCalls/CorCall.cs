using System;
using System.Linq;
using System.Threading;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.CorMethodCalls
{
  /// <summary>A call of a function with argument values, which the IL interpreter may run instead of the debuggee.</summary>
  public interface IInterpretableCall
  {
    ICorDebugFunction Function { get; }
    ICorDebugValue[] Args { get; }
  }

  /// <summary>
  /// An evaluation in the debuggee: it is set up on the runtime's evaluation object, the debuggee
  /// runs it, and the runtime's eval-complete or eval-exception callback ends it.
  /// </summary>
  public abstract class CorCall : ICorEvalCallbacks
  {
    protected readonly ICorDebugEval _eval;
    private readonly ManualResetEventSlim myFinished = new ManualResetEventSlim();
    private EvaluationInfo myInfo;
    private bool myThrew;

    protected CorCall(CorDebuggerSession session, IThread thread, IValueFetchOptions options, ICorDebugEval eval)
    {
      Session = session;
      Thread = thread;
      Options = options;
      _eval = eval;
    }

    protected CorDebuggerSession Session { get; }
    public IThread Thread { get; }
    public IValueFetchOptions Options { get; }
    public virtual string Description => GetDescription();

    protected abstract void RuntimeInvoke();
    protected abstract string GetDescription();

    /// <summary>Sets the evaluation up and lets the debuggee run it.</summary>
    public void Invoke()
    {
      myInfo = new EvaluationInfo(Description);
      Session.AddSink(this);
      Session.EvaluationInfos.Add(myInfo);
      RuntimeInvoke();
      Session.ThreadsManager.ContinueWithTimeStamp();
    }

    /// <summary>The value the evaluation gave; throws when it threw in the debuggee or did not end in time.</summary>
    public ICorDebugValue WaitForResult(TimeSpan timeout)
    {
      if (!myFinished.Wait(timeout))
        throw new TimeoutException($"Evaluation {Description} did not complete");
      if (myThrew)
        throw new InvalidOperationException($"Evaluation {Description} threw {_eval.GetResult()}");
      return _eval.GetResult();
    }

    public void OnComplete(object sender, CorEvalEventArgs e) => Finish(e, false);

    public void OnException(object sender, CorEvalEventArgs e) => Finish(e, true);

    private void Finish(CorEvalEventArgs e, bool threw)
    {
      if (e.Eval != _eval)
        return;
      myThrew = threw;
      Session.RemoveSink(this);
      Session.EvaluationInfos.Remove(myInfo);
      myFinished.Set();
    }
  }

  /// <summary>A call of a function with its type's and its own generic arguments.</summary>
  public class CorParameterizedMethodCall : CorMethodCall
  {
    public CorParameterizedMethodCall(CorDebuggerSession session, ICorDebugFunction function, ICorDebugType[] typeGenericArgs,
      ICorDebugType[] methodGenericArgs, ICorDebugValue[] args, IThread thread, IValueFetchOptions options, ICorDebugEval eval)
      : base(session, function, typeGenericArgs, methodGenericArgs, args, thread, options, eval)
    {
    }

    protected override void RuntimeInvoke() => ICorDebugEvalEx.CallParameterizedFunction(_eval, Function, TypeArgs, Args);

    protected override string GetDescription()
    {
      var method = LazyMethodSpecification.Value;
      var owner = method?.OwnerType.FullName ?? UnknownTypeName;
      var name = method?.Method.Name ?? UnknownMethodName;
      return $"{owner}.{name}{FormatGenerics(GetTypeNames(MethodGenericArgs))}({string.Join(", ", GetValueTypeNames(Args))})";
    }
  }
}

namespace Mono.Debugging.Win32
{
  public static class CorMetadataUtil
  {
    /// <summary>The method of the function, from its module's metadata; null when the module has none.</summary>
    public static MethodSpecification GetMethodInfo(ICorDebugFunction function, CorDebuggerSession session)
    {
      var method = Utils.CorFunctionEx.GetMethodInfo(function, session)?.Method;
      return method == null ? null : new MethodSpecification(method);
    }

    public static IMetadataType GetMetadataType(ICorDebugClass corClass, CorDebuggerSession session, ICorDebugType[] typeArgs = null) =>
      session.AppDomainsManager.TryGetModuleInfo(corClass.GetModule())?.Metadata?.MetadataAssembly.GetTypes()
        .FirstOrDefault(t => t.Token.Value == corClass.GetToken())?.ToClassType();

    /// <summary>A type of no class (a primitive, a string, an array) is the runtime library's type of its element type.</summary>
    public static IMetadataType GetMetadataType(ICorDebugType type, CorDebuggerSession session)
    {
      if (type.GetClass() != null)
        return GetMetadataType(type.GetClass(), session);
      type.EnumerateTypeParameters(out var arguments);
      return type.GetElementType() == CorElementType.ELEMENT_TYPE_SZARRAY
        ? GetMetadataType(arguments[0], session)?.MakeArrayType()
        : session.GetComponent<Evaluation.CorMetadataHolder>().MetadataLoader.GetWellKnownType((ElementType) type.GetElementType()).ToClassType();
    }

    public static IMetadataMethod GetMetadataMethod(CorDebuggerSession session, ICorDebugModule module, uint token) =>
      session.AppDomainsManager.TryGetModuleInfo(module)?.Metadata?.MetadataAssembly.GetTypes().SelectMany(t => t.GetMethods())
        .FirstOrDefault(m => m.Token.Value == token);
  }

  public static class CorDebuggerSessionEx
  {
    public static string GetTypeName(CorDebuggerSession session, ICorDebugType type) =>
      CorMetadataUtil.GetMetadataType(type, session)?.FullName ?? CorMethodCalls.CorMethodCall.UnknownTypeName;
  }
}
