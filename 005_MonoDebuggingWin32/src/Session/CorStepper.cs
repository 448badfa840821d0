using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers
{
  /// <summary>
  /// A step about to start: the thread, its stepper and the range of the current sequence point.
  /// </summary>
  public class CorStepContext
  {
    public CorStepContext(CorThread thread, ICorDebugStepper stepper, [CanBeNull] IMetadataMethod method, COR_DEBUG_STEP_RANGE? currentSequencePoint)
    {
      Thread = thread;
      Stepper = stepper;
      Method = method;
      CurrentSequencePoint = currentSequencePoint;
    }

    public CorThread Thread { get; }
    public ICorDebugStepper Stepper { get; }
    [CanBeNull] public IMetadataMethod Method { get; }
    public COR_DEBUG_STEP_RANGE? CurrentSequencePoint { get; }

    /// <summary>The step from where the thread is now: the range of the sequence point of its active frame.</summary>
    public static CorStepContext Create(CorDebuggerSession session, CorThread thread, ICorDebugStepper stepper)
    {
      var frame = thread.Thread.GetActiveFrame();
      var point = frame == null ? null : FrameUtil.GetSequencePoint(frame, false, session, false);
      var method = frame?.GetFunction().GetMethodInfo(session)?.Method;
      return new CorStepContext(thread, stepper, method, point?.Range);
    }
  }

  /// <summary>
  /// What the runtime reported when a step completed.
  /// </summary>
  public class CorAfterStepState
  {
    private readonly CorDebuggerSession mySession;

    private CorAfterStepState(CorDebuggerSession session, CorThread thread, ICorDebugStepper stepper, CorDebugStepReason reason)
    {
      mySession = session;
      Thread = thread;
      Stepper = stepper;
      StepReason = reason;
      Frame = thread.Thread.GetActiveFrame();
      MethodInfo = Frame?.GetFunction().GetMethodInfo(session);
    }

    public CorThread Thread { get; }
    public ICorDebugStepper Stepper { get; }
    public CorDebugStepReason StepReason { get; }
    [CanBeNull] public ICorDebugFrame Frame { get; }
    [CanBeNull] public CorMethodInfo MethodInfo { get; }
    [CanBeNull] public IMetadataMethod Method => MethodInfo?.Method;

    /// <summary>The next step from where this one ended, with a new stepper of the thread.</summary>
    public CorStepContext CreateStepContext() => CorStepContext.Create(mySession, Thread, Thread.Thread.CreateStepper());

    public static CorAfterStepState CreateState(CorDebuggerSession session, CorThread thread, ICorDebugStepper stepper, CorDebugStepReason reason) =>
      new CorAfterStepState(session, thread, stepper, reason);
  }

  public class CorThreadSteppingState
  {
    /// <summary>The user stepped into a call that the debugger stepped past: step into the next call.</summary>
    public bool AutoStepInto { get; set; }
  }

  /// <summary>
  /// The steps in progress, one stepper of the runtime each. A step goes to the additional steppers
  /// by priority, a completed step to the step handlers, which may keep stepping.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStepper
  {
    private readonly CorDebuggerSession mySession;
    private readonly List<ICorDebugStepper> myActiveSteppers = new List<ICorDebugStepper>();
    private readonly Dictionary<ICorDebugThread, CorThreadSteppingState> mySteppingStates = new Dictionary<ICorDebugThread, CorThreadSteppingState>();

    public CorStepper(CorDebuggerSession session)
    {
      mySession = session;
    }

    [Injected] public IEnumerable<IAdditionalStepper<ICorThread, CorStepContext>> Steppers { get; protected internal set; }
    [Injected] public IEnumerable<IStepHandler<ICorThread, CorAfterStepState, CorStepContext>> StepHandlers { get; protected internal set; }

    public CorThreadSteppingState GetSteppingState(ICorDebugThread thread)
    {
      if (!mySteppingStates.TryGetValue(thread, out var state))
        mySteppingStates[thread] = state = new CorThreadSteppingState();
      return state;
    }

    public void StepOver(CorStepContext context) => Step(context, false);
    public void StepInto(CorStepContext context) => Step(context, true);

    public void StepOut(CorStepContext context)
    {
      myActiveSteppers.Add(context.Stepper);
      context.Stepper.StepOut_();
    }

    private void Step(CorStepContext context, bool isInto)
    {
      myActiveSteppers.Add(context.Stepper);
      foreach (var stepper in Steppers.OrderByDescending(s => s.Priority))
        if (isInto ? stepper.TryStepInto(context) : stepper.TryStepOver(context))
          return;
      context.Stepper.Step(isInto ? 1 : 0);
      mySession.ThreadsManager.ContinueWithTimeStamp();
    }

    public void DeactivateAll()
    {
      foreach (var stepper in myActiveSteppers)
        stepper.Deactivate();
      myActiveSteppers.Clear();
    }

    /// <summary>True when a handler took the step over, so no stop is reported.</summary>
    public bool HandleStepComplete(CorThread thread, CorAfterStepState state)
    {
      myActiveSteppers.Remove(state.Stepper);
      foreach (var handler in StepHandlers)
        if (handler.TryStepComplete(state))
          return true;
      return false;
    }
  }
}
