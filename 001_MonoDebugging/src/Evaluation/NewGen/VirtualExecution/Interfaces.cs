/*
 * Declares the contracts the IL interpreter works against. Stack values and the origins they are
 * read from form one hierarchy, with optional capabilities for default detection, boxing, cloning
 * and delegates. The context interface gives the interpreter the debuggee: known types, memory and
 * addresses, array and field access, thread and domain data, and calls that run methods or create
 * objects there. Its generic form adds operations on the debugger's own representation of a
 * debuggee value. Side-effect helpers and the marshaller carry changes back into the debuggee, and
 * the diagnostics interface receives a trace of entered methods, hooked calls and instructions.
 */
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces
{
  /// <summary>A place a value can be read from: a local, an argument, a field, an array element, or a value itself.</summary>
  public interface IInterpreterStackValueOrigin
  {
    /// <summary>
    /// Every stack value is also an origin, so callers such as TryToRuntimeValue call GetStackValue
    /// without first checking whether they hold a local, a field or a value.
    /// </summary>
    IInterpreterStackValue GetStackValue();
  }

  /// <summary>A value on the interpreter's evaluation stack.</summary>
  public interface IInterpreterStackValue : IInterpreterStackValueOrigin
  {
    IMetadataType Type { get; }
  }

  /// <summary>A value that lives in the debuggee, not only in the interpreter.</summary>
  public interface IRealInterpreterStackValue : IInterpreterStackValue
  {
    long Address { get; }
  }

  /// <summary>
  /// Covariant in TValue, so a value exposing a derived debuggee representation can be used where a
  /// base one is expected.
  /// </summary>
  public interface IRealInterpreterStackValue<out TValue> : IRealInterpreterStackValue
  {
    TValue RealValue { get; }
  }

  public interface ICanBeDefaultValue
  {
    bool IsDefaultValue { get; }
  }

  public interface IBoxableValue
  {
    ObjectStackValue Box(IMetadataType type);
  }

  public interface ICloneableStackValue
  {
    IInterpreterStackValue Clone();
  }

  /// <summary>
  /// The method a delegate points to and its bound target.
  /// </summary>
  public interface IDelegateInterpreterStackValue : IInterpreterStackValue
  {
    MethodInstantiation MethodInstantiation { get; }
    IInterpreterStackValue TargetValue { get; }
  }

  /// <summary>
  /// Known types are found either by CLR element type, as for string results of runtime calls, or
  /// by fully qualified name.
  /// </summary>
  public interface IInterpreterKnownTypesProvider
  {
    IMetadataType GetKnownType(ElementType type);
    IMetadataType GetKnownType(string fqn);
  }

  /// <summary>Writes what the interpreter changed back into the debuggee.</summary>
  public interface ISideEffectsHelper
  {
    /// <summary>
    /// Each setter takes the marshaller that turns interpreter values into debuggee values before
    /// they are written.
    /// </summary>
    void SetPhysicalArgument(int index, IInterpreterStackValueOrigin value, IInterpreterStackValuesMarshaller marshaller);
    void SetPhysicalLocalIfPossible(int index, IInterpreterStackValueOrigin value, bool isLocalByRef, IInterpreterStackValuesMarshaller marshaller);
    void SetFieldValue(FieldSpecification fieldSpecification, IInterpreterStackValue objRef, IInterpreterStackValue valueToSet, IInterpreterStackValuesMarshaller marshaller);
    void SetStaticFieldValue(FieldSpecification fieldSpecification, IInterpreterStackValue valueToSet, IInterpreterStackValuesMarshaller marshaller);
    void SetSyntheticVariable(string name, IInterpreterStackValue value, IMetadataType metadataClassType, IInterpreterStackValuesMarshaller marshaller);
    void SetArrayElement(IInterpreterStackValue arrayReference, IInterpreterStackValue newValue, IInterpreterStackValuesMarshaller marshaller, params int[] indices);
  }

  public interface ISideEffectsApplier
  {
    /// <summary>
    /// An applier pushes its changes through the helper, using the marshaller and fetch options for
    /// each write.
    /// </summary>
    void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options);
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller
{
  /// <summary>Turns interpreter values into debuggee values, creating them in the debuggee where needed.</summary>
  public interface IInterpreterStackValuesMarshaller : System.IDisposable
  {
  }

  /// <summary>
  /// Marshal reads the value from the origin and converts it into the debuggee representation
  /// TValue, typed as asType.
  /// </summary>
  public interface IInterpreterStackValuesMarshaller<TValue> : IInterpreterStackValuesMarshaller where TValue : class
  {
    TValue Marshal(IInterpreterStackValueOrigin value, IMetadataType asType);
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames
{
  /// <summary>
  /// One interpreted method's frame: its IL body, its arguments and locals as origins, and the
  /// generic substitutions that apply while it runs.
  /// </summary>
  public interface IILInterpreterStackFrame
  {
    IMetadataMethod MetadataMethod { get; }
    IMethodBody MethodBody { get; }
    ArgStackValueOrigin GetArgument(int index);
    void SetArgument(int index, IInterpreterStackValue value);
    LocalVariableStackValueOrigin GetLocal(int variableIndex);
    void SetLocal(IInterpreterStackValue value, int variableIndex);
    Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutions();
    ArgStackValueOrigin[] GetProcessedArguments();
    LocalVariableStackValueOrigin[] GetProcessedLocalVariables();
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// Receives a trace of a run: methods entered and left, hooked and runtime calls, each
  /// instruction with the stack pointer, and the remaining instructions when an exception stops
  /// execution.
  /// </summary>
  public interface IInterpreterDiagnostics
  {
    void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame);
    void HookedMethodExecuted(IMetadataMethod method, IMetadataType type, IInterpreterStackValue result);
    void LeaveMethod(IInterpreterStackValue result);
    void LogInstruction(int position, JetBrains.Metadata.IL.Instruction instruction, IInterpreterStackValue[] stackValueOrigins, int sp);
    void LogRuntimeCall(IMetadataMethod method, IMetadataType type);
    void LogStackState(IInterpreterStackValueOrigin[] values);
    void LogRestOfInstructionsOnException(System.Exception exception, JetBrains.Metadata.IL.Instruction currentInstruction);
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>The debuggee as the interpreter sees it: known types, values and memory, calls into it.</summary>
  public interface IInterpreterContext : IInterpreterKnownTypesProvider, ISideEffectsHelper
  {
    IValueFetchOptions Options { get; }
    IEvaluationOptions EvaluationOptions { get; }
    IClrArithmetic ClrArithmetic { get; }
    /// <summary>
    /// Pointer size of the debuggee, which can differ from the debugger's own.
    /// </summary>
    bool TargetIs64Bit { get; }
    long GetValueAddress(IInterpreterStackValue value);
    ulong GetReferenceAddress(IInterpreterStackValue referenceValue);
    IInterpreterStackValue DereferenceValueByAddress(long address, IMetadataType asType);
    long AddressOfFirstCharStringField(StringStackValue stackValue);
    long? GetArrayFirstElementAddress(RealSZArrayBase array);
    IInterpreterStackValue GetArrayElement(RealSZArrayBase arrayReference, params int[] indices);
    IInterpreterStackValue GetArrayElement(IInterpreterStackValue arrayReference, params int[] indices);
    bool IsRuntimeInitializedType(IMetadataClassType type);
    IInterpreterStackValue GetCurrentThreadObject();
    PrimitiveStackValue GetAppDomainId();
    IInterpreterStackValue GetStaticFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution);
    ISet<IMetadataType> GetComInterfaces(IInterpreterStackValue value);
    IMethodBody GetMethodBody(MethodInstantiation methodInstantiation);
    MethodInstantiation ExtractMethodFromDelegate(IInterpreterStackValue delegateStack);
    /// <summary>
    /// The marshaller is tied to the given lifetime and is also disposable.
    /// </summary>
    IInterpreterStackValuesMarshaller CreateMarshaller(Lifetime lf);
    ObjectStackValue CreateObjectValue(IMetadataClassType type, MethodSpecification ms, IInterpreterContext context, IInterpreterStackValue thisToCopy,
      IInterpreterStackValue[] stackValueArgs, IMetadataType[] substitutedParameters, IILInterpreterStackFrame interpreterStackFrame, IInterpreterStackValuesMarshaller marshaller);
    /// <summary>
    /// Runs a method in the debuggee. restoredThis hands back the receiver after the call, and
    /// virtualCall asks for virtual dispatch.
    /// </summary>
    IInterpreterStackValue CallMethodInternal(MethodInstantiation methodInstantiation, IMetadataType[] substitutedParameters, IInterpreterStackValue[] interpreterArguments,
      IInterpreterStackValue thisValue, IMetadataType constrainedTo, IILInterpreterStackFrame stackFrame, IInterpreterStackValuesMarshaller marshaller,
      out IInterpreterStackValue restoredThis, bool virtualCall = false);
  }

  /// <summary>
  /// TValue is the debugger's representation of a debuggee value; WrapRealValue and the other
  /// members move between it and interpreter stack values.
  /// </summary>
  public interface IInterpreterContext<TValue> : IInterpreterContext where TValue : class
  {
    TValue GetPhysicalArgument(int index);
    TValue GetPhysicalLocal(int index);
    int GetLocalsCount();
    IMetadataType GetValueMetadataType(TValue value);
    IInterpreterStackValue WrapRealValue(TValue value, IMetadataType type);
    TValue GetFieldValue(FieldSpecification fieldSpecification, TValue objRef);
    TValue Unbox(IMetadataType metadataType, TValue value);
    bool IsZeroOrNull(TValue value);
    /// <summary>
    /// Returns the value as a plain object and reports through isPointerAddress whether that object
    /// is an address.
    /// </summary>
    object AsPrimitive(TValue value, out bool isPointerAddress, bool unwrapStruct = false);
    long GetValueAddressInternal(TValue value);
    TValue DereferenceByRef(TValue value);
    TValue Box(TValue value, IMetadataType reinterpretAsType, bool promoteInvokes = false);
    IInterpreterStackValue GetArrayElement(TValue arrayReference, params int[] indices);
    void SetArrayElement(TValue arrayReference, TValue newValue, params int[] indices);
  }
}
