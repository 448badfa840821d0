/*
 * Interprets a method's IL inside the debugger, without running it in the target process, and
 * returns the value the method leaves behind. The static entry points build an instance around a
 * stack frame, a holder for static members, a lifetime and diagnostics; the instance's Execute
 * then runs the instructions. Every register-like property (stack pointer, instruction pointer,
 * constrained type, exception contexts) reads the top ILInterpreterState on myCallStack, so
 * pushing a state switches the whole interpreter to another frame. Leave, throw, endfinally and
 * endfilter move IP between protected blocks, using myLeaveOffsets and the exception contexts.
 * Static fields and method calls interpret a type's .cctor first unless the runtime already
 * initialized it, and ApplySideEffectsIfNeeded later writes changed locals, arguments, mutated
 * values and statics back through a marshaller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Extensions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Extensions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.StaticMembersHolder;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Utils;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  public partial class ILCodeInterpreter
  {
    /// <summary>
    /// Public entry point; it passes no recursion level, so the null level stays null after the +1
    /// in ExecuteWithRecursionGuard and the new instance gets no recursion threshold.
    /// </summary>
    [CanBeNull]
    public static IInterpreterStackValue Execute([NotNull] IInterpreterContext interpreterContext
      , [NotNull] IILInterpreterStackFrame interpreterStackFrame
      , [NotNull] IStaticMembersHolder staticMembersHolder
      , [NotNull] Lifetime lf
      , [CanBeNull] IInterpreterDiagnostics diagnostics = null
      , [CanBeNull] ILInterpreterState state = null
    )
    {
      return ExecuteWithRecursionGuard(interpreterContext, interpreterStackFrame, staticMembersHolder, lf, diagnostics, state: state);
    }

    /// <summary>
    /// Wraps one interpretation run and turns unexpected failures into
    /// TargetInvokeDisabledException.
    /// </summary>
    [CanBeNull]
    private static IInterpreterStackValue ExecuteWithRecursionGuard([NotNull] IInterpreterContext interpreterContext
      , [NotNull] IILInterpreterStackFrame interpreterStackFrame
      , [NotNull] IStaticMembersHolder staticMembersHolder
      , [NotNull] Lifetime lf
      , [CanBeNull] IInterpreterDiagnostics diagnostics = null
      , int? currentRecursionLevel = null
      , [CanBeNull] ILInterpreterState state = null
    )
    {
      try
      {
        // Lifted nullable addition: a level of 2 becomes 3, while null stays null and leaves
        // myRecursionThreshold unset.
        var interpreter = new ILCodeInterpreter(interpreterContext, interpreterStackFrame, staticMembersHolder, lf, diagnostics,
          currentRecursionLevel + 1, state);
        return interpreter.Execute();
      }
      catch (Exception e)
      {
        // Failures are rethrown unchanged when invoking the target is allowed, or when they are
        // already interpreter or evaluator errors; anything else is logged and reported as "target
        // invoke disabled".
        if (interpreterContext.Options.AllowTargetInvoke || e is InterpreterException || e is EvaluatorException)
          throw;
        // In DFA mode such failures are logged only as warnings; otherwise they are logged as
        // errors.
        if (interpreterContext.Options.IsDFA())
          Logger.GetLogger<ILCodeInterpreter>().Warn(e);
        else
          Logger.GetLogger<ILCodeInterpreter>().Error(e);
        throw new TargetInvokeDisabledException();
      }
    }
    
    /// <summary>
    /// Gives method hooks a chance to answer a call without invoking it. Returns true when the
    /// hooks claim the method, and false when normal handling must go on.
    /// </summary>
    public static bool TryHook([NotNull] IInterpreterContext context, [NotNull] MethodInstantiation methodInstantiation
      , [NotNull] Lifetime lifetime, [NotNull] IILInterpreterStackFrame frame
      , [NotNull] IValueFetchOptions options, out IInterpreterStackValue result)
    {
      // Each hook attempt gets a new statics holder and diagnostics, so static values do not carry
      // over from earlier runs.
      var staticMembersHolder = StaticMembersHolder.StaticMembersHolder.Create(context);
      var diagnostics = InterpreterDiagnostics.Create(Logger.GetLogger<ILCodeInterpreter>(), lifetime);
      var interpreter = new ILCodeInterpreter(context, frame, staticMembersHolder, lifetime, diagnostics);
      var hooks = new MethodHooks(interpreter);
      // Collects one value per declared parameter, in parameter order, from the frame's arguments.
      var parametersLength = frame.MetadataMethod.Parameters.Length;
      var args = new IInterpreterStackValue[parametersLength];
      for (var i = 0; i < parametersLength; i++)
      {
        args[i] = frame.GetArgument(i).GetStackValue();
      }

      if (hooks.TryHookMethodsWithoutInvoke(methodInstantiation, args, out result, out bool interpret))
      {
        // A hook result wins outright; otherwise the interpret flag decides whether the frame is
        // run here. When neither is set, true is still returned with a null result.
        if (result != null) return true;
        if (interpret)
        {
          result = interpreter.Execute();
        }
        return true;
      }

      return false;
    }

    /// <summary>
    /// Interpreter states, one per frame; the constructor pushes exactly one, and CurrentState
    /// always peeks at the top.
    /// </summary>
    private readonly Stack<ILInterpreterState> myCallStack;

    private readonly IClrArithmetic myClrArithmetic = ClrArithmetic.Instance;
    private readonly IInterpreterContext myInterpreterContext;
    private readonly IStaticMembersHolder myStaticMembersHolder;
    private readonly IInterpreterDiagnostics myDiagnostics;
    private readonly Lifetime myLifetime;

    /// <summary>
    /// Target offsets of leave instructions still pending while finally blocks run: ProcessLeave
    /// pushes one, and ProcessEndFinally pops it once it finally jumps to that target.
    /// </summary>
    private readonly Stack<int> myLeaveOffsets = new Stack<int>();

    private ThrownExceptionStackValue myActiveException;

    /// <summary>
    /// Set to MaxRecursion only when the constructor receives a recursion level; otherwise it stays
    /// null.
    /// </summary>
    private readonly int? myRecursionThreshold;
    private readonly int myCurrentRecursionLevel;
    public const int MaxRecursion = 10;

    private IInterpreterKnownTypesProvider KnownTypesProvider => myInterpreterContext;
    private ILInterpreterState CurrentState => myCallStack.Peek();

    private IInterpreterStackValue[] DebuggerStack => CurrentState.DebuggerStack;

    private int Sp
    {
      get => CurrentState.Sp;
      set => CurrentState.Sp = value;
    }

    private int IP
    {
      get => CurrentState.Ip;
      set => CurrentState.Ip = value;
    }

    private IMetadataType ConstrainedTo
    {
      get => CurrentState.ConstrainedTo;
      set => CurrentState.ConstrainedTo = value;
    }
    
    private bool NoTypeCheckAndReadonlyPointer
    {
      get => CurrentState.NoTypeCheckAndReadonlyPointer; 
      set => CurrentState.NoTypeCheckAndReadonlyPointer = value;
    }

    private IILInterpreterStackFrame InterpreterStackFrame => CurrentState.Frame;
    private List<IInterpreterStackValue> MutatedValues => CurrentState.MutatedValues;
    private Stack<ExceptionContext> ExceptionContexts => CurrentState.ExceptionContexts;
    private Instruction[] Instructions => InterpreterStackFrame.MethodBody.Instructions;
    /// <summary>
    /// Creates a new MethodHooks on every access; no hook state survives from one use to the next.
    /// </summary>
    private MethodHooks Hooks => new MethodHooks(this);
    private Dictionary<IMetadataTypeParameter, IMetadataType> Substitution => InterpreterStackFrame.GetSubstitutions();

    [CanBeNull]
    private ExceptionContext CurrentExceptionContext => ExceptionContexts.TryPeek();

    /// <summary>
    /// A passed-in state is reused as the first frame; otherwise a fresh state is made for the
    /// given frame. With no diagnostics passed, a logger-backed one tied to the lifetime is
    /// created.
    /// </summary>
    private ILCodeInterpreter(IInterpreterContext interpreterContext
      , [NotNull] IILInterpreterStackFrame interpreterStackFrame
      , [NotNull] IStaticMembersHolder staticMembersHolder
      , [NotNull] Lifetime lf
      , [CanBeNull] IInterpreterDiagnostics diagnostics
      , int? currentRecursionLevelLevel = null
      , [CanBeNull] ILInterpreterState state = null)
    {
      myCallStack = new Stack<ILInterpreterState>();
      myCallStack.Push(state ?? new ILInterpreterState(interpreterStackFrame));
      myInterpreterContext = interpreterContext;
      myStaticMembersHolder = staticMembersHolder;
      myLifetime = lf;
      if (currentRecursionLevelLevel != null)
      {
        myRecursionThreshold = MaxRecursion;
        myCurrentRecursionLevel = currentRecursionLevelLevel.Value;
      }
      myDiagnostics = diagnostics ?? InterpreterDiagnostics.Create(Log.GetLog<IInterpreterDiagnostics>(), myLifetime);
    }

    /// <summary>
    /// Pops an array reference. For a null reference it returns the null-reference exception value
    /// from ThrowIfNullReference instead of an array; any other non-array value fails the
    /// SZArrayStackValue cast.
    /// </summary>
    private IInterpreterStackValue PopSZArrayThrowsExceptionIfNull()
    {
      var stackValue = PopStackValue().GetStackValue();
      var nullRefExc = ThrowIfNullReference(stackValue);
      if (nullRefExc != null) return nullRefExc;

      return (SZArrayStackValue) stackValue;
    }

    /// <summary>
    /// Decides reference equality for debugger-side values. Null means "undecided" and leaves both
    /// operands on the stack; true or false means both operands were popped.
    /// </summary>
    private bool? TryEqualsDetectDebuggerTypes()
    {
      // Do comparer for null managed references
      if (TopStackValue(1).GetStackValue() is NullStackValue)
      {
        // Top operand is null: the result is true only if the second operand is null too, e.g.
        // ldnull, ldnull gives true.
        PopStackValue();
        return PopStackValue().GetStackValue() is NullStackValue;
      }

      if (TopStackValue(2).GetStackValue() is NullStackValue)
      {
        var res = PopStackValue().GetStackValue() is NullStackValue;
        PopStackValue();
        return res;
      }

      var string1 = TopStackValue(1).GetStackValue() as StringStackValue;
      if (string1 != null)
      {
        if (TopStackValue(2).GetStackValue() is StringStackValue string2)
        {
          // Two strings that both come from the real target can't be compared here, so they are
          // left for the caller. If only one of them is real the answer is false; two
          // interpreter-made strings compare by reference.
          if (string1 is IRealInterpreterStackValue && string2 is IRealInterpreterStackValue)
            return null;
          bool eq = !(string1 is IRealInterpreterStackValue || string2 is IRealInterpreterStackValue) &&
                    (object) string1 == string2;
          PopStackValue();
          PopStackValue();
          return eq;
        }
      }

      // Type objects compare by metadata type equality rather than by reference.
      if (TopStackValue(1).GetStackValue() is TypeObjectStackValue type1 &&
          TopStackValue(2).GetStackValue() is TypeObjectStackValue type2)
      {
        PopStackValue();
        PopStackValue();
        // Both operands are type objects here.
        return type1.MetadataTypeValue.IsEqualTo(type2.MetadataTypeValue);
      }

      if (TopStackValue(1).GetStackValue() is ObjectStackValue object1 &&
          TopStackValue(2).GetStackValue() is ObjectStackValue object2)
      {
        // Objects follow the same rule as strings: two real objects are undecided, one real object
        // gives false, and two interpreter-made objects compare by reference.
        if (object1 is IRealInterpreterStackValue && object2 is IRealInterpreterStackValue)
          return null;
        PopStackValue();
        PopStackValue();
        return !(object1 is IRealInterpreterStackValue || object2 is IRealInterpreterStackValue) && object1 == object2;
      }

      if (TopStackValue(1).GetStackValue() is AddressStackValue address1 &&
          TopStackValue(2).GetStackValue() is AddressStackValue address2)
      {
        // An unknown-origin address with value zero counts as a null pointer. If either operand is
        // one, the operands are equal only when both are. Any other pair of addresses is
        // undecided.
        var address1Unknown = address1.OriginValue is AddressStackValue.UnknownAddressOrigin addr &&
                              addr.Address == decimal.Zero;
        var address2Unknown =
          address2.OriginValue is AddressStackValue.UnknownAddressOrigin addr2 && addr2.Address == decimal.Zero;
        if (address1Unknown || address2Unknown)
        {
          PopStackValue();
          PopStackValue();
          return address1Unknown && address2Unknown;
        }
      }

      return null;
    }

    /// <summary>
    /// Prepares a field's owner type before its static field is used. A type already in the holder
    /// needs nothing. If invoking the target is allowed, or the runtime has already initialized the
    /// type, its statics are marked as coming from the runtime; otherwise its .cctor is
    /// interpreted.
    /// </summary>
    private void AddTypeToStaticsHolderIfNeeded(FieldSpecification fieldSpecification)
    {
      if (myStaticMembersHolder.IsAddedType(fieldSpecification.OwnerType))
        return;
      if (myInterpreterContext.Options.AllowTargetInvoke ||
          myInterpreterContext.IsRuntimeInitializedType(fieldSpecification.OwnerType))
      {
        myStaticMembersHolder.AddRuntimeInitializedType(fieldSpecification.OwnerType);
        return;
      }
      TypeInitializerInterpretation(fieldSpecification.OwnerType);
    }


    /// <summary>
    /// The type is registered before its .cctor runs, so static fields read during the .cctor find
    /// it already added in AddTypeToStaticsHolderIfNeeded and do not start the .cctor again.
    /// </summary>
    private void TypeInitializerInterpretation(IMetadataClassType type)
    {
      myStaticMembersHolder.AddInterpreterInitializedType(type);
      // A type with no method named .cctor is only registered.
      var constructor = type.Type.GetMethods().FirstOrDefault(x => x.Name == ".cctor");
      if (constructor != null)
      {
        // Runs the .cctor with no arguments, passing on the current recursion level, holder,
        // lifetime and diagnostics.
        ExecuteMethodViaInterpreter(
          new MethodInstantiation(new MethodSpecification(constructor, type)), Array.Empty<IInterpreterStackValue>(),
          myInterpreterContext, myStaticMembersHolder, myLifetime, myDiagnostics, myCurrentRecursionLevel);
      }
    }

    /// <summary>
    /// Called before a method call. Beforefieldinit types are skipped here and get initialized on
    /// static field access through AddTypeToStaticsHolderIfNeeded instead.
    /// </summary>
    private void InitTypeBeforeMethodCallIfNeeded([NotNull] IMetadataClassType type)
    {
      if (myInterpreterContext.Options.AllowTargetInvoke)
        return;
      if (type.Type.IsBeforeFieldInit)
        return;
      if (myStaticMembersHolder.IsAddedType(type) || myInterpreterContext.IsRuntimeInitializedType(type))
        return;
      TypeInitializerInterpretation(type);
    }

    /// <summary>
    /// Writes the interpretation's changes back to the target in this order: processed locals,
    /// processed arguments, mutated values, then statics. Items that do not implement
    /// ISideEffectsApplier are skipped.
    /// </summary>
    public void ApplySideEffectsIfNeeded([NotNull] IInterpreterStackValuesMarshaller marshaller)
    {
      foreach (var localVariableStackValueOrigin in InterpreterStackFrame.GetProcessedLocalVariables())
      {
        (localVariableStackValueOrigin as ISideEffectsApplier)?.ApplySideEffects(myInterpreterContext, marshaller,
          myInterpreterContext.Options);
      }

      foreach (var argumentStackValueOrigin in InterpreterStackFrame.GetProcessedArguments())
      {
        (argumentStackValueOrigin as ISideEffectsApplier)?.ApplySideEffects(myInterpreterContext, marshaller,
          myInterpreterContext.Options);
      }

      foreach (var mutatedValue in MutatedValues)
      {
        (mutatedValue as ISideEffectsApplier)?.ApplySideEffects(myInterpreterContext, marshaller,
          myInterpreterContext.Options);
      }

      // Cleared so that a second call does not apply the same mutations again.
      MutatedValues.Clear();
      (myStaticMembersHolder as ISideEffectsApplier)?.ApplySideEffects(myInterpreterContext, marshaller,
        myInterpreterContext.Options);
    }

    /// <summary>
    /// Null when nothing is left to pop.
    /// </summary>
    [CanBeNull]
    private IInterpreterStackValue ReturnDebuggerStackValue()
    {
      return TryPopDebuggerStackValue()?.GetStackValue();
    }

    /// <summary>
    /// Handles a throw: the evaluation stack is emptied and the exception is attached to an
    /// exception context. Returns true when a handler was found and IP moved to it, false when the
    /// exception leaves this method.
    /// </summary>
    private bool ProcessThrow(Instruction currentInstruction,
      ThrownExceptionStackValue thrownExceptionStackValue)
    {
      Sp = 0;
      // ok, it's no thrown in some block
      if (CurrentExceptionContext == null)
        ExceptionContexts.Push(new ExceptionContext {Exception = thrownExceptionStackValue});
      else if (ExceptionHandlingUtils.IsNearestHandlerForInstruction(InterpreterStackFrame.MethodBody,
        CurrentExceptionContext.Handler, currentInstruction))
        CurrentExceptionContext.Exception = thrownExceptionStackValue;
      else
        ExceptionContexts.Push(new ExceptionContext
          {Exception = thrownExceptionStackValue});

      if (TryHandleException(currentInstruction, thrownExceptionStackValue.ExceptionStackValue,
        out var _))
        return true;

      // nowhere to be thrown
      return false;
    }

    /// <summary>
    /// Handles leave, which empties the evaluation stack. When a finally block lies between here
    /// and the target, the target is remembered and control enters the finally; otherwise it jumps
    /// straight to the target.
    /// </summary>
    private void ProcessLeave(Instruction currentInstruction)
    {
      Sp = 0;

      // If leaving the try it's a normal situation, the descendant inside can call leave
      // if leaving try, we should clean the temporary exception (if thrown in some other block)
      // If so, we have to find nearest filter or finally handler, otherwise we finish
      var offset = currentInstruction.GetBranchTargetInstructionOffset();
      var finallyBlock = ExceptionHandlingUtils.TryFindFinallyBlockUntil(InterpreterStackFrame.MethodBody,
        currentInstruction, offset);

      if (finallyBlock != null)
      {
        myLeaveOffsets.Push(offset);
        IP = InstructionEx.GetInstructionIndexByOffset(Instructions, finallyBlock.HandlerOffset);
      }
      else
        IP = InstructionEx.GetInstructionIndexByOffset(Instructions, offset);

      // we're in catch 
      if (ExceptionHandlingUtils.WithinCatchHandler(InterpreterStackFrame.MethodBody,
        currentInstruction))
      {
        // Dispose the catched exception (if thrown)
        ExceptionContexts.Pop();
      }
    }

    /// <summary>
    /// Handles endfinally. Returns true when execution goes on in this method; returns false and
    /// sets unhandledException when a pending exception has no further handler here.
    /// </summary>
    private bool ProcessEndFinally(Instruction currentInstruction, out ThrownExceptionStackValue unhandledException)
    {
      unhandledException = null;
      Sp = 0;

      //we are leaving before catch
      if (CurrentExceptionContext?.Exception == null)
      {
        if (myLeaveOffsets.IsEmpty())
          throw new InvalidOperationException();
        var finallyBlockEnd = myLeaveOffsets.Peek();
        var anotherHandlerInterruptedLeave =
          ExceptionHandlingUtils.TryFindFinallyBlockUntil(InterpreterStackFrame.MethodBody,
            currentInstruction,
            finallyBlockEnd);

        // Another finally still lies before the leave target, so control goes to it and the offset
        // stays pushed; only the last finally pops the offset and jumps to the target.
        if (anotherHandlerInterruptedLeave != null)
        {
          IP = InstructionEx.GetInstructionIndexByOffset(Instructions,
            anotherHandlerInterruptedLeave.HandlerOffset);
        }
        else
        {
          IP = InstructionEx.GetInstructionIndexByOffset(Instructions, finallyBlockEnd);
          myLeaveOffsets.Pop();
        }

        return true;
      }

      var exception = CurrentExceptionContext.Exception.NotNull();

      // A pending exception keeps looking for a handler from here, and the handler found is stored
      // in the current context.
      if (TryHandleException(currentInstruction, exception, out CurrentExceptionContext.Handler))
      {
        return true;
      }

      unhandledException = exception;
      return false;
    }

    /// <summary>
    /// Handles endfilter by popping the filter's int result. Zero means the filter declined, so the
    /// next handler after the current one is tried; any other value enters the filter's handler
    /// body with the exception pushed.
    /// </summary>
    private bool ProcessEndFilter(out ThrownExceptionStackValue unhandled)
    {
      unhandled = null;
      var context = CurrentExceptionContext.NotNull();
      var filterResult = PopStackValue().GetStackValue().GetPrimitiveValue<int>();
      if (filterResult == 0)
      {
        // External handler, do something
        if (TryFindNextHandler(context.Exception, context.Handler, out var handler))
        {
          PrepareBeforeHandlerExecuting(context.Exception, handler);
          return true;
        }

        unhandled = context.Exception;
        return false;
      }

      IP =
        InstructionEx.GetInstructionIndexByOffset(Instructions, context.Handler.HandlerOffset);
      PushValue(context.Exception);
      return true;
    }

    private bool TryHandleException(Instruction currentInstruction, IInterpreterStackValue exception,
      out IMethodBodyExceptionHandler handler)
    {
      if (TryFindHandler(currentInstruction, exception, out handler))
      {
        PrepareBeforeHandlerExecuting(exception, handler);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Records the handler in the current context, which must exist, and moves IP. Catch and filter
    /// code start with the exception on the stack; a finally does not.
    /// </summary>
    private void PrepareBeforeHandlerExecuting(IInterpreterStackValue exception, IMethodBodyExceptionHandler handler)
    {
      CurrentExceptionContext.NotNull().Handler = handler;
      switch (handler.Type)
      {
        case ExceptionHandlerType.Typed:
          IP = InstructionEx.GetInstructionIndexByOffset(Instructions, handler.HandlerOffset);
          PushValue(
            exception); // push the expression which should be in stack after catching an exception
          break;
        case ExceptionHandlerType.Filter:
          IP = InstructionEx.GetInstructionIndexByOffset(Instructions, handler.FilterOffset);
          PushValue(exception);
          break;
        case ExceptionHandlerType.Finally:
          IP = InstructionEx.GetInstructionIndexByOffset(Instructions, handler.HandlerOffset);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Looks up a handler for the exception's type that covers the current instruction offset; the
    /// type must be a class type for the cast to succeed.
    /// </summary>
    private bool TryFindHandler(Instruction currentInstruction, IInterpreterStackValue exception,
      [CanBeNull] out IMethodBodyExceptionHandler handler)
    {
      var exceptionType = exception.Type;
      handler = ExceptionHandlingUtils.TryFindExceptionHandler(InterpreterStackFrame.MethodBody,
        currentInstruction.Offset, (IMetadataClassType) exceptionType);

      return handler != null;
    }

    /// <summary>
    /// Like TryFindHandler, but searches for a handler after the given one, which is needed once a
    /// filter has declined.
    /// </summary>
    private bool TryFindNextHandler(IInterpreterStackValue exception, [NotNull] IMethodBodyExceptionHandler current,
      [CanBeNull] out IMethodBodyExceptionHandler handler)
    {
      var exceptionType = exception.Type;
      handler = ExceptionHandlingUtils.TryFindNextHandler(InterpreterStackFrame.MethodBody,
        (IMetadataClassType) exceptionType, current);

      return handler != null;
    }

    /// <summary>
    /// Delegates to the static overload using this interpreter's context.
    /// </summary>
    private uint SizeOf(IMetadataType metadataType)
    {
      return SizeOf(myInterpreterContext, metadataType);
    }
  }
}
