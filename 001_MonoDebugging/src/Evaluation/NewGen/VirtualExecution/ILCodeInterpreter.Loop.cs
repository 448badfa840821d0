/*
 * Interprets IL method bodies step by step over a call stack of ILInterpreterState objects, one
 * per method in progress. Execute fetches the current instruction, advances the instruction
 * pointer and passes the instruction to ExecuteInstruction. ExecuteInstruction dispatches on the
 * first segment of the opcode name, works on the current state's evaluation stack, and returns any
 * exception the instruction raised as a value instead of throwing it. A call is served by a hook,
 * by a real call into the debuggee when target invocation is allowed, or by pushing a new state
 * that the same loop then runs. Its ret pops that state and pushes the result for the caller.
 * Raise unwinds states until a handler takes over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.StaticMembersHolder;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  partial class ILCodeInterpreter
  {
    /// <summary>
    /// One method being interpreted: its frame, evaluation stack and position. A state given to
    /// Execute resumes there, and its Ip afterwards tells where interpretation stopped.
    /// </summary>
    public class ILInterpreterState
    {
      /// <summary>
      /// The stack gets MaxStackSize plus 2 slots and never fewer than 8. For example, MaxStackSize
      /// 3 gives 8 slots and MaxStackSize 10 gives 12.
      /// </summary>
      public ILInterpreterState([NotNull] IILInterpreterStackFrame frame)
      {
        Frame = frame;
        DebuggerStack = new IInterpreterStackValue[Math.Max(8, frame.MethodBody.MaxStackSize + 2)];
      }

      public IILInterpreterStackFrame Frame { get; }
      /// <summary>
      /// PushValue replaces this array with a larger one when it fills, so a reference to the array
      /// taken before a push can go stale.
      /// </summary>
      public IInterpreterStackValue[] DebuggerStack { get; internal set; }
      /// <summary>
      /// Count of live slots; slot Sp - 1 is the top of the stack.
      /// </summary>
      public int Sp { get; set; }
      public int Ip { get; set; }
      public IMetadataType ConstrainedTo { get; set; }
      public bool NoTypeCheckAndReadonlyPointer { get; set; }
      /// <summary>
      /// Holds values implementing IRealInterpreterStackValue that were written by stfld or stelem.
      /// stfld skips an object already listed; stelem adds the array on every write.
      /// </summary>
      public List<IInterpreterStackValue> MutatedValues { get; } = new List<IInterpreterStackValue>();
      /// <summary>
      /// One entry for each handler currently entered, with the innermost on top.
      /// </summary>
      public Stack<ExceptionContext> ExceptionContexts { get; } = new Stack<ExceptionContext>();
      /// <summary>The object a constructor started by newobj builds; it is pushed for the caller on return.</summary>
      internal IInterpreterStackValue ConstructedObject { get; set; }
    }

    /// <summary>An exception being handled in a method, and the handler that runs for it.</summary>
    public class ExceptionContext
    {
      public ThrownExceptionStackValue Exception;
      public IMethodBodyExceptionHandler Handler;
    }

    /// <summary>
    /// Doubles capacity when the stack is full, so a stack of 8 slots grows to 16 on the ninth
    /// push. Array.Resize produces a new array, so the result must be stored back into the state.
    /// </summary>
    private void PushValue(IInterpreterStackValue value)
    {
      var state = CurrentState;
      if (state.Sp == state.DebuggerStack.Length)
      {
        var grown = state.DebuggerStack;
        Array.Resize(ref grown, grown.Length * 2);
        state.DebuggerStack = grown;
      }
      state.DebuggerStack[state.Sp++] = value;
    }

    /// <summary>
    /// The vacated slot is cleared so the stack no longer references the popped value. Underflow is
    /// reported as an interpreter verification error, not as an interpreted exception.
    /// </summary>
    private IInterpreterStackValue PopStackValue()
    {
      if (Sp == 0) throw InterpreterErrors.VerificationError("Stack underflow");
      var value = DebuggerStack[--Sp];
      DebuggerStack[Sp] = null;
      return value;
    }

    /// <summary>
    /// Gives null on an empty stack instead of failing.
    /// </summary>
    [CanBeNull]
    private IInterpreterStackValue TryPopDebuggerStackValue() => Sp == 0 ? null : PopStackValue();

    /// <summary>TopStackValue(1) is the top of the stack, TopStackValue(2) the value below it.</summary>
    private IInterpreterStackValue TopStackValue(int depth) =>
      Sp >= depth ? DebuggerStack[Sp - depth] : throw InterpreterErrors.VerificationError("Stack underflow");

    /// <summary>The top count values in the order they were pushed.</summary>
    private IInterpreterStackValue[] PopStackValues(int count)
    {
      // Fills the array from the end. With a, b and c pushed (c on top), a count of 3 gives [a, b,
      // c], the order in which arguments were pushed.
      var values = new IInterpreterStackValue[count];
      for (var i = count - 1; i >= 0; i--) values[i] = PopStackValue();
      return values;
    }

    /// <summary>Structs are copied when they are loaded, so a later change of the copy leaves the slot as it was.</summary>
    private static IInterpreterStackValue Load(IInterpreterStackValue value) =>
      value is ObjectStackValue && value is ICloneableStackValue cloneable && value.Type != null && value.Type.IsValueType() ? cloneable.Clone() : value;

    /// <summary>
    /// Substitutes the method's own generic arguments first and the outer substitution second.
    /// </summary>
    public static IMetadataType[] GetSubstitutedParameterTypes(MethodSpecification methodSpecification, IMetadataType[] genericArguments,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      var instantiation = new MethodInstantiation(methodSpecification, genericArguments);
      return methodSpecification.Method.Parameters
        .Select(p => p.Type.SubstituteGenericArguments(instantiation).SubstituteGenericArguments(substitution))
        .ToArray();
    }

    public static uint SizeOf(IInterpreterContext context, IMetadataType metadataType)
    {
      var pointerSize = context.TargetIs64Bit ? 8u : 4u;
      if (metadataType.GetPrimitiveTypeSize() is int size) return metadataType.ToElementType() is ElementType.I or ElementType.U ? pointerSize : (uint) size;
      if (!metadataType.IsValueType() || !(metadataType is IMetadataClassType classType)) return pointerSize;
      var fields = classType.Type.GetFields().Where(f => !f.IsStatic).ToList();
      return fields.Count == 0 ? 1 : (uint) fields.Sum(f => SizeOf(context, f.Type.SubstituteGenericArguments(classType)));
    }

    /// <summary>
    /// Runs the method as a separate nested execution under ExecuteWithRecursionGuard, unlike
    /// StartMethodViaInterpreterNoRecursion, which adds a state to the running loop.
    /// </summary>
    private static IInterpreterStackValue ExecuteMethodViaInterpreter(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args,
      IInterpreterContext context, IStaticMembersHolder staticMembersHolder, Lifetime lifetime, IInterpreterDiagnostics diagnostics, int recursionLevel)
    {
      var frame = CreateFrame(context, methodInstantiation, args);
      return ExecuteWithRecursionGuard(context, frame, staticMembersHolder, lifetime, diagnostics, recursionLevel);
    }

    /// <summary>
    /// A method whose body the context cannot supply stops with TargetInvokeDisabledException.
    /// </summary>
    private static ILInterpreterStackFrame CreateFrame(IInterpreterContext context, MethodInstantiation methodInstantiation, IInterpreterStackValue[] args)
    {
      var specification = methodInstantiation.MethodSpecification;
      var body = context.GetMethodBody(methodInstantiation)
                 ?? throw new TargetInvokeDisabledException();
      return new ILInterpreterStackFrame(specification.Method, specification.OwnerType.Arguments, methodInstantiation.GenericArguments, body, args);
    }

    /// <summary>Starts interpreting a callee on this interpreter's own call stack, without recursing.</summary>
    private void StartMethodViaInterpreterNoRecursion(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args)
    {
      // Initializes the owner type, if needed, before the callee's frame is built and pushed.
      InitTypeBeforeMethodCallIfNeeded(methodInstantiation.MethodSpecification.OwnerType);
      var frame = CreateFrame(myInterpreterContext, methodInstantiation, args);
      // The check runs before the push, so up to 1001 states can exist before deeper calls are
      // refused.
      if (myCallStack.Count > 1000) throw InterpreterErrors.InternalError("The interpreted call stack is too deep");
      // The pushed state becomes current, so the Execute loop continues in the callee on its next
      // step.
      myCallStack.Push(new ILInterpreterState(frame));
      myDiagnostics.EnterMethod(methodInstantiation.MethodSpecification.Method, methodInstantiation.MethodSpecification.OwnerType, frame);
    }

    /// <summary>
    /// originalValues is a copy taken before a real call. Each argument slot the call replaced with
    /// a different instance has the old instance swapped for the new one on the interpreted stacks.
    /// </summary>
    private void RestoreValuesAfterRealCall(IInterpreterStackValue[] originalValues, IInterpreterStackValue[] currentValues)
    {
      for (var i = 0; i < originalValues.Length; i++)
        if (!ReferenceEquals(originalValues[i], currentValues[i]))
          RestoreInterpreterStackValues((originalValues[i], currentValues[i]));
    }

    /// <summary>Every slot of the interpreted frames and stacks that held the old value holds the new one.</summary>
    private void RestoreInterpreterStackValues(params (IInterpreterStackValue oldValue, IInterpreterStackValue newValue)[] replacements)
    {
      // Every state on the call stack is walked, not only the current one. Stack slots, locals and
      // arguments are compared by reference after GetStackValue, so a slot holding a wrapper
      // around the old value receives the new value itself.
      foreach (var (oldValue, newValue) in replacements)
      {
        foreach (var state in myCallStack)
        {
          for (var i = 0; i < state.Sp; i++)
            if (ReferenceEquals(state.DebuggerStack[i]?.GetStackValue(), oldValue)) state.DebuggerStack[i] = newValue;
          foreach (var local in state.Frame.GetProcessedLocalVariables().Where(l => ReferenceEquals(l.GetStackValue(), oldValue)))
            local.SetValue(newValue);
          foreach (var arg in state.Frame.GetProcessedArguments().Where(a => ReferenceEquals(a.GetStackValue(), oldValue)))
            arg.SetValue(newValue);
        }
      }
    }

    /// <summary>
    /// Runs the current state's method, and the methods it calls, until the first method returns;
    /// the result is its return value, or the exception nothing handled.
    /// </summary>
    private IInterpreterStackValue Execute()
    {
      // A null threshold turns this depth check off.
      if (myRecursionThreshold != null && myCurrentRecursionLevel > myRecursionThreshold)
        throw InterpreterErrors.InternalError($"Interpretation recursion is deeper than {myRecursionThreshold}");
      // Only the starting method is reported here; callees are reported when
      // StartMethodViaInterpreterNoRecursion pushes them.
      myDiagnostics.EnterMethod(InterpreterStackFrame.MetadataMethod, InterpreterStackFrame.MetadataMethod.DeclaringType.ToClassType(), InterpreterStackFrame);
      for (var step = 0;; step++)
      {
        ILCodeInterpreterUtils.CheckLifetimeInLoop(step, myLifetime);
        // Running past the last instruction without a ret is treated as invalid IL.
        if (IP >= Instructions.Length) throw InterpreterErrors.VerificationError("Execution ran past the end of the method");
        // Generic parameters in the instruction are replaced with the current frame's arguments
        // before dispatch.
        var instruction = Instructions[IP].GetInstructionWithSubstitutedGenerics(Substitution);
        myDiagnostics.LogInstruction(IP, instruction, DebuggerStack, Sp);
        // IP moves past the instruction before it runs, so branches overwrite it and Raise finds a
        // caller's call instruction at IP - 1.
        IP++;
        IInterpreterStackValue thrown;
        try
        {
          thrown = ExecuteInstruction(instruction, out var returned, out var returnValue);
          if (returned)
          {
            myDiagnostics.LeaveMethod(returnValue);
            // The starting method's return ends Execute with its value. Any other return pops the
            // finished state and lets the caller resume.
            if (myCallStack.Count == 1) return returnValue;
            var finished = myCallStack.Pop();
            // For a constructor started by newobj, the caller receives the constructed object
            // instead of the void return. An address is dereferenced first, so a struct value is
            // pushed rather than a pointer to it.
            if (finished.ConstructedObject != null)
              PushValue(finished.ConstructedObject is AddressStackValue address ? address.Dereference(address.Type) : finished.ConstructedObject);
            else if (returnValue != null)
              PushValue(returnValue);
            // ret raises nothing, so the exception handling below is skipped.
            continue;
          }
        }
        catch (Exception e) when (!(e is InterpreterException) && !(e is EvaluatorException) && !(e is TargetInvokeDisabledException) && !(e is OperationCanceledException))
        {
          myDiagnostics.LogRestOfInstructionsOnException(e, instruction);
          throw;
        }

        // An instruction's exception arrives as a returned value, not as a CLR throw, and is
        // recorded as active before Raise routes it.
        if (thrown is ThrownExceptionStackValue exception)
        {
          myActiveException = exception;
          var result = Raise(instruction, exception);
          // Null means a handler took over in some state and the loop continues there. Otherwise
          // the exception escaped the starting method and becomes Execute's result.
          if (result != null) return result;
        }
      }
    }

    /// <summary>Finds a handler in this method or its callers; null when one runs, else the exception escaping the first method.</summary>
    private ThrownExceptionStackValue Raise(Instruction instruction, ThrownExceptionStackValue exception)
    {
      while (true)
      {
        // If the current method has no handler, its state is popped and the search repeats in the
        // caller at its call instruction, which is IP - 1 because IP was advanced past it.
        if (ProcessThrow(instruction, exception)) return null;
        // The starting method's state is never popped here, so an unhandled exception returns with
        // that state still on the stack.
        if (myCallStack.Count == 1) return exception;
        myDiagnostics.LeaveMethod(exception);
        myCallStack.Pop();
        instruction = Instructions[IP - 1];
      }
    }

    private static bool IsTrue(IInterpreterStackValue value)
    {
      switch (value)
      {
        case NullStackValue _: return false;
        case AddressStackValue address: return address.Address != 0;
        // Nonzero integers are true. Floats and doubles are also tested directly, so a fractional
        // value such as 0.5 counts as true whatever its integer conversion gives.
        case PrimitiveStackValue primitive: return ClrArithmetic.ToLong(primitive.Value) != 0 || primitive.Value is double d && d != 0 || primitive.Value is float f && f != 0;
        // Any other value, such as an object or a string, is a non-null reference and so counts as
        // true.
        default: return true;
      }
    }

    /// <summary>
    /// Short opcode forms carry the number in their name. For example, ldloc.2 with prefix "ldloc"
    /// gives suffix "2", and ldc.i4.m1 gives -1. An explicit operand, as in ldloc.s 5, takes
    /// precedence.
    /// </summary>
    private int IntOperand(Instruction instruction, string prefix)
    {
      var name = instruction.Code.Name;
      if (instruction.Operand != null) return Convert.ToInt32(instruction.Operand);
      var suffix = name.Substring(prefix.Length + 1);
      return suffix == "m1" ? -1 : int.Parse(suffix);
    }

    /// <summary>
    /// The known type comes from the CLR type of the value, so an int gives I4 and a long gives I8.
    /// </summary>
    private PrimitiveStackValue Primitive(object value) => new PrimitiveStackValue(value, KnownTypesProvider.GetKnownType(value.GetType().ToElementType()));

    /// <summary>
    /// Branch operands are IL byte offsets, and they are turned into indices in the instruction
    /// array.
    /// </summary>
    private void Jump(int offset) => IP = InstructionEx.GetInstructionIndexByOffset(Instructions, offset);

    /// <summary>Compares the two top values, popping them; null for references that are not the same object.</summary>
    private int? CompareTop(bool unsigned)
    {
      // The right operand is popped first because it was pushed last.
      var right = PopStackValue().GetStackValue();
      var left = PopStackValue().GetStackValue();
      if (left is AddressStackValue leftAddress && right is AddressStackValue rightAddress) return Math.Sign(leftAddress.CompareAddresses(rightAddress));
      if (left is PrimitiveStackValue l && right is PrimitiveStackValue r) return myClrArithmetic.Compare(l.Value, r.Value, unsigned);
      // Null sorts below any non-null value, and two nulls are equal. Two other references are
      // equal only when they are the same object; otherwise the result is null, meaning they have
      // no order.
      if (left is NullStackValue || right is NullStackValue) return left is NullStackValue && right is NullStackValue ? 0 : left is NullStackValue ? -1 : 1;
      return AreSameObject(left, right) ? 0 : null;
    }

    /// <summary>
    /// Two distinct wrappers of real objects count as the same object when the context gives both
    /// the same reference address.
    /// </summary>
    private bool AreSameObject(IInterpreterStackValue left, IInterpreterStackValue right) =>
      ReferenceEquals(left, right) || left is IRealInterpreterStackValue && right is IRealInterpreterStackValue &&
      myInterpreterContext.GetReferenceAddress(left) == myInterpreterContext.GetReferenceAddress(right);

    private bool AreEqual()
    {
      // TryEqualsDetectDebuggerTypes may decide equality first; the ordinary comparison runs only
      // when it returns null.
      var decided = TryEqualsDetectDebuggerTypes();
      if (decided != null) return decided.Value;
      return CompareTop(false) == 0;
    }

    /// <summary>
    /// Maps the type suffix of ldind, stind and conv, as in ldind.i4 or conv.u8, to the element
    /// type they work on. The ref suffix and r.un are handled before any lookup.
    /// </summary>
    private static readonly Dictionary<string, ElementType> ourIndirectTypes = new Dictionary<string, ElementType>
    {
      ["i1"] = ElementType.I1, ["u1"] = ElementType.U1, ["i2"] = ElementType.I2, ["u2"] = ElementType.U2, ["i4"] = ElementType.I4,
      ["u4"] = ElementType.U4, ["i8"] = ElementType.I8, ["u8"] = ElementType.U8, ["i"] = ElementType.I, ["u"] = ElementType.U,
      ["r4"] = ElementType.R4, ["r8"] = ElementType.R8
    };

    /// <summary>Runs one instruction; gives an exception it raised, or null.</summary>
    private IInterpreterStackValue ExecuteInstruction(Instruction instruction, out bool returned, out IInterpreterStackValue returnValue)
    {
      returned = false;
      returnValue = null;
      // The name is split at its first dot. For example, "ldc.i4.s" gives head "ldc" and tail
      // "i4.s", and "conv.ovf.u1.un" gives "conv" and "ovf.u1.un". Cases switch on the head, and
      // the tail picks the variant.
      var name = instruction.Code.Name;
      var operand = instruction.Operand;
      var dot = name.IndexOf('.');
      var head = dot < 0 ? name : name.Substring(0, dot);
      var tail = dot < 0 ? "" : name.Substring(dot + 1);
      switch (head)
      {
        // Prefixes and hints with no effect on interpreted results are skipped.
        case "nop": case "break": case "volatile": case "tail": case "unaligned":
          return null;
        case "readonly": case "no":
          // Call clears this flag, so it lasts only until the next call.
          NoTypeCheckAndReadonlyPointer = true;
          return null;
        case "constrained":
          // Records the type for the next call, which Call reads and clears.
          MarkConstrained((IMetadataType) operand);
          return null;
        case "ldarg":
          // Load copies structs, so a later change to the pushed copy leaves the argument
          // unchanged.
          PushValue(Load(InterpreterStackFrame.GetArgument(IntOperand(instruction, "ldarg")).GetStackValue()));
          return null;
        case "ldarga":
          // An address of the argument slot itself, so a write through it changes the argument.
          PushValue(AddressStackValue.CreateArgumentAddress(InterpreterStackFrame.GetArgument(Convert.ToInt32(operand))));
          return null;
        case "starg":
          InterpreterStackFrame.SetArgument(Convert.ToInt32(operand), PopStackValue().GetStackValue());
          return null;
        case "ldloc":
          PushValue(Load(InterpreterStackFrame.GetLocal(IntOperand(instruction, "ldloc")).GetStackValue()));
          return null;
        case "ldloca":
        {
          var index = Convert.ToInt32(operand);
          // The local's declared type is substituted with the frame's generic arguments so that
          // the address carries a concrete type.
          var type = InterpreterStackFrame.MethodBody.LocalVariables[index].Type.SubstituteGenericArguments(Substitution);
          PushValue(AddressStackValue.CreateLocalAddress(InterpreterStackFrame.GetLocal(index), type));
          return null;
        }
        case "stloc":
          InterpreterStackFrame.SetLocal(PopStackValue().GetStackValue(), IntOperand(instruction, "stloc"));
          return null;
        case "ldnull":
          PushValue(NullStackValue.CreateNullReference());
          return null;
        case "ldc":
          switch (tail)
          {
            case "i8": PushValue(Primitive(Convert.ToInt64(operand))); break;
            case "r4": PushValue(Primitive(Convert.ToSingle(operand))); break;
            case "r8": PushValue(Primitive(Convert.ToDouble(operand))); break;
            // ldc.i4 and ldc.i4.s carry an operand; forms such as ldc.i4.3 and ldc.i4.m1 take
            // their number from the name.
            default: PushValue(Primitive(name is "ldc.i4" or "ldc.i4.s" ? Convert.ToInt32(operand) : IntOperand(instruction, "ldc.i4"))); break;
          }
          return null;
        case "ldstr":
          PushValue(new StringStackValue((string) operand, KnownTypesProvider.GetKnownType(ElementType.STRING)));
          return null;
        case "dup":
          // Goes through Load, so duplicating a struct gives two independent copies.
          PushValue(Load(TopStackValue(1).GetStackValue()));
          return null;
        case "pop":
          PopStackValue();
          return null;
        case "br":
          Jump((int) operand);
          return null;
        // brinst uses the same truth test as brtrue, so any non-null reference branches.
        case "brtrue": case "brinst":
          if (IsTrue(PopStackValue().GetStackValue())) Jump((int) operand);
          return null;
        case "brfalse": case "brnull": case "brzero":
          if (!IsTrue(PopStackValue().GetStackValue())) Jump((int) operand);
          return null;
        case "beq":
          if (AreEqual()) Jump((int) operand);
          return null;
        case "bne":
          if (!AreEqual()) Jump((int) operand);
          return null;
        case "bge": case "bgt": case "ble": case "blt":
        {
          // Two distinct references have no order and stop interpretation with a verification
          // error. The .un variants compare unsigned.
          var compared = CompareTop(tail.StartsWith("un")) ?? throw InterpreterErrors.VerificationError($"{name} on references");
          var jump = head == "bge" ? compared >= 0 : head == "bgt" ? compared > 0 : head == "ble" ? compared <= 0 : compared < 0;
          if (jump) Jump((int) operand);
          return null;
        }
        case "switch":
        {
          var index = ClrArithmetic.ToLong(((PrimitiveStackValue) PopStackValue().GetStackValue()).Value);
          var targets = (int[]) operand;
          // An index outside the table falls through. With 3 targets, an index of 3 or -1 jumps
          // nowhere.
          if (index >= 0 && index < targets.Length) Jump(targets[index]);
          return null;
        }
        case "ceq":
          PushValue(Primitive(AreEqual() ? 1 : 0));
          return null;
        case "cgt": case "clt":
        {
          var compared = CompareTop(tail == "un");
          // Two distinct objects have no order: cgt.un then gives 1, while cgt, clt and clt.un
          // give 0.
          var result = compared == null ? head == "cgt" && tail == "un" : head == "cgt" ? compared > 0 : compared < 0;
          PushValue(Primitive(result ? 1 : 0));
          return null;
        }
        case "add": case "sub": case "mul": case "div": case "rem": case "and": case "or": case "xor": case "shl": case "shr":
        {
          // Signedness comes from a .un suffix, as in div.un or shr.un. An exception value from
          // EvaluateBinary is passed up instead of pushed.
          var result = EvaluateBinary(instruction, !tail.EndsWith("un"));
          if (result is ThrownExceptionStackValue) return result;
          PushValue(result);
          return null;
        }
        case "neg": case "not":
        {
          var value = (PrimitiveStackValue) PopStackValue().GetStackValue();
          PushValue(Primitive(myClrArithmetic.EvaluateUnary(instruction.Code, value.Value)));
          return null;
        }
        case "conv":
          return ConvertTop(tail);
        case "ckfinite":
        {
          // The checked value stays on the stack, and only NaN or an infinity raises
          // ArithmeticException.
          var value = Convert.ToDouble(((PrimitiveStackValue) TopStackValue(1).GetStackValue()).Value);
          return double.IsNaN(value) || double.IsInfinity(value) ? new ArithmeticException().CreateInterpreterThrownException(KnownTypesProvider) : null;
        }
        case "ldfld": case "ldflda": case "stfld":
          return InstanceField(head, (FieldSpecification) operand);
        case "ldsfld": case "ldsflda": case "stsfld":
        {
          var field = (FieldSpecification) operand;
          // The field's owner type is registered with the statics holder before any read, write or
          // address.
          AddTypeToStaticsHolderIfNeeded(field);
          if (head == "stsfld") myStaticMembersHolder.SetStaticFieldValue(field, PopStackValue().GetStackValue());
          else if (head == "ldsfld") PushValue(Load(myStaticMembersHolder.GetStaticFieldValue(field)));
          else PushValue(AddressStackValue.CreateStaticFieldAddress(new StaticFieldStackValueOrigin(field, myStaticMembersHolder), myInterpreterContext));
          return null;
        }
        case "call": case "callvirt":
          return Call((MethodInstantiation) operand, head == "callvirt");
        case "newobj":
        {
          var method = ((MethodInstantiation) operand).MethodSpecification;
          if (method.Method is IMetadataArrayMethod arrayMethod)
          {
            // Array constructors allocate directly, and the popped lengths multiply to the element
            // count, so new int[2,3] gives 6.
            var lengths = PopStackValues(method.Method.Parameters.Length).Select(v => v.GetStackValue().GetPrimitiveValue<int>()).ToArray();
            PushValue(new MultiDimArray(arrayMethod.ArrayType, (uint) lengths.Aggregate(1, (a, b) => a * b)));
            return null;
          }
          var depth = myCallStack.Count;
          // NewObject may start an interpreted constructor instead of completing. That case shows
          // as launched together with a deeper call stack.
          var constructed = NewObject(method, false, out var launched);
          if (launched && myCallStack.Count > depth)
          {
            var callee = CurrentState;
            // The new state records its this argument, so the ret handling in Execute pushes that
            // object for the caller instead of the void result.
            if (callee.Frame.MetadataMethod.IsConstructor() && !callee.Frame.MetadataMethod.IsStatic)
              callee.ConstructedObject = callee.Frame.GetArgument(0).GetStackValue();
          }
          else if (constructed is ThrownExceptionStackValue) return constructed;
          else if (constructed != null) PushValue(constructed);
          return null;
        }
        case "ret":
          returned = true;
          // A non-void method's value is popped and passed through TruncateValueIfNeeded with the
          // return type after substitution.
          if (!InterpreterStackFrame.MetadataMethod.ReturnValue.Type.IsVoid())
          {
            var returnType = InterpreterStackFrame.MetadataMethod.ReturnValue.Type.SubstituteGenericArguments(Substitution);
            returnValue = PopStackValue().GetStackValue().TruncateValueIfNeeded(returnType);
          }
          return null;
        case "box":
        {
          var type = (IMetadataType) operand;
          var value = PopStackValue().GetStackValue();
          // Only value types whose value supports boxing are boxed; any other operand leaves the
          // value unchanged.
          PushValue(type.IsValueType() && value is IBoxableValue boxable ? boxable.Box(type) : value);
          return null;
        }
        case "unbox":
        {
          var type = (IMetadataType) operand;
          var value = PopStackValue().GetStackValue();
          // Unboxing null raises NullReferenceException as a value.
          if (value is NullStackValue) return ThrownExceptionStackValue.CreateNullReferenceException(KnownTypesProvider);
          var unboxed = value is ObjectStackValue obj ? obj.UnBox(type) : value.TruncateValueIfNeeded(type);
          // unbox.any pushes the unboxed value for a value type and the original object for a
          // reference type. Plain unbox pushes an address of the unboxed value.
          if (tail == "any") PushValue(type.IsValueType() ? unboxed : value);
          else PushValue(AddressStackValue.CreateFromResult(unboxed, type));
          return null;
        }
        case "castclass": case "isinst":
        {
          // The flag selects castclass handling; an exception value from MakeCast is passed up.
          var result = MakeCast((IMetadataType) operand, head == "castclass");
          if (result is ThrownExceptionStackValue) return result;
          PushValue(result);
          return null;
        }
        case "newarr":
        {
          var length = PopStackValue().GetStackValue().GetAsPrimitiveDependingOfBitnessIfAddress(true);
          var count = ClrArithmetic.ToLong(length);
          // The length may be address-sized. A negative count raises OverflowException instead of
          // allocating.
          if (count < 0) return new OverflowException().CreateInterpreterThrownException(KnownTypesProvider);
          PushValue(new SZArrayStackValue(((IMetadataType) operand).MakeArrayType(), (uint) count));
          return null;
        }
        case "ldlen":
        {
          var array = PopSZArrayThrowsExceptionIfNull();
          if (array is ThrownExceptionStackValue) return array;
          // The length is pushed as a native unsigned integer.
          PushValue(new PrimitiveStackValue(new UIntPtr(((SZArrayStackValue) array).Length), KnownTypesProvider.GetKnownType(ElementType.U)));
          return null;
        }
        case "ldelem": case "ldelema":
        {
          var (value, type) = GetArrayElementStackValue(head == "ldelema");
          // A null type together with an exception value marks a failed access; otherwise the
          // element, or its address for ldelema, is pushed.
          if (type == null && value is ThrownExceptionStackValue) return value;
          PushValue(Load(value.GetStackValue()));
          return null;
        }
        case "stelem":
        {
          // Values are popped in reverse push order: value, then index, then array.
          var value = PopStackValue().GetStackValue();
          var index = ClrArithmetic.ToLong(PopStackValue().GetStackValue().GetAsPrimitiveDependingOfBitnessIfAddress(true));
          var array = PopSZArrayThrowsExceptionIfNull();
          if (array is ThrownExceptionStackValue) return array;
          var szArray = (SZArrayStackValue) array;
          // An index outside the array comes back as an exception value before any write happens.
          var outOfRange = szArray.CheckIndexOutOfRange(index, KnownTypesProvider);
          if (outOfRange != null) return outOfRange;
          szArray.SetElementValue((int) index, value);
          if (szArray is IRealInterpreterStackValue) MutatedValues.Add(szArray);
          return null;
        }
        case "ldind": case "ldobj":
        {
          // ldind and ldobj need an address; anything else is treated as invalid IL.
          var address = PopStackValue().GetStackValue() as AddressStackValue ?? throw InterpreterErrors.VerificationError($"{name} needs an address");
          var nullReference = address.CheckNullReferenceException(KnownTypesProvider);
          if (nullReference != null) return nullReference;
          // The type read is the operand for ldobj, the address's own type for ldind.ref, and
          // otherwise the suffix's type, so ldind.u2 reads U2.
          var type = head == "ldobj" ? (IMetadataType) operand : tail == "ref" ? address.Type : KnownTypesProvider.GetKnownType(ourIndirectTypes[tail]);
          PushValue(Load(address.Dereference(type)));
          return null;
        }
        case "stind": case "stobj": case "initobj":
        {
          // initobj stores the type's default value. stind and stobj pop the value first because
          // it lies on top of the address.
          var value = head == "initobj" ? IInterpreterStackValueEx.CreateDefaultValue((IMetadataType) operand) : PopStackValue().GetStackValue();
          var address = PopStackValue().GetStackValue() as AddressStackValue ?? throw InterpreterErrors.VerificationError($"{name} needs an address");
          var nullReference = address.CheckNullReferenceException(KnownTypesProvider);
          if (nullReference != null) return nullReference;
          // stind.ref stores the value unchanged; the other forms pass it through
          // TruncateValueIfNeeded with the suffix or operand type.
          var type = head == "stind" ? tail == "ref" ? null : KnownTypesProvider.GetKnownType(ourIndirectTypes[tail]) : (IMetadataType) operand;
          address.SetByRef(type == null ? value : value.TruncateValueIfNeeded(type));
          return null;
        }
        case "sizeof":
          PushValue(Primitive((int) SizeOf((IMetadataType) operand)));
          return null;
        case "ldtoken":
          // The handle type follows the operand: a type token gives RuntimeTypeHandle, a field
          // gives RuntimeFieldHandle, and anything else gives RuntimeMethodHandle.
          PushValue(new LdtokenOperandValue(operand, KnownTypesProvider.GetKnownType(operand is IMetadataType ? "System.RuntimeTypeHandle"
            : operand is FieldSpecification ? "System.RuntimeFieldHandle" : "System.RuntimeMethodHandle")));
          return null;
        case "ldftn":
          PushValue(new FunctionPointerValue((MethodInstantiation) operand, KnownTypesProvider.GetKnownType(ElementType.I)));
          return null;
        case "ldvirtftn":
        {
          var target = PopStackValue().GetStackValue();
          // Resolved against the popped object now, so the pointer names the override found for
          // its runtime type.
          PushValue(new FunctionPointerValue(ResolveVirtual((MethodInstantiation) operand, target), KnownTypesProvider.GetKnownType(ElementType.I)));
          return null;
        }
        case "throw":
        {
          var exception = PopStackValue().GetStackValue();
          // Throwing null raises NullReferenceException instead. An existing thrown value is
          // raised as it is, and any other object is wrapped.
          if (exception is NullStackValue) return ThrownExceptionStackValue.CreateNullReferenceException(KnownTypesProvider);
          return exception as ThrownExceptionStackValue ?? new ThrownExceptionStackValue((ObjectStackValue) exception);
        }
        case "rethrow":
          // Raises the exception of the innermost handler again; outside a handler this is invalid
          // IL.
          return CurrentExceptionContext?.Exception ?? throw InterpreterErrors.VerificationError("rethrow outside of a handler");
        case "leave":
          ProcessLeave(instruction);
          return null;
        case "endfinally": case "endfault":
          // A false result gives an exception still unhandled after the block, which is raised
          // again.
          return ProcessEndFinally(instruction, out var unhandled) ? null : unhandled;
        case "endfilter":
          return ProcessEndFilter(out var unhandledByFilter) ? null : unhandledByFilter;
        default:
          // Unlisted opcodes stop interpretation with an internal error rather than being skipped.
          throw InterpreterErrors.InternalError($"The instruction {name} is not supported");
      }
    }

    private IInterpreterStackValue ConvertTop(string target)
    {
      var value = PopStackValue().GetStackValue();
      var overflow = target.StartsWith("ovf.");
      var typeName = overflow ? target.Substring(4) : target;
      // For "ovf.u1.un" the conversion is checked, typeName becomes "u1" and the source is
      // unsigned. For "r.un" the target is R8 and the source is unsigned.
      var unsignedSource = typeName.EndsWith(".un") || target == "r.un";
      if (typeName.EndsWith(".un")) typeName = typeName.Substring(0, typeName.Length - 3);
      var elementType = target == "r.un" ? ElementType.R8 : ourIndirectTypes[typeName];
      // An address converted to a native or 64-bit integer stays an address; every other case
      // needs a primitive.
      if (value is AddressStackValue address && elementType is ElementType.I or ElementType.U or ElementType.I8 or ElementType.U8)
      {
        PushValue(address.ConvertToType(KnownTypesProvider.GetKnownType(elementType)));
        return null;
      }
      try
      {
        var primitive = ((PrimitiveStackValue) value).Value;
        // For conv.r.un the source is first converted to U8 so that a negative integer is read as
        // unsigned before it becomes R8.
        if (unsignedSource && !overflow) primitive = myClrArithmetic.Conv(primitive, ElementType.U8);
        var converted = overflow ? myClrArithmetic.ConvOverflow(primitive, elementType, unsignedSource) : myClrArithmetic.Conv(primitive, elementType);
        PushValue(new PrimitiveStackValue(converted, KnownTypesProvider.GetKnownType(elementType)));
        return null;
      }
      catch (OverflowException e)
      {
        // A checked conversion that overflows becomes an interpreted OverflowException rather than
        // a host exception.
        return e.CreateInterpreterThrownException(KnownTypesProvider);
      }
    }

    private IInterpreterStackValue InstanceField(string operation, FieldSpecification field)
    {
      // For stfld the value lies on top of the owner, so it is popped first.
      var value = operation == "stfld" ? PopStackValue().GetStackValue() : null;
      var owner = PopStackValue().GetStackValue();
      if (owner is NullStackValue) return ThrownExceptionStackValue.CreateNullReferenceException(KnownTypesProvider);
      if (owner is AddressStackValue address)
      {
        var nullReference = address.CheckNullReferenceException(KnownTypesProvider);
        if (nullReference != null) return nullReference;
        // Through an address, as with a field of a struct local, the owner is read as the field's
        // owner type.
        owner = address.Dereference(field.OwnerType);
      }
      // Reading from a by-ref wrapper pushes its address in place of a field value.
      if (owner is ByRefObjectStackValue byRef && operation != "stfld")
      {
        PushValue(byRef.Address);
        return null;
      }
      // A primitive's m_value or value__ field is the primitive itself, so ldfld pushes the value
      // and ldflda pushes an address of it.
      if (owner is PrimitiveStackValue primitive && field.Field.Name is "m_value" or "value__")
      {
        if (operation == "ldfld") PushValue(primitive);
        else if (operation == "ldflda") PushValue(AddressStackValue.CreateFromResult(primitive, primitive.Type));
        else throw InterpreterErrors.InternalError("A field of a primitive value cannot be set");
        return null;
      }
      var obj = owner as ObjectStackValue ?? throw InterpreterErrors.VerificationError($"{owner} has no field {field}");
      switch (operation)
      {
        case "ldfld":
          PushValue(Load(obj.GetField(field)));
          break;
        case "ldflda":
          PushValue(obj.GetFieldAddress(field));
          break;
        default:
          obj.SetField(field, value);
          // A written object implementing IRealInterpreterStackValue is recorded in MutatedValues
          // once.
          if (obj is IRealInterpreterStackValue && !MutatedValues.Contains(obj)) MutatedValues.Add(obj);
          break;
      }
      return null;
    }

    /// <summary>The override of a virtual method in the runtime type of the target, searched from the most derived type.</summary>
    private MethodInstantiation ResolveVirtual(MethodInstantiation methodInstantiation, IInterpreterStackValue target)
    {
      var method = methodInstantiation.MethodSpecification.Method;
      // A non-virtual method or a null target resolves to the given method.
      if (!method.IsVirtual || target == null) return methodInstantiation;
      // A constrained type takes precedence over the target's own type, and for an address the
      // pointed-to type is used.
      var runtimeType = ConstrainedTo ?? (target is AddressStackValue address ? address.Type : target.Type);
      if (!(runtimeType is IMetadataClassType))
        return methodInstantiation;
      var parameterTypes = GetSubstitutedParameterTypes(methodInstantiation.MethodSpecification, methodInstantiation.GenericArguments, null);
      // The search runs from the runtime type up through its base types. It takes the first
      // non-abstract method with the same name, or one whose name ends in "." plus that name,
      // whose parameter types match after substitution. For example, if the runtime type does not
      // declare ToString, the search moves on to a base type that does.
      foreach (var type in new[] {(IMetadataClassType) runtimeType}.Concat(runtimeType.GetBaseTypes()))
      {
        var candidate = type.Type.GetMethods().FirstOrDefault(m => (m.Name == method.Name || m.Name.EndsWith("." + method.Name)) && !m.IsAbstract &&
          m.Parameters.Length == parameterTypes.Length &&
          m.Parameters.Select(p => p.Type.SubstituteGenericArguments(type)).Zip(parameterTypes, (a, b) => a.IsEqualTo(b)).All(x => x));
        if (candidate != null)
          return new MethodInstantiation(new MethodSpecification(candidate, type), methodInstantiation.GenericArguments);
      }
      // Falls back to the given method when no override matches.
      return methodInstantiation;
    }

    private IInterpreterStackValue Call(MethodInstantiation methodInstantiation, bool virtualCall)
    {
      var specification = methodInstantiation.MethodSpecification;
      var method = specification.Method;
      // Arguments are popped before this, because this was pushed first.
      var args = PopStackValues(method.Parameters.Length).Select(v => v.GetStackValue()).ToArray();
      var thisValue = method.Signature.HasThis ? PopStackValue().GetStackValue() : null;
      // Only callvirt checks this for null before the call.
      if (virtualCall && thisValue is NullStackValue) return ThrownExceptionStackValue.CreateNullReferenceException(KnownTypesProvider);
      var constrainedTo = ConstrainedTo;
      if (virtualCall) methodInstantiation = ResolveVirtual(methodInstantiation, thisValue);
      // The constrained type and the readonly flag are both cleared here, so these prefixes apply
      // to one call only.
      ConstrainedTo = null;
      NoTypeCheckAndReadonlyPointer = false;
      // With a constrained reference type, this arrives as an address and is dereferenced to the
      // object.
      if (constrainedTo != null && thisValue is AddressStackValue constrainedAddress && !constrainedTo.IsValueType())
        thisValue = constrainedAddress.Dereference(constrainedTo);
      var allArgs = thisValue == null ? args : new[] {thisValue}.Concat(args).ToArray();
      var returnType = method.ReturnValue.Type.SubstituteGenericArguments(methodInstantiation).SubstituteGenericArguments(Substitution);

      // A static call initializes its owner type before hooks or invocation run.
      if (method.IsStatic) InitTypeBeforeMethodCallIfNeeded(methodInstantiation.MethodSpecification.OwnerType);

      // Routes are tried in order: a hook, then a real call into the debuggee if target invoke is
      // allowed, then interpretation of the body. A hook that launched an interpreted call pushes
      // nothing, because the new state's ret will.
      if (Hooks.TryHookMethodsWithoutInvoke(methodInstantiation, allArgs, out var hooked, out var launched))
      {
        if (launched) return null;
        myDiagnostics.HookedMethodExecuted(method, specification.OwnerType, hooked);
        if (hooked is ThrownExceptionStackValue) return hooked;
        // A hook's value is pushed only for a non-void method, after TruncateValueIfNeeded with
        // the return type.
        if (!returnType.IsVoid() && hooked != null) PushValue(hooked.TruncateValueIfNeeded(returnType));
        return null;
      }

      if (myInterpreterContext.Options.AllowTargetInvoke)
      {
        myDiagnostics.LogRuntimeCall(method, specification.OwnerType);
        using var marshaller = myInterpreterContext.CreateMarshaller(myLifetime);
        ApplySideEffectsIfNeeded(marshaller);
        var substituted = GetSubstitutedParameterTypes(methodInstantiation.MethodSpecification, methodInstantiation.GenericArguments, Substitution);
        // Copies the arguments because the real call may replace entries in args;
        // RestoreValuesAfterRealCall then spreads any new instances across the interpreted stacks.
        var originalArgs = args.ToArray();
        var result = myInterpreterContext.CallMethodInternal(methodInstantiation, substituted, args, thisValue, constrainedTo, InterpreterStackFrame, marshaller,
          out var restoredThis, virtualCall && method.IsVirtual);
        RestoreValuesAfterRealCall(originalArgs, args);
        // If the call replaced this, the old instance is swapped for the new one in every
        // interpreted state as well.
        if (restoredThis != null && thisValue != null) RestoreInterpreterStackValues((thisValue, restoredThis));
        if (result is ThrownExceptionStackValue) return result;
        if (!returnType.IsVoid() && result != null) PushValue(result);
        return null;
      }

      // Without target invoke, the body runs in this loop as a new state, and nothing is pushed
      // now because the callee's ret does it.
      StartMethodViaInterpreterNoRecursion(methodInstantiation, allArgs);
      return null;
    }
  }
}
