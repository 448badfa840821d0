/*
 * Steps through managed code by sequence points for the Cor debugger session. TryStepInto and
 * TryStepOver arm the context's stepper with the current sequence point's range and resume the
 * process. TryStepComplete runs on each step-complete event and decides whether the stop lands on
 * a location the user should see. If it does not, it issues another step or step-out and resumes,
 * returning true. It returns false when this stepper leaves the event alone. Per-thread stepping
 * state from CorStepper carries the AutoStepInto flag from one event to the next. TryStepOut
 * always declines.
 */
using System;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class SequencePointsStepper : IAdditionalStepper<ICorThread, CorStepContext>,
    IStepHandler<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;
    private readonly CorStepper myCorStepper;
    private readonly ILogger myLogger;

    private readonly bool myIsOsXArm64Process;

    public SequencePointsStepper(CorDebuggerSession session, CorStepper corStepper, ILogger logger)
    {
      mySession = session;
      myCorStepper = corStepper;
      myLogger = logger;

      myIsOsXArm64Process = PlatformUtil.RuntimePlatform == PlatformUtil.Platform.MacOsX &&
                            ProcessorUtil.ProcessArchitecture == JetArchitecture.ARM64;
    }

    public int Priority { get; } = 50;

    public bool TryStepInto(CorStepContext stepContext) => TryStep(stepContext, true);
    public bool TryStepOver(CorStepContext stepContext) => TryStep(stepContext, false);

    public bool TryStep(CorStepContext stepContext, bool isInto)
    {
      myLogger.Trace($"Trying to step ({nameof(isInto)} = {isInto})");

      // GetValueOrDefault yields a zero-valued range when there is no sequence point. That value
      // only feeds the trace lines; the actual step checks HasValue.
      var currentSequencePoint = stepContext.CurrentSequencePoint.GetValueOrDefault();

      myLogger.Trace($"Current sequence point: {currentSequencePoint.startOffset}, {currentSequencePoint.endOffset}");
      myLogger.Trace($"Current method: {stepContext.Method}");

      if (stepContext.CurrentSequencePoint.HasValue)
      {
        stepContext.Stepper.StepRange(isInto, currentSequencePoint);
      }
      else
      {
        myLogger.Trace("Unable to evaluate step range.");
        // With no known range, an empty range array is passed rather than the zero-valued default
        // range.
        stepContext.Stepper.StepRange(isInto, new COR_DEBUG_STEP_RANGE[0]);
      }

      // The thread is resumed after the stepper is armed, and the step is always claimed by
      // returning true.
      mySession.ThreadsManager.ContinueWithTimeStamp();
      return true;
    }

    public bool TryStepComplete(CorAfterStepState state)
    {
      myLogger.Trace("Trying to handle step complete event");
      myLogger.Trace($"Current state: Method = {state.Method}");

      var threadState = myCorStepper.GetSteppingState(state.Thread.Thread);
      var reason = state.StepReason;
      // The lookup is asked to step in after external code only when external source debugging is
      // enabled and the step ended by entering a call or returning.
      var shouldStepInAfterExternalCode = mySession.Options.EnableExternalSourceDebug &&
                                          (reason == CorDebugStepReason.STEP_CALL || reason == CorDebugStepReason.STEP_RETURN);

      var corDebugFrame = state.Frame;
      // A step-complete event with no frame is treated as an error rather than as a stop.
      if (corDebugFrame == null)
        throw new InvalidOperationException("corDebugFrame is null");

      var sequencePoint =
        FrameUtil.GetSequencePoint(corDebugFrame, true, mySession, shouldStepInAfterExternalCode);
      if (sequencePoint == null)
      {
        myLogger.Trace("Can't get sequence point for current frame");

        var corFunction = corDebugFrame.GetFunction();
        var info = corFunction.GetMethodInfo(mySession);

        // Sequence point may not be found in MethodImpl methods.
        if (info?.Method?.ImplementedMethods.Count > 0)
        {
          myLogger.Trace($"There're several implemented methods:{Environment.NewLine}" +
                        $"{string.Join(Environment.NewLine, info.Method.ImplementedMethods)}");
          myLogger.Trace("Doing auto step into");
          // AutoStepInto is recorded as true only when the step arrived through a call. A
          // step-into (true as 1) is then issued and the thread resumes.
          threadState.AutoStepInto = reason == CorDebugStepReason.STEP_CALL;

          state.Stepper.Step(true.ToInt());
          mySession.ThreadsManager.ContinueWithTimeStamp();
          return true;
        }

        // Every remaining path without a sequence point uses the same rule: remember whether the
        // stop was reached by a call.
        threadState.AutoStepInto = reason == CorDebugStepReason.STEP_CALL;
        if (IsProxyMethodCall(info?.Method))
        {
          // Proxies methods (like EqualityComparer<Type>.Default.Equals(x, y))
          // Step over Invoke of emitted proxy
          if (reason == CorDebugStepReason.STEP_RETURN)
          {
            // We're trying to step out of emitted proxy method, need to perform StepOut to proper
            // step in in prepared method.
            state.Stepper.StepOut_();  
          }
          else
          {
            // Arriving by a call steps in (1); a normal completion steps over (0).
            state.Stepper.Step((reason == CorDebugStepReason.STEP_CALL).ToInt()); 
          }
        }
        else
        {
          myLogger.Trace("Failed to find appropriate sequence point, step out");
          // Neither case applies, so the stepper steps out of the method that has no usable
          // sequence point.
          state.Stepper.StepOut_();
        }

        mySession.ThreadsManager.ContinueWithTimeStamp();
        return true;
      }

      // The outer test passes if the option is on or the method is compiler generated. Only
      // property or operator methods entered through a call are then stepped out of. For example,
      // with the option off, a compiler-generated method that is not a property or operator falls
      // through.
      if (mySession.Options.StepOverPropertiesAndOperators || mySession.IsCompilerGenerated(state.MethodInfo))
      {
        if (mySession.IsPropertyOrOperatorMethod(state.MethodInfo) && reason == CorDebugStepReason.STEP_CALL)
        {
          myLogger.Trace("StepOverPropertiesAndOperators, or is compiler generated method or property, step out");
          // Unlike the other paths, AutoStepInto is set to true here regardless of how the method
          // was entered.
          threadState.AutoStepInto = true;
          state.Stepper.StepOut_();
          mySession.ThreadsManager.ContinueWithTimeStamp();
          return true;
        }
      }

      // With external source debugging off, a sequence point whose document file is not on disk is
      // not a valid stop, so the stepper steps out.
      if (!mySession.Options.EnableExternalSourceDebug && !sequencePoint.Document.Url.Exists())
      {
        // This code will be executed when step range bigger than function. Step next will call extra step 
        // and sequence point file may seems as doesn't exist (<hidden sequence point> or something like this).
        // Step next one more time if location isn't valid.
        myLogger.Trace($"Current location doesn't exist: {sequencePoint.Document.Url}, " +
                      $"ignoring missing source file locations and external source debug is disabled");

        threadState.AutoStepInto = reason == CorDebugStepReason.STEP_CALL;
        state.Stepper.StepOut_();
        mySession.ThreadsManager.ContinueWithTimeStamp();
        return true;
      }

      // A visible sequence point in an existing source file ends stepping: returning false leaves
      // the event unhandled by this stepper.
      if (!sequencePoint.IsHidden)
        return false;

      myLogger.Trace("Stepping over hidden sequence points");
      // A hidden point reached by a normal step or a return is stepped over; one reached by a call
      // is stepped into. Any other reason is logged and the event is left unhandled.
      switch (reason)
      {
        case CorDebugStepReason.STEP_NORMAL:
        case CorDebugStepReason.STEP_RETURN:
          // We're stepping out from hidden sequence point inside method, need to step next
          // to prevent infinite loop
          myCorStepper.StepOver(state.CreateStepContext());
          break;
        case CorDebugStepReason.STEP_CALL:
          myCorStepper.StepInto(state.CreateStepContext());
          break;
        default:
          myLogger.Warn($"Unexpected type of {nameof(CorDebugStepReason)}: {reason}");
          return false;
      }

      return true;
    }

    private bool IsProxyMethodCall(IMetadataMethod? methodInfoMethod)
    {
      if (methodInfoMethod == null)
        return false;

      // Only the name is checked, so any method named Invoke counts as a proxy.
      return methodInfoMethod.Name == "Invoke";
    }

    public bool TryStepOut(CorStepContext context)
    {
      // Step-out is never handled here and always falls to other steppers.
      return false;
    }
  }
}
