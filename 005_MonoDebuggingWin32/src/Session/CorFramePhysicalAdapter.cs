/*
 * Describes a runtime frame to the evaluator. The constructor reads the frame's method and splits
 * the runtime's generic arguments between its class and its method, mapping each to a reified type
 * through the session's CorTypeUniverse. GetFrameInfo collects what compiling an expression in
 * that frame needs: the module's metadata, the method token, the current IL offset, the symbol
 * reader's method, the user objects and the method's version. IStackFrameEx supplies the casts
 * from front-end frames and sessions to their Cor types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// What the runtime tells of a frame: its method and the type arguments of its class and method,
  /// and, for the compiler, its module, IL offset and symbols.
  /// </summary>
  public class CorFramePhysicalAdapter : IFramePhysicalAdapter, ICompilationInfoProvider
  {
    public CorFramePhysicalAdapter(CorStackFrame frame)
    {
      // Null when GetMethodInfo finds no method info.
      Method = frame.Frame.GetFunction().GetMethodInfo(frame.Session)?.Method;
      var universe = frame.Session.GetComponent<CorTypeUniverse>();
      // Stays empty when the frame does not support ICorDebugILFrame2, which leaves both argument
      // lists empty.
      var arguments = new ICorDebugType[0];
      frame.Frame.QI<ICorDebugILFrame2>()?.EnumerateTypeParameters(out arguments);
      // The runtime lists the class's arguments first, then the method's.
      var typeCount = Method?.DeclaringType.TypeParameters.Length ?? 0;
      // Example: for Dictionary<K,V>.M<T>, the runtime gives [K, V, T]. With typeCount 2, the
      // class gets [K, V] and the method gets [T]. With no Method, typeCount is 0 and every
      // argument goes to the method.
      TypeGenericArguments = arguments.Take(typeCount).Select(t => (IReifiedType) universe.GetReifiedType(t)).ToList();
      MethodGenericArguments = arguments.Skip(typeCount).Select(t => (IReifiedType) universe.GetReifiedType(t)).ToList();
    }

    public IMetadataMethod Method { get; }
    /// <summary>
    /// Always null here.
    /// </summary>
    public IReifiedType ContainingType => null;
    public IReadOnlyList<IReifiedType> TypeGenericArguments { get; }
    public IReadOnlyList<IReifiedType> MethodGenericArguments { get; }

    public MethodInfoForCompilation GetFrameInfo(IStackFrame frame, IValueFetchOptions options)
    {
      var session = frame.GetSessionInternal();
      var function = frame.CorFrame().GetFunction();
      var module = session.AppDomainsManager.GetOrCreateModuleInfo(function.GetModule());
      // Only the IP is used; the mapping result is discarded.
      var (ip, _) = frame.CorILFrame().GetIPAndMappingResult();
      // When the module has no symbol reader, the method's symbols are null as well. The version
      // number distinguishes edit-and-continue versions of the same token.
      return new MethodInfoForCompilation(new DebuggerModuleMetadata(module.Metadata.MetadataAssembly), (int) function.GetToken(), (int) ip, null,
        module.Reader?.GetMethod(function.GetToken()), module.Reader, session.GetComponent<IUserObjects<ICorValue>>().GetUserObjects(options),
        (int) function.GetVersionNumber());
    }
  }

  public static class IStackFrameEx
  {
    /// <summary>
    /// Throws for a frame that does not implement IStackFrameInternal.
    /// </summary>
    public static IStackFrameInternal ToInternal(IStackFrame frame) => (IStackFrameInternal) frame;

    public static CorDebuggerSession GetSessionInternal(this IStackFrame frame) => (CorDebuggerSession) frame.DebuggerSession;

    /// <summary>
    /// Members for any IDebuggerSession; each one casts the session to CorDebuggerSession, which
    /// throws for other sessions.
    /// </summary>
    extension(IDebuggerSession session)
    {
      public CorQueuedTasks QueuedTasks => ((CorDebuggerSession) session).QueuedTasks;
      public ITypeUniverse TypeUniverse => ((CorDebuggerSession) session).GetComponent<CorTypeUniverse>();
    }

    extension(Backend.Values.IValueServicesFacade<ICorValue> services)
    {
      /// <summary>Wraps a debuggee value handed out by the runtime for the session's value services.</summary>
      public Func<ICorDebugValue, ICorValue> ValueFactory => SimpleCorValue.Create;
    }
  }
}
