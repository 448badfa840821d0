/*
 * Adapts one runtime's raw values, of type TValue, to the IL interpreter's stack-value model.
 * Derived classes supply the raw operations: locals, arguments, fields, memory, arrays, boxing and
 * method calls. The base class wraps raw results into stack values through WrapRealValue, which
 * caches reference values by their address. It also turns stack values back into raw values
 * through an IInterpreterStackValuesMarshaller<TValue> before writes and calls. CallMethodInternal
 * is the main path: it marshals the arguments once per distinct stack value, prepares and possibly
 * boxes `this`, and calls the runtime. It then writes a mutated struct `this` back, re-wraps array
 * and string arguments, and wraps the return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Backend.DelegateSubscribers;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// TValue is limited to reference types so that null can mean "no raw value": it marks unfilled
  /// argument slots, the default of copyResultTo, and a missing return value.
  /// </summary>
  public abstract class InterpreterContextBase<TValue> : IInterpreterContext<TValue> where TValue : class
  {
    public abstract TValue GetPhysicalLocal(int index);
    public abstract void SetLocal(int index, TValue value);

    public abstract void SetByRefLocalPointerToValue(int index,
      AddressStackValue value,
      IInterpreterStackValuesMarshaller marshaller);

    public abstract long GetValueAddressInternal(TValue value);
    public abstract long GetArrayFirstElementAddressInternal(TValue value);
    public abstract TValue CreateStringValue(string value);
    public abstract TValue CreatePrimitiveValue(object value);
    public abstract TValue GetTypeObjectInternal(IMetadataType metadataType);
    public abstract IInterpreterStackValue GetMethodInfo(MethodInstantiation method, IMetadataType genericType);
    /// <summary>
    /// WrapRealValue passes unwrapStruct as true, so primitive and enum values come back as plain
    /// CLR objects for RealPrimitiveStackValue.
    /// </summary>
    public abstract object AsPrimitive(TValue value, out bool isPointerAddress, bool unwrapStruct = false);
    public abstract bool IsBoxedValue(TValue value);
    public abstract string AsString(TValue value);
    public abstract bool IsZeroOrNull(TValue value);
    public abstract bool TryFillZeros(TValue value);
    public abstract bool IsNull(TValue value);
    public abstract TValue CreateNullReference();
    public abstract TValue CreateNullReference(IMetadataType type);
    public abstract TValue CopyValueFromMemory(long address, ElementType elementType);
    public abstract TValue CopyValueFromMemory(long address, IMetadataType metadataType);
    public abstract bool IsReferenceValue(TValue value);
    public abstract ulong GetReferenceAddress(TValue referenceValue);
    public abstract IInterpreterStackValue GetReferenceFromAddress(long address);
    public abstract void CopyValueToMemory(long address, TValue value, ElementType elementType);

    public abstract void CopyValueToMemory(long address, TValue value, IMetadataType metadataType,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution);

    public abstract void WriteReferenceAddressToMemory(long address, TValue value);

    /// <summary>
    /// CreateObjectValue calls this with arguments already marshalled, and with thisToCopy already
    /// dereferenced when the constructor belongs to a value type.
    /// </summary>
    public abstract TValue NewObject(MethodSpecification ctor,
      IMetadataType[] substitutedParameters,
      IInterpreterStackValue[] stackValues,
      IILInterpreterStackFrame interpreterStackFrame,
      TValue[] args,
      IInterpreterStackValue thisToCopy);

    /// <summary>
    /// CreateDefaultValue passes promoteFullInvokes as true when it builds a zeroed struct.
    /// </summary>
    public abstract TValue NewObjectNoConstructorInternal(IMetadataType metadataType, bool promoteFullInvokes = false);
    public abstract TValue GetFieldValue(FieldSpecification fieldSpecification, TValue objRef);
    public abstract void SetFieldValue(FieldSpecification fieldSpecification, TValue objRef, TValue valueToSet);
    public abstract TValue GetStaticFieldValueInternal(FieldSpecification fieldSpecification);
    public abstract long AddressOfFirstCharStringField(StringStackValue stackValue);
    public abstract bool IsRuntimeInitializedType(IMetadataClassType type);
    public abstract IInterpreterStackValue GetCurrentThreadObject();
    public abstract IMetadataType GetKnownType(string fqn);
    public abstract string ReadStackTraceFromExceptionValue(RealObjectStackValue realObjectStackValue);
    public abstract void SetStaticFieldValue(FieldSpecification fieldSpecification, TValue valueToSet);

    public abstract TValue NewSzArray(IMetadataType elementType, int size, bool promoteInvokes = false);
    public abstract uint GetArrayLength(TValue arrayValue);

    /// <summary>
    /// CallMethodInternal places `this` at args[0] for instance methods. It passes copyResultTo
    /// only when `this` came from a debugger-side synthetic variable, and in that case it is the
    /// unboxed receiver.
    /// </summary>
    public abstract TValue CallMethod(MethodInstantiation methodInstantiation, TValue[] args,
      IInterpreterStackValue[] argStackValues, IILInterpreterStackFrame stackFrame, TValue copyResultTo = null);

    public abstract MethodInstantiation LookupGenericInterfaceMethodOnArray(MethodInstantiation methodInstantiation);
    /// <summary>
    /// BoxThis forwards the constrained type of the call here, and that type may be null when the
    /// call had no constraint.
    /// </summary>
    public abstract TValue Box(TValue value, IMetadataType reinterpretAsType, bool promoteInvokes = false);
    public abstract TValue NormalizeReturnValue(IMetadataType returnType, TValue returnValue);
    public abstract int GetLocalsCount();
    public abstract IMetadataType GetValueMetadataType(TValue value);
    /// <summary>
    /// Returns the raw element only. The public GetArrayElement overloads wrap it using the
    /// element's runtime type.
    /// </summary>
    protected abstract TValue GetArrayElementInternal(TValue arrayReference, params int[] indices);
    public abstract void SetArrayElement(TValue arrayReference, TValue newValue, params int[] indices);
    /// <summary>
    /// CallMethodInternal calls this with a null metadataType to unbox a boxed `this` after the
    /// call.
    /// </summary>
    public abstract TValue Unbox(IMetadataType metadataType, TValue value);
    public abstract ISet<IMetadataType> GetComInterfaces(TValue value);
    public abstract IInterpreterStackValue GetFieldInfo(FieldSpecification field, IMetadataType genericType);
    
    protected abstract IInterpreterStackValue GetFieldInfoHandle(FieldSpecification field, IMetadataType genericType,
      bool forceFieldAssemblyLoad);

    public abstract void InitArray(SZArrayStackValue array, LdtokenOperandValue token,
      MethodInstantiation initArrayRuntimeMethod, Lifetime lf);

    public abstract TValue GetMethodAddress(MethodInstantiation methodInstantiation);

    public abstract TValue CreateDelegateValue(MethodInstantiation targetMethod, IMetadataClassType delegateType,
      TValue targetObjectCanBeNull);

    public abstract uint SizeOf(IMetadataClassType metadataType);
    public abstract bool CanBeTreatedAsAddress(TValue originValue);
    public abstract IInterpreterStackValue GetUserObject(string name);
    public abstract TValue DereferenceByRef(TValue value);
    public abstract void CreateSyntheticVariable(string name, IMetadataType metadataTypeInfo);
    public abstract void SetSyntheticVariableInternal(string name, TValue value, IMetadataType metadataClassType);
    public abstract (IInterpreterStackValue, IMetadataType) GetSyntheticVariable(string name);
    public abstract bool IsPointerOrValuePassedByRef(TValue value);
    /// <summary>
    /// ReAssignOutParametersIfNeeded uses this after a call. The third argument is true when the
    /// by-ref parameter points to a generic type parameter, and a true result means `restored` must
    /// be written back to the original storage.
    /// </summary>
    public abstract bool TryReAssignParameterAfterMethodCall(TValue value, IMetadataType type, bool passedByRefAlready, out TValue restored);
    public abstract TValue GetPhysicalArgument(int index);
    public abstract void SetPhysicalArgument(int index, TValue value);
    public abstract IMethodBody GetMethodBody(MethodInstantiation methodInstantiation);

    protected IStackFrame StackFrame { get; }
    public IValueFetchOptions Options { get; }
    public IEvaluationOptions EvaluationOptions { get; }
    public IClrArithmetic ClrArithmetic { get; }
    /// <summary>
    /// Derived contexts can override this when the target's bitness differs from the value reported
    /// by ProcessInfo.
    /// </summary>
    public virtual bool TargetIs64Bit => ProcessInfo.Is64BitProcess;
    protected MetadataLoader MetadataLoader { get; }
    /// <summary>
    /// Maps the address from GetReferenceAddress to the wrapper made for it, so wrapping the same
    /// runtime object twice yields the same stack value instance. Only reference values are stored,
    /// later wraps overwrite earlier entries, and nothing here ever removes entries.
    /// </summary>
    private readonly Dictionary<ulong, IInterpreterStackValue> myWrappedValues = new Dictionary<ulong, IInterpreterStackValue>();
    private readonly ILogger myLogger;
    /// <summary>
    /// Message text for derived contexts that cannot write raw memory.
    /// </summary>
    protected const string DirectWriteOperationsNotSupportedMessage = "Direct write operations into memory are not supported";
    /// <summary>
    /// Created lazily by the first InitArrayViaPrivateInitDataFromBlob call from that field's
    /// assembly, registered for termination with that call's lifetime, and reused by later calls.
    /// </summary>
    private IImageBodyReader myGeneratedAssemblyBodyReader;

    protected InterpreterContextBase(IStackFrame stackFrame, IValueFetchOptions options, IClrArithmetic clrArithmetic,
      MetadataLoader metadataLoader, ILogger logger)
    {
      // The effective options are the session's evaluation options with the per-fetch options
      // applied on top.
      EvaluationOptions =
        IEvaluationOptionsEx.Apply(stackFrame.DebuggerSession.EvaluationOptions, options);
      StackFrame = stackFrame;
      Options = options;
      ClrArithmetic = clrArithmetic;
      MetadataLoader = metadataLoader;
      myLogger = logger;
    }

    /// <summary>
    /// Checks that invoking in the target is allowed before marshalling anything. The marshaller
    /// must be the TValue-typed one, or the cast throws InvalidCastException.
    /// </summary>
    public void SetStaticFieldValue(FieldSpecification fieldSpecification, IInterpreterStackValue valueToSet, IInterpreterStackValuesMarshaller marshaller)
    {
      // for now casting at least
      IValueFetchOptionsEx.AssertTargetInvokeAllowed(Options);
      SetStaticFieldValue(fieldSpecification, ((IInterpreterStackValuesMarshaller<TValue>) marshaller).Marshal(valueToSet, null));
    }

    public IInterpreterStackValuesMarshaller CreateMarshaller(Lifetime lf)
    {
      // Every method here that takes a non-generic marshaller casts it to
      // IInterpreterStackValuesMarshaller<TValue>, so callers should pass one built for this same
      // TValue.
      return new InterpreterStackValuesMarshaller<TValue>(this, this, lf);
    }

    public IInterpreterStackValue DereferenceValueByAddress(long address, IMetadataType asType)
    {
      // Reads the raw value at the address as asType. Reference results then go through the
      // wrapper cache like any other wrapped value.
      var realValue = CopyValueFromMemory(address, asType);
      return WrapRealValue(realValue, asType);
    }

    public long GetValueAddress(IInterpreterStackValue value)
    {
      // Only stack values backed by a real runtime value have an address. Interpreter-only values
      // throw NotSupportedException.
      if (value is IRealInterpreterStackValue<TValue> realValue)
        return GetValueAddressInternal(realValue.RealValue);

      throw new NotSupportedException();
    }

    public long? GetArrayFirstElementAddress(RealSZArrayBase array)
    {
      // An empty array has no first element, so null is returned without asking the runtime.
      if (array.Length == 0)
        return null;

      return GetArrayFirstElementAddressInternal(((IRealInterpreterStackValue<TValue>)array).RealValue);
    }

    public MethodInstantiation ExtractMethodFromDelegate(IInterpreterStackValue delegateStack)
    {
      // Only delegates wrapping a real runtime value can be inspected. Any other stack value
      // throws a bare Exception.
      if (!(delegateStack is RealDelegateStackValue<TValue> realDelegate))
        throw new Exception();

      // Finds System.Delegate among the base types so its _target field can be read. First throws
      // if either the type or the field is absent.
      var delegateType =
        (IMetadataClassType) delegateStack.Type.GetBaseTypes()
          .First(x => x.FullName == "System.Delegate");
      var fld = new FieldSpecification(
        delegateType.Type
          .GetFields()
          .First(x => x.Name == "_target"), delegateType);
      var val = GetFieldValue(fld, realDelegate.RealValue);
      // The runtime type of the target object, together with the delegate type, lets DelegateUtils
      // resolve the method without invoking code in the target.
      var objectType = (IMetadataClassType) GetValueMetadataType(val);
      var targetMethod =
        DelegateUtils.TryGetMetadataWithoutRuntimeInvokes(JetMetadataToLite.ToLite(delegateStack.Type),
          JetMetadataToLite.ToLite(objectType));
      if (targetMethod == null)
        throw new NotSupportedException();

      // The resolved method is bound to the target object's runtime type as its owner, so virtual
      // overrides on that type are selected.
      return new MethodInstantiation(new MethodSpecification(((JetMetadataMethodLite) targetMethod).Method, objectType));
    }

    public IMetadataType GetKnownType(ElementType type)
    {
      return MetadataLoader.GetWellKnownType(type).ToClassType();
    }

    public PrimitiveStackValue GetAppDomainId()
    {
      // The app domain id is exposed as an Int32 primitive, and the explicit cast keeps only the
      // low 32 bits.
      return new PrimitiveStackValue((int)StackFrame.GetAppDomainId(), MetadataLoader.GetWellKnownType(ElementType.I4).ToClassType());
    }

    public ObjectStackValue CreateObjectValue(IMetadataClassType type,
      MethodSpecification ms,
      IInterpreterContext context,
      IInterpreterStackValue thisToCopy,
      IInterpreterStackValue[] stackValueArgs,
      IMetadataType[] substitutedParameters,
      IILInterpreterStackFrame interpreterStackFrame,
      IInterpreterStackValuesMarshaller marshaller)
    {
      // The arguments are marshalled before the constructor runs. For a struct constructor,
      // thisToCopy arrives as an address and is dereferenced to the struct it points to.
      var marshalledArguments = GetMarshalledArguments(stackValueArgs, substitutedParameters, (IInterpreterStackValuesMarshaller<TValue>)marshaller, out var sameArgs);
      if (thisToCopy != null && ms.Method.DeclaringType.IsValueType())
        thisToCopy = ((AddressStackValue)thisToCopy).DereferenceThisOfStruct(new MethodInstantiation(ms));
      
      var result = NewObject(ms, substitutedParameters, stackValueArgs, interpreterStackFrame, marshalledArguments, thisToCopy);
      // Restoring after the call re-wraps interpreter-side array and string arguments so that they
      // reflect what the constructor did to the runtime copies.
      RestoreMarshalledArguments(stackValueArgs, marshalledArguments, sameArgs);
      
      return new RealObjectStackValue<TValue>(type, result, this);
    }

    /// <summary>
    /// The base has no layout knowledge, so derived contexts must override this before any caller
    /// relies on it.
    /// </summary>
    public virtual int OffsetFromStrStartToStrContent() => throw new NotImplementedException();

    /// <summary>
    /// After a call, writes the new values of by-ref parameters back to the storage each argument
    /// address came from: an argument, a local, a static or instance field, or a synthetic
    /// variable. The stack values, raw values and substituted parameter types must line up one to
    /// one.
    /// </summary>
    protected void ReAssignOutParametersIfNeeded(IEnumerable<IInterpreterStackValue> values,
      IILInterpreterStackFrame frame, IEnumerable<TValue> parameterValues, MethodInstantiation methodInstantiation)
    {
      // A fresh substitution map is used, so only the method's own generic arguments are
      // substituted.
      var substitutedParameterTypes =
        ILCodeInterpreter.GetSubstitutedParameterTypes(methodInstantiation.MethodSpecification,
          methodInstantiation.GenericArguments, new Dictionary<IMetadataTypeParameter, IMetadataType>());
      var interpreterStackValues = values.ToArray();
      var parameterValuesArray = parameterValues.ToArray();
      var parameterTypes = substitutedParameterTypes.ToArray();

      // A count mismatch means the three sequences cannot be paired by index, so the method throws
      // VerificationException.
      if (parameterValuesArray.Length != interpreterStackValues.Length || parameterTypes.Length != interpreterStackValues.Length)
        throw new VerificationException(
          "Number of items in stackValues, parameterValues and parameterTypes aren't the same");

      for (var index = 0; index < interpreterStackValues.Length; index++)
      {
        var parameterType = parameterTypes[index];
        var parameterValue = parameterValuesArray[index];
        var stackValue = interpreterStackValues[index];

        // Only by-ref parameters can carry a value back from the callee.
        if (parameterType is IMetadataReferenceType refType)
        {
          if (TryReAssignParameterAfterMethodCall(parameterValue, parameterType,
            refType is IMetadataTypeParameterReferenceType, out var restored))
          {
            // Managed pointers to arguments and locals carry their index directly. Every other
            // stack value here is cast to AddressStackValue, which throws if it is not an address,
            // and its origin decides the target. An origin that matches no case is left unchanged.
            switch (stackValue)
            {
              case ManagedPointerToArgAddressStackValue<TValue> argByRefValue:
                SetPhysicalArgument(argByRefValue.Index, restored);
                break;
              case ManagedReferenceToLocalAddressStackValue<TValue> byRefLocalValue:
                SetLocal(byRefLocalValue.Index, restored);
                break;
              default:
              {
                switch (((AddressStackValue) stackValue).OriginValue)
                {
                  case RealLocalVariableStackValueOrigin localByRef:
                    SetLocal(localByRef.Index, restored);
                    break;
                  case ArgStackValueOrigin argAddress:
                    SetPhysicalArgument(argAddress.Index, restored);
                    break;
                  case StaticFieldStackValueOrigin staticFieldByRef:
                    SetStaticFieldValue(staticFieldByRef.FieldSpecification, restored);
                    break;
                  case InstanceFieldStackValueOrigin instanceFieldByRef:
                    SetFieldValue(instanceFieldByRef.FieldSpecification,
                      instanceFieldByRef.Owner.GetRealRuntimeValue<TValue>(), restored);
                    break;
                  case SyntheticStackValue synthetic:
                    SetSyntheticVariableInternal(synthetic.Name, restored, synthetic.Type);
                    break;
                }

                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// The base never shortcuts a call. Returning false makes CallMethodInternal go through the
    /// full CallMethod path.
    /// </summary>
    public virtual bool TryPerformSimplifiedInstanceCall(MethodInstantiation methodInstantiation, TValue thisArg,
      TValue[] args,
      out TValue returnValue)
    {
      returnValue = null;
      return false;
    }


    /// <summary>
    /// For a value-type receiver, Box creates the boxed copy that a virtual or constrained call
    /// operates on.
    /// </summary>
    public virtual TValue BoxThis(TValue value, IMetadataType reinterpretAsType)
    {
      // 1. T is a reference type -> 'this' as is.
      if (IsReferenceValue(value))
        return value;
      
      return Box(value, reinterpretAsType);
    }

    public IInterpreterStackValue GetArrayElement(TValue arrayReference, params int[] indices)
    {
      // The element is wrapped using its runtime type, not the array's declared element type, so
      // an object[] slot holding a string becomes a string stack value.
      var raw = GetArrayElementInternal(arrayReference, indices);
      return WrapRealValue(raw, GetValueMetadataType(raw));
    }

    public virtual IInterpreterStackValue GetArrayElement(RealSZArrayBase arrayReference, params int[] indices)
    {
      return GetArrayElement(((IRealInterpreterStackValue<TValue>)arrayReference).RealValue, indices);
    }

    public IInterpreterStackValue GetArrayElement(IInterpreterStackValue arrayReference, params int[] indices)
    {
      var realValue = arrayReference.GetRealRuntimeValue<TValue>();
      return GetArrayElement(realValue, indices);
    }
    
    public virtual IInterpreterStackValue[] GetSZArrayElements(RealSZArrayBase arrayReference, int start, int length, Lifetime lf)
    {
      // Fetches `length` elements starting at `start`, one runtime read each. No bounds are
      // checked here.
      var result = new IInterpreterStackValue[length];
      for (var i = 0; i < length; i++)
      {
        // Checking the lifetime on each iteration lets a long read be cancelled partway through.
        ILCodeInterpreterUtils.CheckLifetimeInLoop(i, lf);
        result[i] = GetArrayElement(arrayReference, start + i);
      }

      return result;
    }

    public void SetArrayElement(IInterpreterStackValue arrayReference, IInterpreterStackValue newValue,
      IInterpreterStackValuesMarshaller marshaller, params int[] indices)
    {
      // The invoke check runs before the new value is marshalled, so a forbidden write fails
      // without touching the target.
      AssertTargetInvokeAllowed();
      var realValue = arrayReference.GetRealRuntimeValue<TValue>();
      SetArrayElement(realValue, ((IInterpreterStackValuesMarshaller<TValue>) marshaller).Marshal(newValue, null), indices);
    }
    
    /// <summary>
    /// The pairs are materialised first, and each write checks the lifetime. If evaluation is
    /// cancelled, the writes already done stay in place. The flag `a` is not used by the base
    /// implementation.
    /// </summary>
    public virtual void SetArrayElements(TValue arrayReference, IEnumerable<(int[] indices, TValue valueToSet)> indicesValuePair, Lifetime lf, bool a = false)
    {
      var valueToSet = indicesValuePair.ToArray();

      for (int i = 0; i < valueToSet.Length; i++)
      {
        ILCodeInterpreterUtils.CheckLifetimeInLoop(i, lf);
        var (indices, value) = valueToSet[i];
        SetArrayElement(arrayReference, value, indices);
      }
    }

    /// <summary>
    /// The substitution map is ignored here. The raw value is wrapped using its runtime type.
    /// </summary>
    IInterpreterStackValue IInterpreterContext.GetStaticFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      var real = GetStaticFieldValueInternal(fieldSpecification);
      return WrapRealValue(real, GetValueMetadataType(real));
    }

    public ISet<IMetadataType> GetComInterfaces(IInterpreterStackValue value)
    {
      // Boxed object stack values, and values with no real runtime value behind them, report no
      // COM interfaces.
      if (value is ObjectStackValue {IsBoxed: true})
        return EmptySet<IMetadataType>.Instance;

      var real = value.GetRealRuntimeValueSafe<TValue>();
      return real != null ? GetComInterfaces(real) : EmptySet<IMetadataType>.Instance;
    }

    public ulong GetReferenceAddress(IInterpreterStackValue referenceValue)
    {
      return GetReferenceAddress(referenceValue.GetRealRuntimeValue<TValue>());
    }

    public void SetSyntheticVariable(string name, IInterpreterStackValue value, IMetadataType metadataClassType, IInterpreterStackValuesMarshaller marshaller)
    {
      IValueFetchOptionsEx.AssertTargetInvokeAllowed(Options);
      SetSyntheticVariableInternal(name, ((IInterpreterStackValuesMarshaller<TValue>) marshaller).Marshal(value, null), metadataClassType);
    }

    /// <summary>
    /// A hook for derived contexts to adjust field or synthetic values passed by reference. The
    /// base returns the value unchanged.
    /// </summary>
    public virtual TValue PrepareManagedReferenceArgBeforeCall(TValue value, IMetadataType type)
    {
      return value;
    }

    /// <summary>
    /// Converts one stack argument into the raw value the runtime call expects. For a by-ref
    /// parameter the argument must be an AddressStackValue, or the cast throws.
    /// </summary>
    public TValue PrepareParameterBeforeMethodCall(
      IInterpreterStackValue top, IMetadataType parameterType, IInterpreterStackValuesMarshaller<TValue> marshaller)
    {
      // Just convert from evaluated value to raw value;
      if (!parameterType.IsReferenceType())
        return marshaller.Marshal(top, null);

      var topAddress = (AddressStackValue) top;
      if (topAddress is RealWrapperAddressStackValue<TValue> realAddr)
        return realAddr.Dereference(parameterType.UnwrapFromReferenceAndPointer()).GetRealRuntimeValue<TValue>();

      // passing value by a ref, need to do the same as passing by ref to a method
      switch (topAddress.OriginValue)
      {
        // Locals and arguments are passed as their current value. ReAssignOutParametersIfNeeded
        // can write the result back to them after the call.
        case LocalVariableStackValueOrigin localVar:
          return marshaller.Marshal(localVar.GetStackValue(), null);
        case ArgStackValueOrigin argRef:
          return marshaller.Marshal(argRef, null);
        case StaticFieldStackValueOrigin _:
        case InstanceFieldStackValueOrigin _:
        case SyntheticStackValue _:
          return PrepareManagedReferenceArgBeforeCall(
            marshaller.Marshal(topAddress.OriginValue, null), parameterType);
        default:
          // to handle possible coming changes
          throw new InvalidOperationException();
      }
    }

    public virtual void AssertTargetInvokeAllowed()
    {
      IValueFetchOptionsEx.AssertTargetInvokeAllowed(Options);
    }

    /// <summary>
    /// Builds the zero value for a type. Simple primitives use the CLR default of their primitive
    /// type, for example 0 for Int32 and false for Boolean. Reference types get a typed null, and
    /// other value types get an instance created without running a constructor.
    /// </summary>
    public virtual TValue CreateDefaultValue(IMetadataType metadataType)
    {
      var elementType = metadataType.ToElementType();
      if (elementType.IsSimplePrimitive())
      {
        var defValue = Activator.CreateInstance(elementType.ToPrimitiveType().NotNull("elementType.ToPrimitiveType()"));
        return CreatePrimitiveValue(defValue);
      }

      if (!metadataType.IsValueType())
        return CreateNullReference(metadataType);

      return NewObjectNoConstructorInternal(metadataType, true);
    }

    public void SetPhysicalArgument(int index, IInterpreterStackValueOrigin value, IInterpreterStackValuesMarshaller marshaller)
    {
      // Marshals the origin and writes the result through the raw SetPhysicalArgument.
      SetPhysicalArgument(index, ((IInterpreterStackValuesMarshaller<TValue>) marshaller).Marshal(value, null));
    }

    /// <summary>
    /// A by-ref local receiving an address is re-pointed through SetByRefLocalPointerToValue, so
    /// other references to the same boxed value see updates. Otherwise, and also when a by-ref
    /// local gets a non-address value, the value is marshalled and stored.
    /// </summary>
    public void SetPhysicalLocalIfPossible(int index, IInterpreterStackValueOrigin value, bool isLocalByRef, IInterpreterStackValuesMarshaller marshaller)
    {
      if (isLocalByRef) // need to update same reference boxed values
      {
        // unfortunately, JB Metadata will update property "IsByRef" in metadata lazily 
        // (after first access to it), so it cannot be fully relied upon
        if (value.GetStackValue() is AddressStackValue addressStackValue)
        {
          SetByRefLocalPointerToValue(index, addressStackValue, marshaller);
          return;
        }
      }
      
      SetLocal(index, ((IInterpreterStackValuesMarshaller<TValue>) marshaller).Marshal(value, null));
    }


    public void SetFieldValue(FieldSpecification fieldSpecification, IInterpreterStackValue objRef, IInterpreterStackValue valueToSet, IInterpreterStackValuesMarshaller marshaller)
    {
      // Both the owner and the value must resolve to raw TValue values before the raw setter is
      // called.
      SetFieldValue(fieldSpecification, objRef.GetRealRuntimeValue<TValue>(), ((IInterpreterStackValuesMarshaller<TValue>) marshaller).Marshal(valueToSet, null));
    }

    protected static ElementType GetElementType(IMetadataType metadataType)
    {
      var elementType = metadataType.ToElementType();
      // END means the type has no dedicated element type, so the method falls back to VALUETYPE
      // for structs and CLASS for everything else.
      if (elementType != ElementType.END)
        return elementType;

      return metadataType.IsValueType() ? ElementType.VALUETYPE : ElementType.CLASS;
    }

    protected IMetadataMethod GetArrayCreateInstanceMethod()
    {
      // Picks the Array.CreateInstance overload taking a System.Type and an int, matched by name,
      // parameter count and parameter types. If no overload matches, it throws a verification
      // error.
      var method =
        MetadataLoader
          .GetWellKnownType(ElementType.ARRAY)
          .GetMethods()
          .FirstOrDefault(method => method.Name == "CreateInstance" && method.Parameters.Length == 2 && method.Parameters[0].Type.FullName == "System.Type" && method.Parameters[1].Type.IsInt());
      if (method == null)
        throw InterpreterErrors.VerificationError("Failed to find method System.Array.CreateInstance");

      return method;
    }

    /// <summary>
    /// Chooses a wrapper in a fixed order: cache hit, missing value, null reference, runtime Type
    /// object, string, unboxed primitive or enum, pointer, delegate, object, then array. Anything
    /// else throws NotImplementedException.
    /// </summary>
    public IInterpreterStackValue WrapRealValue(TValue value, IMetadataType type)
    {
      IInterpreterStackValue AddToCache(IInterpreterStackValue debuggerStackValue)
      {
        // Wrappers of non-reference values are returned without caching, because they have no
        // stable address to key on.
        if (!IsReferenceValue(value))
          return debuggerStackValue;

        return myWrappedValues[GetReferenceAddress(value)] = debuggerStackValue;
      }

      IInterpreterStackValue RetrieveFromCache()
      {
        return IsReferenceValue(value)
          ? myWrappedValues.GetValueSafe(GetReferenceAddress(value))
          : null;
      }

      var cachedWrappedValue = RetrieveFromCache();
      if (cachedWrappedValue != null)
        return cachedWrappedValue;

      // A missing raw value becomes the interpreter's default stack value for the declared type.
      if (value == null)
        return IInterpreterStackValueEx.CreateDefaultValue(type);

      // Null references are wrapped fresh each time and never cached, since all nulls would share
      // one address key.
      if (IsReferenceValue(value) && IsNull(value))
        return new RealNullStackValue<TValue>(value, type);

      if (type.IsRuntimeType())
        return AddToCache(new RealTypeObjectStackValue<TValue>(value, GetValueMetadataType(value), this));

      if (type.IsString())
        return new RealStringStackValue<TValue>(value, AsString(value), type, this);

      // Boxed primitives and enums skip this step and fall through to the object path below.
      if (type.IsPrimitive() || type.IsEnum())
        if (!IsBoxedValue(value))
          return new RealPrimitiveStackValue<TValue>(value, AsPrimitive(value, out _, true), type, this);

      if (type is IMetadataPointerType)
        return new RealWrapperAddressStackValue<TValue>(type, this, value);

      var beforeCastType = type;
      // The declared type is replaced by the value's runtime type when that can be fetched. If
      // fetching fails, the warning is logged and the declared type is kept.
      type = myLogger.CatchWarn(() => GetValueMetadataType(value)) ?? type;
      
      if (type.IsDelegate())
        return AddToCache(new RealDelegateStackValue<TValue>(((IMetadataClassType) GetValueMetadataType(value)), value, this));

      if (type is IMetadataClassType objType)
      {
        // A value counts as boxed when the declared type was not a value type but the runtime type
        // is, for example a slot declared as object that holds a struct.
        var isBoxedValue = !beforeCastType.IsValueType() && type.IsValueType();
        return AddToCache(new RealObjectStackValue<TValue>(objType, value, this, isBoxedValue));
      }

      if (type is IMetadataArrayType arrayType)
      {
        // Rank-1 arrays become single-dimension array wrappers, and other ranks become
        // multi-dimension wrappers. Both take GetArrayLength as their length.
        if (arrayType.Rank == 1)
          return AddToCache(new RealSZArrayStackValue<TValue>(value, arrayType, GetArrayLength(value), this));

        return AddToCache(new RealMultiDimArray<TValue>(value, this, arrayType, GetArrayLength(value)));
      }

      throw new NotImplementedException($"Can not wrap {type} value");
    }

    /// <summary>
    /// Marshals each distinct stack value instance only once. Later positions holding the same
    /// instance, compared with ReferenceEquals, get the same raw value, and the first position
    /// records them in sameArgs. For arguments [a, b, a], index 0 is marshalled, resultArgs[2] is
    /// filled too, sameArgs[0] becomes [2], and index 2 is skipped.
    /// </summary>
    protected TValue[] GetMarshalledArguments(
      IInterpreterStackValue[] interpreterArguments,
      IMetadataType[] substitutedParameters,
      IInterpreterStackValuesMarshaller<TValue> marshaller, out List<int>[] sameArgs)
    {
      sameArgs = new List<int>[interpreterArguments.Length];
      var resultArgs = new TValue[interpreterArguments.Length];
      for (int i = 0; i < interpreterArguments.Length; i++)
      {
        if (resultArgs[i] != null)
          continue;

        var current = interpreterArguments[i];
        var result = PrepareParameterBeforeMethodCall(current, substitutedParameters[i], marshaller);
        for (int j = i; j < interpreterArguments.Length; j++)
        {
          if (ReferenceEquals(interpreterArguments[j], current))
          {
            resultArgs[j] = result;
            if (j != i)
              (sameArgs[i] ?? (sameArgs[i] = new List<int>())).Add(j);
          }
        }
      }

      return resultArgs;
    }

    /// <summary>
    /// Stack values backed by real runtime values are left as they are. Interpreter-side arrays and
    /// strings are replaced by wrappers of the raw values they were marshalled into, so the
    /// callee's changes become visible. Every position recorded in sameArgs then receives the same
    /// stack value as its first occurrence.
    /// </summary>
    protected void RestoreMarshalledArguments(
      IInterpreterStackValue[] interpreterArguments,
      TValue[] args, List<int>[] sameArgs)
    {
      var updatedAlready = new List<int>();
      for (int i = 0; i < interpreterArguments.Length; i++)
      {
        var stackValue = interpreterArguments[i];
        // updatedAlready stops a duplicate position from being processed again after its group has
        // been filled in.
        if (stackValue is IRealInterpreterStackValue || updatedAlready.Contains(i))
          continue;

        if (stackValue is SZArrayStackValue || stackValue is StringStackValue)
          interpreterArguments[i] = WrapRealValue(args[i], stackValue.Type);

        updatedAlready.Add(i);
        var group = sameArgs[i];
        if (group != null)
        {
          foreach (var position in group)
          {
            interpreterArguments[position] = interpreterArguments[i];
            updatedAlready.Add(position);
          }
        }
      }
    }
    
    public IInterpreterStackValue CallMethodInternal(
      MethodInstantiation methodInstantiation,
      IMetadataType[] substitutedParameters, 
      IInterpreterStackValue[] interpreterArguments, 
      [CanBeNull] IInterpreterStackValue thisValue, 
      IMetadataType constrainedTo,
      IILInterpreterStackFrame stackFrame, 
      IInterpreterStackValuesMarshaller marshaller, 
      out IInterpreterStackValue restoredThis, 
      bool virtualCall = false)
    {
      // When interpretation is disabled, every call runs in the target, so the invoke permission
      // is checked up front.
      if (!Options.TryInterpret)
        AssertTargetInvokeAllowed(); // SD-257
      
      restoredThis = null;
      var marshallerLocal = (IInterpreterStackValuesMarshaller<TValue>) marshaller;
      var marshalledArguments = GetMarshalledArguments(interpreterArguments, substitutedParameters, marshallerLocal, out var sameArgs);

      TValue[] argsToCall;
      TValue restoreThisArg = null;
      var hasThis = methodInstantiation.MethodSpecification.Method.Signature.HasThis;
      AddressStackValue asSynthetic = null;
      if (hasThis)
      {
        // An address receiver, such as a struct method called on a ref, is dereferenced as the
        // owner type. The address is kept so the mutated struct can be written back after the
        // call.
        if (thisValue is AddressStackValue thisAddr)
        {
          asSynthetic = thisAddr;
          thisValue = thisAddr.Dereference(methodInstantiation.MethodSpecification.OwnerType);
        }

        // A null receiver does not reach the runtime. The call returns a thrown
        // NullReferenceException stack value instead.
        if (thisValue is NullStackValue)
          return ThrownExceptionStackValue.CreateNullReferenceException(this);

        var thisArg = marshallerLocal.Marshal(thisValue, null);

        // On this shortcut path the result is wrapped using its runtime type, a null raw result
        // gives null, and the method returns before argument restoration and the write-back of
        // `this`.
        if (TryPerformSimplifiedInstanceCall(methodInstantiation, thisArg, marshalledArguments, out var returnValue))
        {
          IInterpreterStackValue result = null;
          if (returnValue != null)
            result = WrapRealValue(returnValue, GetValueMetadataType(returnValue));
          
          return result;
        }

        var isEnumConstrainedMethodCall = constrainedTo?.IsEnum() == true;

        var ownerType = methodInstantiation.MethodSpecification.OwnerType;
        // A value-type receiver of a virtual method, an enum-constrained call, or a primitive
        // owner needs a boxed `this`. The unboxed original is kept in restoreThisArg.
        if (((ownerType.IsValueType() && methodInstantiation.MethodSpecification.Method.IsVirtual)
             || isEnumConstrainedMethodCall
             || ownerType.IsPrimitive()))
        {
          restoreThisArg = thisArg;
          thisArg = BoxThis(thisArg, constrainedTo);
        }

        // The raw argument list for an instance call has `this` first, followed by the marshalled
        // parameters.
        argsToCall = new TValue[marshalledArguments.Length + 1];

        argsToCall[0] = thisArg;
        Array.Copy(marshalledArguments, 0, argsToCall, 1, marshalledArguments.Length);
      }
      else
      {
        // A static method has no receiver to dispatch on, so a virtual call to one is a
        // verification error.
        if (virtualCall)
          throw InterpreterErrors.VerificationError("Virtual call cannot be done on static methods");
        
        argsToCall = marshalledArguments;
      }
      
      // For a receiver held in a debugger-side synthetic variable, the unboxed original is given
      // to CallMethod as copyResultTo instead of being written back here.
      var isSynthetic = asSynthetic != null && asSynthetic.OriginValue is SyntheticStackValue;
      var returnedValue = CallMethod(methodInstantiation, argsToCall, interpreterArguments, stackFrame, isSynthetic ? restoreThisArg : null);
      if (! isSynthetic && restoreThisArg != null)
      {
        // The boxed copy now holds any changes made by the callee. It is unboxed and wrapped as
        // the owner type, then handed to the caller through restoredThis, or written through the
        // receiver's address when `this` came by address.
        var restoredStackValue = WrapRealValue(Unbox(null, argsToCall[0]), methodInstantiation.MethodSpecification.OwnerType);
        if (asSynthetic == null)
          restoredThis = restoredStackValue;
        else // need to restore by a ref for a synthetic value allocated on debugger side
          asSynthetic.SetByRef(restoredStackValue);
      }

      // Arguments are restored only after the `this` write-back, and only on the full call path.
      RestoreMarshalledArguments(interpreterArguments, marshalledArguments, sameArgs);

      if (returnedValue != null)
      {
        // The declared return type has the call's generic arguments substituted in, so generic
        // returns are wrapped as their concrete type.
        var targetType = methodInstantiation.MethodSpecification.Method.ReturnValue.Type.SubstituteGenericArguments(methodInstantiation);
        var normalizedValue = NormalizeReturnValue(targetType, returnedValue);
        // A by-ref return given as a plain value is wrapped as the pointee type and turned into an
        // address stack value.
        if (targetType is IMetadataReferenceType referenceReturnType)
        {
          if (!IsPointerOrValuePassedByRef(normalizedValue))
            return AddressStackValue.CreateFromResult(WrapRealValue(normalizedValue, referenceReturnType.Type), referenceReturnType.Type);
          
          // unlike above, normalizedValue can already be a magic pointer (IsPointer == true) - no extra wrapping then
          return new RealWrapperAddressStackValue<TValue>(referenceReturnType, this, normalizedValue);
        }

        return WrapRealValue(normalizedValue, targetType);
      }

      // A null raw result, as for void methods, yields null.
      return null;
    }

    /// <summary>
    /// Fills a primitive array from the initial-value bytes of a field in the image. Element i is
    /// decoded at byte offset i times the element size, so an Int32 array of three elements reads
    /// offsets 0, 4 and 8.
    /// </summary>
    protected void InitArrayViaPrivateInitDataFromBlob(SZArrayStackValue array, IMetadataField field, Lifetime lf, IValueFetchOptions options)
    {
      if (myGeneratedAssemblyBodyReader == null)
      {
        myGeneratedAssemblyBodyReader = field.Assembly.NotNull("field.Assembly").CreateImageBodyReader();
        lf.OnTermination(myGeneratedAssemblyBodyReader);
      }

      var data = myGeneratedAssemblyBodyReader.GetFieldInitialValue(field);
      var len = (int)array.ElementType.ToElementType().GetSize();
      // The length is cast through ulong to long so that the comparison with i is done as signed
      // 64-bit arithmetic.
      for (int i = 0; i < (long)(ulong)array.Length; i++)
      {
        var valueByIndexFromData = BitConverterEx.GetPrimitiveValue(data, array.ElementType, i * len);
        array.SetElementValue(i, valueByIndexFromData);
      }
    }
  }
}
