/*
 * Builds a thread's call stack as front-end frames. CallStack casts the thread's physical adapter
 * to IFrameEnumerator, turns each engine frame into a front-end frame through the facade, and
 * keeps the resulting list. CorStackWalkerFactory lists a thread's frames by following callers
 * from the active frame. For the runtime's frames, CorStackFrameServicesFacade wraps each one in a
 * CorStackFrame that carries its index and the session.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.CorDebugThreadTools;

namespace Mono.Debugging.Win32.CorDebugThreadTools
{
  /// <summary>The engine frames of a thread, top first.</summary>
  public interface IFrameEnumerator<TFrame>
  {
    IReadOnlyList<TFrame> EnumerateFrames();
  }
}

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>Makes the front end's frame of an engine frame.</summary>
  public interface IStackFrameServicesFacade<TFrame>
  {
    IStackFrame CreateFrame(TFrame frame, int index);
  }

  /// <summary>
  /// A thread's call stack, built from its engine frames when first asked for.
  /// </summary>
  public class CallStack<TThread, TFrame> : ICallStack
  {
    private readonly IThread<TThread> myThread;
    private readonly IStackFrameServicesFacade<TFrame> myFacade;
    /// <summary>
    /// Null until Frames is first read; after that the same list is returned and never rebuilt.
    /// </summary>
    private IReadOnlyList<IStackFrame> myFrames;

    public CallStack(IThread<TThread> thread, IDebuggerSession session, IStackFrameServicesFacade<TFrame> facade)
    {
      myThread = thread;
      myFacade = facade;
    }

    /// <summary>
    /// The method group binds to Select's (element, index) overload, so each frame gets its
    /// position: 0 for the top frame, 1 for its caller, and so on. The cast throws if the thread's
    /// adapter is no IFrameEnumerator.
    /// </summary>
    public IReadOnlyList<IStackFrame> Frames =>
      myFrames ??= ((IFrameEnumerator<TFrame>) myThread.PhysicalAdapter).EnumerateFrames().Select(myFacade.CreateFrame).ToList();

    /// <summary>
    /// Null when the thread has no frames.
    /// </summary>
    public IStackFrame TopFrame => Frames.FirstOrDefault();
  }
}

namespace Mono.Debugging.Win32.CorDebugThreadTools
{
  public enum StackWalkerType
  {
    Runtime,
    Dump
  }

  public interface IStackWalker
  {
    IReadOnlyList<ICorDebugFrame> Walk(ICorDebugThread thread);
  }

  public interface IStackWalkerFactory
  {
    IStackWalker CreateStackWalker(StackWalkerType type);
  }

  /// <summary>Walks from the active frame to its callers.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStackWalkerFactory : IStackWalkerFactory, IStackWalker
  {
    /// <summary>
    /// The same instance is returned for either walker type.
    /// </summary>
    public IStackWalker CreateStackWalker(StackWalkerType type) => this;

    public IReadOnlyList<ICorDebugFrame> Walk(ICorDebugThread thread)
    {
      var frames = new List<ICorDebugFrame>();
      // Ends when GetCaller returns null. The list is empty when the thread has no active frame.
      for (var frame = thread.GetActiveFrame(); frame != null; frame = frame.GetCaller())
        frames.Add(frame);
      return frames;
    }
  }

  public static class StackWalkerTypeEx
  {
    /// <summary>
    /// Dump maps to Dump; COM maps to Runtime.
    /// </summary>
    public static StackWalkerType ToWalkerType(this DebuggerOptions.DebugKind debugKind) =>
      debugKind == DebuggerOptions.DebugKind.Dump ? StackWalkerType.Dump : StackWalkerType.Runtime;
  }
}

namespace Mono.Debugging.Win32.CallStacks
{
  /// <summary>A frame of the debuggee's call stack as the front end sees it.</summary>
  public class CorStackFrame : Backend.CallStacks.IStackFrameInternal
  {
    public CorStackFrame(ICorDebugFrame frame, int index, CorDebuggerSession session)
    {
      Frame = frame;
      Index = index;
      Session = session;
    }

    public ICorDebugFrame Frame { get; }
    public int Index { get; }
    public CorDebuggerSession Session { get; }
    public IDebuggerSession DebuggerSession => Session;
    /// <summary>
    /// A new adapter is built on each read, and its constructor queries the runtime again.
    /// </summary>
    public Backend.CallStacks.IFramePhysicalAdapter PhysicalAdapter => new CorFramePhysicalAdapter(this);

    /// <summary>
    /// Each step is a runtime call: function, then module, then assembly, then app domain, then its
    /// ID.
    /// </summary>
    public ulong GetAppDomainId() => Frame.GetFunction().GetModule().GetAssembly().GetAppDomain().GetID();
  }

  public static class CorStackFrameEx
  {
    /// <summary>
    /// Throws InvalidCastException for a frame that is not a CorStackFrame. CorILFrame returns null
    /// when the frame is not an IL frame.
    /// </summary>
    public static ICorDebugFrame CorFrame(this IStackFrame frame) => ((CorStackFrame) frame).Frame;
    public static ICorDebugILFrame CorILFrame(this IStackFrame frame) => frame.CorFrame() as ICorDebugILFrame;
  }

  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStackFrameServicesFacade : Backend.CallStacks.IStackFrameServicesFacade<ICorDebugFrame>
  {
    private readonly CorDebuggerSession mySession;

    public CorStackFrameServicesFacade(CorDebuggerSession session)
    {
      mySession = session;
    }

    public IStackFrame CreateFrame(ICorDebugFrame frame, int index) => new CorStackFrame(frame, index, mySession);
  }
}
