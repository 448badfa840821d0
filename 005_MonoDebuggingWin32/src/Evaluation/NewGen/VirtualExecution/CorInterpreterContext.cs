/*
 * Adapts a paused IL frame of the native runtime debugger to the interpreter's base context.
 * Locals and arguments are read straight from the frame, and primitive values come out of the
 * runtime's generic values. Types come from module metadata through CorMetadataUtil, or from the
 * metadata loader for well-known types. User objects and synthetic variables pass through the
 * managers the caller supplies, and the value factory wraps raw values before the
 * synthetic-variable manager stores them. Every other operation throws, either as a disabled
 * target invoke or as an unsupported write.
 */
using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Win32.CallStacks;

namespace Mono.Debugging.Win32.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The paused frame of the native runtime under the interpreter: its locals and arguments, and the
  /// primitives, strings and types of the debuggee's values. Everything that would run code in the
  /// debuggee or write to its memory is refused, as data-flow analysis never allows target invokes.
  /// </summary>
  public class CorInterpreterContext : InterpreterContextBase<ICorDebugValue>
  {
    /// <summary>
    /// Every local and argument read goes through this frame.
    /// </summary>
    private readonly ICorDebugILFrame myFrame;
    private readonly CorDebuggerSession mySession;
    /// <summary>
    /// Source of named user objects, read by GetUserObject.
    /// </summary>
    private readonly IUserObjects<ICorValue> myUserObjects;
    private readonly SyntheticVariableManager<ICorValue> mySyntheticVariables;
    /// <summary>
    /// Turns a raw runtime value into the wrapped value the synthetic-variable manager stores.
    /// </summary>
    private readonly Func<ICorDebugValue, ICorValue> myValueFactory;

    public CorInterpreterContext(IStackFrame stackFrame, IValueFetchOptions options, IClrArithmetic clrArithmetic, byte[] generatedAssembly,
      MetadataLoader metadataLoader, IUserObjects<ICorValue> userObjects, SyntheticVariableManager<ICorValue> syntheticVariables, ILogger logger,
      Func<ICorDebugValue, ICorValue> valueFactory)
      : base(stackFrame, options, clrArithmetic, metadataLoader, logger)
    {
      // The base frame must be an IL frame of this runtime.
      myFrame = stackFrame.CorILFrame();
      // The cast throws InvalidCastException unless the frame belongs to this runtime's debugger
      // session.
      mySession = (CorDebuggerSession) stackFrame.DebuggerSession;
      myUserObjects = userObjects;
      mySyntheticVariables = syntheticVariables;
      myValueFactory = valueFactory;
    }

    /// <summary>
    /// A new exception is built for each throw expression below.
    /// </summary>
    private static Exception InvokeDisabled() => new TargetInvokeDisabledException();
    private static Exception WriteNotSupported() => new NotSupportedException(DirectWriteOperationsNotSupportedMessage);

    public override ICorDebugValue GetPhysicalLocal(int index)
    {
      // The index is cast to uint for the runtime call, and whatever value it fills in is returned
      // unchanged.
      myFrame.GetLocalVariable((uint) index, out var value);
      return value;
    }

    public override ICorDebugValue GetPhysicalArgument(int index)
    {
      myFrame.GetArgument((uint) index, out var value);
      return value;
    }

    public override int GetLocalsCount()
    {
      // The count is the length of the enumerated locals array.
      myFrame.EnumerateLocalVariables(out var locals);
      return locals.Length;
    }

    /// <summary>
    /// unwrapStruct is ignored and isPointerAddress is always false, because pointers and addresses
    /// are never handed out here.
    /// </summary>
    public override object AsPrimitive(ICorDebugValue value, out bool isPointerAddress, bool unwrapStruct = false)
    {
      isPointerAddress = false;
      // Only generic values hold a plain CLR value, so references and objects are rejected.
      if (!(value is ICorDebugGenericValue generic))
        throw new NotSupportedException("The value is not a primitive");
      generic.GetValue(out var primitive);
      return primitive;
    }

    /// <summary>
    /// A primitive that is not a string fails the cast with InvalidCastException.
    /// </summary>
    public override string AsString(ICorDebugValue value) => (string) AsPrimitive(value, out _);
    /// <summary>
    /// Boxed values are never reported, because boxing is refused below.
    /// </summary>
    public override bool IsBoxedValue(ICorDebugValue value) => false;
    public override bool IsNull(ICorDebugValue value) => value == null;
    /// <summary>
    /// A primitive counts when it equals its type's default: an int 0 equals
    /// Activator.CreateInstance(typeof(int)), which is 0, so the result is true, while 1 gives
    /// false. Any other value counts only when it is a null reference.
    /// </summary>
    public override bool IsZeroOrNull(ICorDebugValue value) =>
      value is ICorDebugGenericValue ? AsPrimitive(value, out _) is var primitive && primitive.Equals(Activator.CreateInstance(primitive.GetType())) : IsNull(value);
    /// <summary>
    /// Every value that is not a generic value is treated as a reference.
    /// </summary>
    public override bool IsReferenceValue(ICorDebugValue value) => !(value is ICorDebugGenericValue);
    /// <summary>
    /// Uses the identity hash code of the managed wrapper object, not an address in the debuggee.
    /// Such codes can collide, and the same object reached through two wrappers gives two numbers.
    /// </summary>
    public override ulong GetReferenceAddress(ICorDebugValue referenceValue) => (ulong) System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(referenceValue);
    public override bool IsPointerOrValuePassedByRef(ICorDebugValue value) => false;
    public override bool CanBeTreatedAsAddress(ICorDebugValue originValue) => false;
    /// <summary>
    /// Every type is reported as already initialized.
    /// </summary>
    public override bool IsRuntimeInitializedType(IMetadataClassType type) => true;
    /// <summary>
    /// Looked up by full name in the context's metadata loader.
    /// </summary>
    public override IMetadataType GetKnownType(string fqn) => MetadataLoader.GetTypeInfo(fqn).ToClassType();

    /// <summary>A primitive's type is that of its CLR value; any other value's is its runtime class.</summary>
    public override IMetadataType GetValueMetadataType(ICorDebugValue value) =>
      value is ICorDebugGenericValue
        ? MetadataLoader.GetWellKnownType(AsPrimitive(value, out _).GetType().ToElementType()).ToClassType()
        : CorMetadataUtil.GetMetadataType(value.GetExactType(), mySession);

    public override IMethodBody GetMethodBody(MethodInstantiation methodInstantiation)
    {
      var method = methodInstantiation.MethodSpecification.Method;
      // The body reader is opened for a single method and disposed once that body is read.
      using (var reader = method.Assembly.CreateImageBodyReader())
        return reader.GetMethodBody(method);
    }

    public override IInterpreterStackValue GetUserObject(string name)
    {
      // An unknown name, or an object without a value, gives null rather than a wrapped value.
      var value = myUserObjects.GetObject(name, EvaluationOptions)?.GetValue(Options)?.Value;
      // The wrapped value's type is read from the value itself.
      return value == null ? null : WrapRealValue(value, GetValueMetadataType(value));
    }

    public override void CreateSyntheticVariable(string name, IMetadataType metadataTypeInfo) => mySyntheticVariables.Create(name, metadataTypeInfo);

    /// <summary>
    /// The raw value is wrapped by the factory before it is stored.
    /// </summary>
    public override void SetSyntheticVariableInternal(string name, ICorDebugValue value, IMetadataType metadataClassType) =>
      mySyntheticVariables.Set(name, myValueFactory(value), metadataClassType);

    public override (IInterpreterStackValue, IMetadataType) GetSyntheticVariable(string name)
    {
      // An unknown name gives (null, null).
      if (!mySyntheticVariables.TryGet(name, out var value, out var type))
        return (null, null);
      // A variable that exists but has no value yet reads as its type's default.
      return (value == null ? IInterpreterStackValueEx.CreateDefaultValue(type) : WrapRealValue(value.Value, type), type);
    }

    /// <summary>
    /// Never restores anything: the same value is handed back and false is returned, since no
    /// write-back happens.
    /// </summary>
    public override bool TryReAssignParameterAfterMethodCall(ICorDebugValue value, IMetadataType type, bool passedByRefAlready, out ICorDebugValue restored)
    {
      restored = value;
      return false;
    }

    /// <summary>
    /// The value is built locally, not in the debuggee, so it is allowed while string and null
    /// values are refused.
    /// </summary>
    public override ICorDebugValue CreatePrimitiveValue(object value) => new CorDebugGenericValue(value);
    /// <summary>
    /// Return values are passed on unchanged.
    /// </summary>
    public override ICorDebugValue NormalizeReturnValue(IMetadataType returnType, ICorDebugValue returnValue) => returnValue;

    // Reading the debuggee's objects, memory and statics, and making values in it, needs the runtime's evaluator.
    public override ICorDebugValue CreateStringValue(string value) => throw InvokeDisabled();
    /// <summary>
    /// Null references are refused as well, because making one needs the debuggee.
    /// </summary>
    public override ICorDebugValue CreateNullReference() => throw InvokeDisabled();
    public override ICorDebugValue CreateNullReference(IMetadataType type) => throw InvokeDisabled();
    public override ICorDebugValue GetTypeObjectInternal(IMetadataType metadataType) => throw InvokeDisabled();
    public override IInterpreterStackValue GetMethodInfo(MethodInstantiation method, IMetadataType genericType) => throw InvokeDisabled();
    public override IInterpreterStackValue GetFieldInfo(FieldSpecification field, IMetadataType genericType) => throw InvokeDisabled();
    protected override IInterpreterStackValue GetFieldInfoHandle(FieldSpecification field, IMetadataType genericType, bool forceFieldAssemblyLoad) => throw InvokeDisabled();
    /// <summary>
    /// Instance fields cannot be read, so the interpreter sees no object's contents.
    /// </summary>
    public override ICorDebugValue GetFieldValue(FieldSpecification fieldSpecification, ICorDebugValue objRef) => throw InvokeDisabled();
    public override ICorDebugValue GetStaticFieldValueInternal(FieldSpecification fieldSpecification) => throw InvokeDisabled();
    public override IInterpreterStackValue GetCurrentThreadObject() => throw InvokeDisabled();
    public override string ReadStackTraceFromExceptionValue(RealObjectStackValue realObjectStackValue) => throw InvokeDisabled();
    public override ICorDebugValue NewObject(MethodSpecification ctor, IMetadataType[] substitutedParameters, IInterpreterStackValue[] stackValues,
      IILInterpreterStackFrame interpreterStackFrame, ICorDebugValue[] args, IInterpreterStackValue thisToCopy) => throw InvokeDisabled();
    public override ICorDebugValue NewObjectNoConstructorInternal(IMetadataType metadataType, bool promoteFullInvokes = false) => throw InvokeDisabled();
    public override ICorDebugValue NewSzArray(IMetadataType elementType, int size, bool promoteInvokes = false) => throw InvokeDisabled();
    /// <summary>
    /// With no array length, the interpreter cannot walk a debuggee array.
    /// </summary>
    public override uint GetArrayLength(ICorDebugValue arrayValue) => throw InvokeDisabled();
    protected override ICorDebugValue GetArrayElementInternal(ICorDebugValue arrayReference, params int[] indices) => throw InvokeDisabled();
    /// <summary>
    /// Calls are refused outright rather than interpreted inside this context.
    /// </summary>
    public override ICorDebugValue CallMethod(MethodInstantiation methodInstantiation, ICorDebugValue[] args, IInterpreterStackValue[] argStackValues,
      IILInterpreterStackFrame stackFrame, ICorDebugValue copyResultTo = null) => throw InvokeDisabled();
    public override MethodInstantiation LookupGenericInterfaceMethodOnArray(MethodInstantiation methodInstantiation) => throw InvokeDisabled();
    public override ICorDebugValue Box(ICorDebugValue value, IMetadataType reinterpretAsType, bool promoteInvokes = false) => throw InvokeDisabled();
    public override ICorDebugValue Unbox(IMetadataType metadataType, ICorDebugValue value) => throw InvokeDisabled();
    public override ISet<IMetadataType> GetComInterfaces(ICorDebugValue value) => throw InvokeDisabled();
    /// <summary>
    /// Static array initialization from a field token is refused like any other call.
    /// </summary>
    public override void InitArray(SZArrayStackValue array, LdtokenOperandValue token, MethodInstantiation initArrayRuntimeMethod, Lifetime lf) => throw InvokeDisabled();
    public override ICorDebugValue GetMethodAddress(MethodInstantiation methodInstantiation) => throw InvokeDisabled();
    public override ICorDebugValue CreateDelegateValue(MethodInstantiation targetMethod, IMetadataClassType delegateType, ICorDebugValue targetObjectCanBeNull) => throw InvokeDisabled();
    public override uint SizeOf(IMetadataClassType metadataType) => throw InvokeDisabled();
    public override ICorDebugValue DereferenceByRef(ICorDebugValue value) => throw InvokeDisabled();
    public override IInterpreterStackValue GetReferenceFromAddress(long address) => throw InvokeDisabled();
    /// <summary>
    /// Raw memory reads are refused for both overloads.
    /// </summary>
    public override ICorDebugValue CopyValueFromMemory(long address, ElementType elementType) => throw InvokeDisabled();
    public override ICorDebugValue CopyValueFromMemory(long address, IMetadataType metadataType) => throw InvokeDisabled();
    /// <summary>
    /// No value has an address here, which matches CanBeTreatedAsAddress returning false.
    /// </summary>
    public override long GetValueAddressInternal(ICorDebugValue value) => throw InvokeDisabled();
    public override long GetArrayFirstElementAddressInternal(ICorDebugValue value) => throw InvokeDisabled();
    public override long AddressOfFirstCharStringField(StringStackValue stackValue) => throw InvokeDisabled();

    // The analysis never changes the debuggee.
    public override void SetLocal(int index, ICorDebugValue value) => throw WriteNotSupported();
    /// <summary>
    /// Arguments, like locals, stay read-only.
    /// </summary>
    public override void SetPhysicalArgument(int index, ICorDebugValue value) => throw WriteNotSupported();
    public override void SetByRefLocalPointerToValue(int index, AddressStackValue value, IInterpreterStackValuesMarshaller marshaller) => throw WriteNotSupported();
    /// <summary>
    /// Zero-filling counts as a write and is refused.
    /// </summary>
    public override bool TryFillZeros(ICorDebugValue value) => throw WriteNotSupported();
    public override void CopyValueToMemory(long address, ICorDebugValue value, ElementType elementType) => throw WriteNotSupported();
    public override void CopyValueToMemory(long address, ICorDebugValue value, IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution) => throw WriteNotSupported();
    public override void WriteReferenceAddressToMemory(long address, ICorDebugValue value) => throw WriteNotSupported();
    /// <summary>
    /// Instance and static field writes are refused alike.
    /// </summary>
    public override void SetFieldValue(FieldSpecification fieldSpecification, ICorDebugValue objRef, ICorDebugValue valueToSet) => throw WriteNotSupported();
    public override void SetStaticFieldValue(FieldSpecification fieldSpecification, ICorDebugValue valueToSet) => throw WriteNotSupported();
    /// <summary>
    /// Array element writes are refused the same way.
    /// </summary>
    public override void SetArrayElement(ICorDebugValue arrayReference, ICorDebugValue newValue, params int[] indices) => throw WriteNotSupported();
  }
}
