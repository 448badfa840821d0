/*
 * Implements the evaluation-stack helpers the IL interpreter uses for array element access, binary
 * arithmetic, type tests and casts, and object construction. The helpers pop operands with
 * PopStackValue and return the value to push. Runtime faults such as a null array, a bad index,
 * overflow or a failed cast are returned as interpreted exception values rather than thrown in the
 * host. EvaluateBinary sends address operands to pointer arithmetic and other operands to integral
 * arithmetic. IsInstanceOf combines base-type, interface, array-interface and array-covariance
 * rules and backs MakeCast. NewObject either interprets the constructor or, when target invocation
 * is allowed, creates the object in the debuggee and writes changed arguments back.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Evaluation.ILBase.InterpreterExecutionContext;
using Mono.Debugging.Evaluation.ILBase.MetadataSpecial.ReturnValueInfo;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.RuntimeBase.VirtualExecution;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  partial class ILCodeInterpreter
  {
    /// <summary>
    /// Serves element loads and element-address loads. It returns the element value, or with
    /// reference set an address into the element. For a null array or an out-of-range index, the
    /// first item is the exception value to raise and the element type is null.
    /// </summary>
    private (IInterpreterStackValue stackValue, IMetadataType elementType) GetArrayElementStackValue(bool reference = false)
    {
      // The index was pushed after the array, so it is popped first.
      var index = PopStackValue();
      // An address index is read as a native integer sized by the target's bitness. A primitive
      // index is converted to I4 without overflow checks.
      var indexValue = index switch
      {
        AddressStackValue addressStackValue => Convert.ToInt64(addressStackValue.GetAsPrimitiveDependingOfBitnessIfAddress(myInterpreterContext.TargetIs64Bit)),
        PrimitiveStackValue integralValue => unchecked((int)myClrArithmetic.Conv(integralValue.Value, ElementType.I4)),
        _ => throw new InvalidOperationException()
      };
      // A thrown-exception value from the pop goes straight back so the interpreted code raises
      // it.
      var arrayToStoreFrom = PopSZArrayThrowsExceptionIfNull();
      if (arrayToStoreFrom is ThrownExceptionStackValue exceptionStackValue)
        return (exceptionStackValue, null);

      var szArray = (SZArrayStackValue)arrayToStoreFrom;
      // A non-null result is the exception to propagate instead of reading the element.
      var indexOutOfRange = szArray.CheckIndexOutOfRange(indexValue, KnownTypesProvider);
      if (indexOutOfRange != null)
        return (indexOutOfRange, null);
      IInterpreterStackValue value;
      if (reference)
      {
        // The address offset is in bytes: index 3 in an int array with element size 4 gives offset
        // 12 and length 4.
        var elementSize = unchecked((int)SizeOf(szArray.ElementType));
        var r = AddressStackValue.CreateArrayElementValue(szArray, indexValue * elementSize, elementSize,
          myInterpreterContext);
        value = r;
      }
      else
      {
        var r = szArray.GetElementValue((int)indexValue);
        value = r;
      }

      // The second item is the array's element type.
      return (value, szArray.ElementType);
    }

    /// <summary>
    /// Brings two integral operands of different types to one type so the arithmetic sees matching
    /// operands, e.g. int 5 and long 7 both become long. When sizes are equal, as with int and
    /// uint, the first operand takes the second operand's type.
    /// </summary>
    private void ConvertOperandsBeforeBinaryOperation(Instruction instruction,
      ref object value1Primitive, ref object value2Primitive)
    {
      // Shift operands are left alone because the shift amount keeps its own type.
      if (instruction.Code == Opcodes.Shr || instruction.Code == Opcodes.Shr_un || instruction.Code == Opcodes.Shl)
        return;

      ElementType value1Type = value1Primitive.GetType().ToElementType();
      ElementType value2Type = value2Primitive.GetType().ToElementType();
      if (value1Type.IsIntegral() && value2Type.IsIntegral() && value1Type != value2Type)
      {
        if (value1Type.Size() > value2Type.Size())
          value2Primitive = myClrArithmetic.Conv(value2Primitive, value1Type);
        else
          value1Primitive = myClrArithmetic.Conv(value1Primitive, value2Type);
      }
    }


    /// <summary>
    /// Handles a binary operation with at least one address operand. An address that supports the
    /// operation computes it itself, keeping what it points to. Otherwise both operands become
    /// native-size integers and the result is a new native-int address. Any other operand
    /// combination throws InvalidOperationException.
    /// </summary>
    IInterpreterStackValue EvaluatePointerOps(Instruction instruction, IInterpreterStackValue val1,
      IInterpreterStackValue val2, bool signed)
    {
      IInterpreterStackValue CalculatePointerArithmetic(IInterpreterStackValue left, IInterpreterStackValue right)
      {
        try
        {
          var v1 = left.GetAsPrimitiveDependingOfBitnessIfAddress(myInterpreterContext.TargetIs64Bit);
          var v2 = right.GetAsPrimitiveDependingOfBitnessIfAddress(myInterpreterContext.TargetIs64Bit);
          // Checked opcodes may overflow here; the catch turns that into an interpreted
          // OverflowException.
          var res = myClrArithmetic.EvaluateBinary(instruction.Code, v1, v2, signed);
          return AddressStackValue.CreateValueWithAddress(KnownTypesProvider.GetKnownType(ElementType.I), myInterpreterContext,
            Convert.ToDecimal(res));
        }
        catch (OverflowException e)
        {
          return e.CreateInterpreterThrownException(KnownTypesProvider);
        }
      }

      switch (val1)
      {
        case AddressStackValue left when val2 is AddressStackValue right:
          if (instruction.Code == Opcodes.Add && left.CanHandleAdd())
            return left.Add(right, KnownTypesProvider);

          if (instruction.Code == Opcodes.Sub && left.CanHandleSub())
            return left.Sub(right, KnownTypesProvider);
          return CalculatePointerArithmetic(left, right);

        // An address combined with an integer delegates add, sub, mul and div to the address when
        // it supports them.
        case AddressStackValue left when val2 is PrimitiveStackValue right:
          if (instruction.Code == Opcodes.Add && left.CanHandleAdd())
            return left.Add(Convert.ToInt64(right.Value), KnownTypesProvider);

          if (instruction.Code == Opcodes.Sub && left.CanHandleSub())
            return left.Sub(Convert.ToInt64(right.Value));

          if (instruction.Code == Opcodes.Mul && left.CanHandleMul())
            return left.Mul(Convert.ToInt64(right.Value));

          if (instruction.Code == Opcodes.Div && left.CanHandleDiv())
            return left.Div(Convert.ToInt64(right.Value));
          return CalculatePointerArithmetic(left, right);

        // With the integer on the left, only Add is delegated with swapped operands, since
        // addition is the only commutative case handled.
        case PrimitiveStackValue left when val2 is AddressStackValue right:
          if (instruction.Code == Opcodes.Add && right.CanHandleAdd())
            return right.Add(Convert.ToInt64(left.Value), KnownTypesProvider);
          return CalculatePointerArithmetic(left, right);
      }

      throw new InvalidOperationException();
    }

    /// <summary>
    /// Aligns the operand types first and then evaluates the opcode. The pushed value's type comes
    /// from the runtime type of the result. ArithmeticException covers both division by zero and
    /// overflow, and each becomes an interpreted exception.
    /// </summary>
    private IInterpreterStackValue EvaluateIntegralOps(Instruction instruction, PrimitiveStackValue p1,
      PrimitiveStackValue p2, bool signed)
    {
      var v1 = p1.Value;
      var v2 = p2.Value;
      ConvertOperandsBeforeBinaryOperation(instruction, ref v1, ref v2);
      try
      {
        var res = myClrArithmetic.EvaluateBinary(instruction.Code, v1, v2, signed);
        return new PrimitiveStackValue(res, KnownTypesProvider.GetKnownType(res.GetType().ToElementType()));
      }
      catch (ArithmeticException e)
      {
        return e.CreateInterpreterThrownException(KnownTypesProvider);
      }
    }


    private IInterpreterStackValue EvaluateBinary(Instruction instruction, bool signed)
    {
      // The right operand was pushed last, so it is popped first. A non-address operand that is
      // not primitive fails the cast below.
      var rightOperand = PopStackValue().GetStackValue();
      var leftOperand = PopStackValue().GetStackValue();

      if (leftOperand is AddressStackValue || rightOperand is AddressStackValue)
        return EvaluatePointerOps(instruction, leftOperand, rightOperand, signed);
      return EvaluateIntegralOps(instruction, (PrimitiveStackValue)leftOperand, (PrimitiveStackValue)rightOperand, signed);
    }

    private bool IsInstanceOf([NotNull] IInterpreterStackValue stackValue, [NotNull] IMetadataType asType)
    {
      if (IsInstanceOf(stackValue.Type, asType))
        return true;

      // A value whose type does not match may still qualify through COM interfaces the context
      // reports for it.
      return myInterpreterContext.GetComInterfaces(stackValue).Contains(asType);
    }

    /// <summary>
    /// Arrays always satisfy the listed non-generic collection interfaces. The generic ones pass
    /// when the element type matches, derives from or implements the type argument, e.g. string[]
    /// to IEnumerable&lt;object&gt;.
    /// </summary>
    private static bool TryArrayInterfaceCast([NotNull] IMetadataType arrayType, IMetadataType interfaceType)
    {
      var arrayTypeEx = arrayType as IMetadataArrayType;
      if (arrayTypeEx == null || !interfaceType.IsInterface())
        return false;

      if (!interfaceType.IsGenericType())
      {
        switch (interfaceType.FullName)
        {
          case "System.Collections.IEnumerable" or "System.Collections.ICollection" or "System.Collections.IList" or
            "System.ICloneable" or "System.Collections.IStructuralEquatable" or "System.Collections.IStructuralComparable":
            return true;
          default:
            return false;
        }
      }

      var typeDefinition = interfaceType.GetGenericTypeDefinition().FullName;
      switch (typeDefinition)
      {
        case "System.Collections.Generic.IEnumerable`1" or "System.Collections.Generic.ICollection`1"
          or "System.Collections.Generic.IList`1" or "System.Collections.Generic.IReadOnlyCollection`1"
          or "System.Collections.Generic.IReadOnlyList`1":
          {
            var t = ((IMetadataClassType)interfaceType).Arguments[0];
            return t.IsImplementedBy(arrayTypeEx.ElementType) || t.IsBaseOf(arrayTypeEx.ElementType);
          }
        default:
          return false;
      }
    }


    /// <summary>
    /// Array-to-array cast: element types that are reference-compatible pass. Primitive element
    /// types pass when they differ only in signedness, e.g. int[] to uint[].
    /// </summary>
    private static bool TryArrayCast(IMetadataType type, IMetadataType asType)
    {
      var left = type as IMetadataArrayType;
      if (left == null || asType is not IMetadataArrayType right)
        return false;

      var l = left.ElementType;
      var r = right.ElementType;
      if (r.IsBaseOf(l) || r.IsImplementedBy(l))
        return true;

      if (!l.IsPrimitive() || !r.IsPrimitive())
        return false;

      return l.ToElementType().ToSigned() == r.ToElementType().ToSigned();
    }


    public static bool IsInstanceOf([NotNull] IMetadataType type, [NotNull] IMetadataType asType)
    {
      // The checks run in order and the first that succeeds decides.
      return asType.IsBaseOf(type) || asType.IsImplementedBy(type) || TryArrayInterfaceCast(type, asType) || TryArrayCast(type, asType);
    }

    /// <summary>
    /// Gives castclass behaviour when throwOnFail is set and isinst behaviour otherwise. A null
    /// input yields null in both modes.
    /// </summary>
    private IInterpreterStackValue MakeCast(IMetadataType asType, bool throwOnFail)
    {
      var val = PopStackValue().GetStackValue();
      if (val is NullStackValue)
        return NullStackValue.CreateNullReference();

      if (IsInstanceOf(val, asType))
        return val;
      if (throwOnFail)
        return new InvalidCastException($"Unable to cast object of type '{val.Type.FullName}' to type '{asType.FullName}'")
          .CreateInterpreterThrownException(KnownTypesProvider);

      return NullStackValue.CreateNullReference();
    }

    /// <summary>
    /// NewObject uses this attribute check to send string constructors to a separate method named
    /// Ctor.
    /// </summary>
    public bool ShouldInterpretAnotherMethodNoCtor(IMetadataMethod m)
    {
      return m.HasCustomAttribute("System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute");
    }
    
    /// <summary>
    /// Constructs the object for a new-object instruction. Delegates and ByReference values are
    /// built directly. Without target invocation the constructor is hooked or interpreted on a new
    /// frame. Otherwise the debuggee creates the object. newInterpLaunched tells the caller the
    /// result will arrive from the new frame, and the return value is then null.
    /// </summary>
    private IInterpreterStackValue NewObject(MethodSpecification methodSpecification,
      bool thisOnTheStack, out bool newInterpLaunched)
    {
      newInterpLaunched = false;
      var paramsCount = methodSpecification.Method.Signature.ParamCount;

      InitTypeBeforeMethodCallIfNeeded(methodSpecification.OwnerType);

      // A two-argument delegate constructor takes the target object and a function pointer
      // produced by ldftn.
      if (methodSpecification.OwnerType.IsDelegate() && paramsCount == 2)
      {
        var args = PopStackValues(paramsCount);
        if (args[1] is not FunctionPointerValue functionPointerValue)
          throw InterpreterErrors.VerificationError(
            $"The second argument for delegate constructing must be function address loaded via {Opcodes.Ldftn} instruction");

        return new DelegateStackValue(functionPointerValue.MethodInstantiation,
          args[0].GetStackValue(), methodSpecification.OwnerType, myInterpreterContext);
      }

      // ByReference is wrapped around its single address argument without calling any constructor.
      if (methodSpecification.Method.DeclaringType.FullyQualifiedName == "System.ByReference`1")
      {
        return new ByRefObjectStackValue(
          (AddressStackValue)PopStackValue().GetStackValue(),
          methodSpecification.OwnerType);
      }

      var returnValueInfo = GetSubstitutedParameterTypes(methodSpecification, Array.Empty<IMetadataType>(),
        EmptyDictionary<IMetadataTypeParameter, IMetadataType>.Instance);

      var paramsAndThis = PopStackValues(methodSpecification.Method.Signature.ParamCount)
        .Select(x => x.GetStackValue()).ToArray();


      if (!myInterpreterContext.Options.AllowTargetInvoke)
      {
        IInterpreterStackValue thisObjStackValue;
        // Without a caller-supplied this, a fresh object is allocated. A value type gets an
        // address to it so the constructor can write through this.
        if (thisOnTheStack)
          thisObjStackValue = PopStackValue().GetStackValue();
        else
          thisObjStackValue = methodSpecification.OwnerType.IsValueType()
            ? AddressStackValue.CreateFromResult(new ObjectStackValue(methodSpecification.OwnerType, false), methodSpecification.OwnerType)
            : new ObjectStackValue(methodSpecification.OwnerType, false);

        if (!methodSpecification.IsEmptyCtor())
        {
          if (
            methodSpecification.OwnerType.IsString() &&
            ShouldInterpretAnotherMethodNoCtor(methodSpecification.Method))
          {
            // A string constructor is redirected to the type's Ctor method with the same parameter
            // types. First throws if none matches.
            var realCtor = methodSpecification.OwnerType.Type.GetMethods()
              .First(x => x.Name == "Ctor" &&
                          x.Parameters.Length == methodSpecification.Method.Parameters.Length &&
                          x.Parameters.Select((p, i) => methodSpecification.Method.Parameters[i].Type
                              .IsEqualTo(p.Type)).All(a => a));
            methodSpecification = new MethodSpecification(realCtor, methodSpecification.OwnerType);
          }

          // Static methods take no this; instance constructors get it prepended as the first
          // argument.
          var functionParams =
            methodSpecification.Method.IsStatic ? paramsAndThis : paramsAndThis.Prepend(thisObjStackValue).ToArray();

          var methodInstantiation = new MethodInstantiation(methodSpecification);

          // A hook may finish the call itself. Otherwise the constructor starts on a new
          // interpreter frame and the constructed value comes later.
          if (!Hooks.TryHookMethodsWithoutInvoke(methodInstantiation,
                functionParams, out var returnValue, out newInterpLaunched))
          {
            StartMethodViaInterpreterNoRecursion(methodInstantiation, functionParams);
            newInterpLaunched = true;
            return null;
          }
          
          if (returnValue != null)
            return returnValue;
          return null;
        }


        // For an empty constructor, a struct held by address is dereferenced so the value itself
        // is pushed.
        if (thisObjStackValue is AddressStackValue thisValuePtr)
          return thisValuePtr.DereferenceThisOfStruct(new MethodInstantiation(methodSpecification));
        return thisObjStackValue;
      }


      IInterpreterStackValue thisValue = null;
      if (thisOnTheStack)
        thisValue = PopStackValue().GetStackValue();

      // The marshaller buffer is disposed when the method exits.
      using var unmanagedMemoryBuffer = myInterpreterContext.CreateMarshaller(myLifetime);
      ApplySideEffectsIfNeeded(unmanagedMemoryBuffer);

      // A copy is taken before the real call so RestoreValuesAfterRealCall can compare it with the
      // arguments and write back changes.
      var originalRefs = paramsAndThis.ToArray();
      var objectValue = myInterpreterContext.CreateObjectValue(methodSpecification.OwnerType, methodSpecification,
        myInterpreterContext, thisValue, paramsAndThis, returnValueInfo, InterpreterStackFrame, unmanagedMemoryBuffer);

      RestoreValuesAfterRealCall(originalRefs, paramsAndThis);
      // The created object is written back into the slot the caller passed as this; for structs
      // that slot is found by dereferencing the address.
      if (thisValue != null)
        if (methodSpecification.OwnerType.IsValueType())
          RestoreInterpreterStackValues((IInterpreterStackValueEx.DereferenceThisOfStruct((AddressStackValue)thisValue, new MethodInstantiation(methodSpecification)), objectValue));
        else
          RestoreInterpreterStackValues((thisValue, objectValue));

      return objectValue;
    }

    private void MarkConstrained(IMetadataType metadataType)
    {
      // Stores the type from a constrained prefix for the next call instruction to use.
      ConstrainedTo = metadataType;
    }

    /// <summary>
    /// Returns the NullReferenceException value for a null reference and null for any other value.
    /// </summary>
    public ThrownExceptionStackValue ThrowIfNullReference(IInterpreterStackValue value)
    {
      if (value is NullStackValue)
      {
        return ThrownExceptionStackValue.CreateNullReferenceException(KnownTypesProvider);
      }

      return null;
    }
  }
}
