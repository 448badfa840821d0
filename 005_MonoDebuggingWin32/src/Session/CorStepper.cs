using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers
{
  /// <summary>
  /// What the runtime reported when a step completed.
  /// </summary>
  public class CorAfterStepState
  {
    private CorAfterStepState(CorDebuggerSession session, CorThread thread, ICorDebugStepper stepper, CorDebugStepReason reason)
    {
      Session = session;
      Thread = thread;
      Stepper = stepper;
      Reason = reason;
    }

    public CorDebuggerSession Session { get; }
    public CorThread Thread { get; }
    public ICorDebugStepper Stepper { get; }
    public CorDebugStepReason Reason { get; }

    public static CorAfterStepState CreateState(CorDebuggerSession session, CorThread thread, ICorDebugStepper stepper, CorDebugStepReason reason) =>
      new CorAfterStepState(session, thread, stepper, reason);
  }

  public interface ICorStepHandler
  {
    bool TryStepComplete(CorAfterStepState state);
  }

  /// <summary>
  /// The steps in progress, one stepper of the runtime each; a completed step goes to the step
  /// handlers, which may keep stepping.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStepper
  {
    private readonly List<ICorDebugStepper> myActiveSteppers = new List<ICorDebugStepper>();
    private readonly IEnumerable<ICorStepHandler> myStepHandlers;

    public CorStepper(IEnumerable<ICorStepHandler> stepHandlers)
    {
      myStepHandlers = stepHandlers;
    }

    public IReadOnlyList<ICorDebugStepper> ActiveSteppers => myActiveSteppers;

    public void Activate(ICorDebugStepper stepper) => myActiveSteppers.Add(stepper);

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
      foreach (var handler in myStepHandlers)
        if (handler.TryStepComplete(state))
          return true;
      return false;
    }
  }
}
