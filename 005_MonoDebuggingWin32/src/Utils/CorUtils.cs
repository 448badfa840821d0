using System;
using System.IO;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32.DFA.TypeReplace;

namespace Mono.Debugging.Win32.Utils
{
  public static class CorSymbolUtil
  {
    /// <summary>The debug symbols of the function's method, when its module has symbols.</summary>
    [CanBeNull]
    public static IManagedSymbolMethod GetSymbolMethod(ICorDebugFunction function, CorDebuggerSession session, bool canGetInfoFromHost) =>
      session.AppDomainsManager.TryGetModuleInfo(function.GetModule())?.Reader?.GetMethod(function.GetToken());

    [CanBeNull]
    public static IManagedSymbolMethod GetSymbolMethod(this ICorDebugFunction function, CorDebuggerSession session) => GetSymbolMethod(function, session, false);
  }

  public static class CorFunctionBodyEx
  {
    /// <summary>The IL of the function's method, read from its module file.</summary>
    public static bool TryReadIlMethodBody(this ICorDebugFunction function, CorDebuggerSession session, out MethodBody methodBody, bool debugLog = true)
    {
      methodBody = null;
      var info = function.GetMethodInfo(session);
      if (info == null)
        return false;
      using (var reader = info.Method.Assembly.CreateImageBodyReader())
        methodBody = reader.GetMethodBody(info.Method) as MethodBody;
      return methodBody != null;
    }

    /// <summary>The MoveNext of a compiler-made async or iterator state machine.</summary>
    public static bool IsStateMachineMoveNextMethod(this ICorDebugFunction function, CorDebuggerSession session)
    {
      var method = function.GetMethodInfo(session)?.Method;
      return method != null && (method.IsAsyncStateMachineMoveNext() || method.IsEnumeratorStateMachineMoveNext());
    }

    public static string GetFriendlyThreadName(this ICorDebugThread thread, CorDebuggerSession session) => $"Thread #{thread.GetThreadId()}";
  }

  public static class BreakEventsUtil
  {
    /// <summary>A catchpoint breaks unless it is disabled or only for user code and the exception is not there.</summary>
    public static bool ShouldContinueOnCatchpoint(Catchpoint catchpoint, bool exceptionOccursInUserCode, ILogger logger, CorDebuggerSession session,
      IStackFrame topFrame, ICorDebugValue currentException) =>
      !catchpoint.Enabled || catchpoint.JustMyCode && !exceptionOccursInUserCode;
  }

  public static class TypeNamingUtil
  {
    /// <summary>"System.Collections.Generic.List`1[[System.Int32, mscorlib]], mscorlib" becomes "System.Collections.Generic.List`1".</summary>
    public static string NormalizeTypeName(string typeName)
    {
      var end = typeName.IndexOfAny(new[] { '[', ',' });
      return (end < 0 ? typeName : typeName.Substring(0, end)).Trim();
    }
  }

  public class CorMethodInfo
  {
    public CorMethodInfo(IMetadataMethod method)
    {
      Method = method;
    }

    public IMetadataMethod Method { get; }
  }

  /// <summary>A sequence point of a frame's method: its IL range and its document.</summary>
  public class CorSequencePoint
  {
    public CorSequencePoint(Debugger.Common.ManagedSymbols.IManagedSymbolDocument document, bool isHidden, COR_DEBUG_STEP_RANGE range)
    {
      Document = document;
      IsHidden = isHidden;
      Range = range;
    }

    public Debugger.Common.ManagedSymbols.IManagedSymbolDocument Document { get; }
    public bool IsHidden { get; }
    public COR_DEBUG_STEP_RANGE Range { get; }
  }

  public static class CorFunctionEx
  {
    /// <summary>The metadata of the function's method, from its module's metadata.</summary>
    [CanBeNull]
    public static CorMethodInfo GetMethodInfo(this ICorDebugFunction function, CorDebuggerSession session)
    {
      var method = CorMetadataUtil.GetMetadataMethod(session, function.GetModule(), function.GetToken());
      return method == null ? null : new CorMethodInfo(method);
    }

    public static bool Exists(this string path) => File.Exists(path);
  }

  public static class FrameUtil
  {
    /// <summary>
    /// The sequence point the frame's IL offset is in: the last one starting at or before it, up to
    /// the next one; null where the method has no symbols.
    /// </summary>
    [CanBeNull]
    public static CorSequencePoint GetSequencePoint(ICorDebugFrame frame, bool allowHidden, CorDebuggerSession session, bool stepInAfterExternalCode)
    {
      if (!(frame is ICorDebugILFrame ilFrame))
        return null;
      var method = CorSymbolUtil.GetSymbolMethod(frame.GetFunction(), session, false);
      if (method == null)
        return null;
      var (ip, _) = ilFrame.GetIPAndMappingResult();
      var points = method.SequencePoints.OrderBy(p => p.IlOffset).ToList();
      var index = points.FindLastIndex(p => p.IlOffset <= ip);
      if (index < 0 || !allowHidden && points[index].IsHidden)
        return null;
      var end = index + 1 < points.Count ? points[index + 1].IlOffset : int.MaxValue;
      var document = points[index].Document;
      return new CorSequencePoint(new Debugger.Common.ManagedSymbols.PdbSymbols.ManagedPdbSymbolDocument(document, method.Reader, null), points[index].IsHidden,
        new COR_DEBUG_STEP_RANGE { startOffset = (uint) points[index].IlOffset, endOffset = (uint) end });
    }

    /// <summary>The frames of the thread from the active one down to the given one, not including it.</summary>
    private static System.Collections.Generic.IEnumerable<ICorDebugFrame> FramesBefore(ICorDebugThread thread, ICorDebugFrame frame)
    {
      for (var current = thread.GetActiveFrame(); current != null && current != frame; current = current.GetCaller())
        yield return current;
    }

    public static bool HasUserCodeFramesBefore(ICorDebugThread thread, ICorDebugFrame frame, CorDebuggerSession session, CorExternalCodeInfoProvider provider) =>
      FramesBefore(thread, frame).Any(f => provider.GetFrameInfo(f) == ExternalCodeInfo.UserCode);

    /// <summary>A stop in System.Diagnostics.Debugger.Launch, which the debuggee calls to be attached to.</summary>
    public static bool IsDebuggerLaunch(ICorDebugFrame frame, CorDebuggerSession session)
    {
      var method = frame.GetFunction().GetMethodInfo(session)?.Method;
      return method?.Name == "Launch" && method.DeclaringType.FullyQualifiedName == "System.Diagnostics.Debugger";
    }
  }
}
