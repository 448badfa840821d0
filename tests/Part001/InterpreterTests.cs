/*
 * Runs methods of App.Calc through the IL interpreter and checks results, hooked calls, thrown
 * exceptions and data-flow gray-outs. TestInterpreterContext keeps every debuggee value as a plain
 * CLR object: primitives and strings as themselves, objects as FakeObject instances. Most of its
 * members throw NotSupportedException, so only IL that reads arguments, locals, FakeObject fields,
 * primitives and strings can run. Each test loads a Debuggee, builds a context, a frame holding
 * the method body and arguments, and a StaticMembersHolder from that context. It then calls
 * ILCodeInterpreter.Execute under a lifetime that a using declaration ends when the test returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util.Logging;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.StaticMembersHolder;
using Mono.Debugging.Win32.DFA;
using Xunit;

namespace Tests.Part001
{
  /// <summary>An object of the stand-in debuggee: its type and field values by name.</summary>
  public class FakeObject
  {
    public FakeObject(IMetadataClassType type, Dictionary<string, object> fields)
    {
      Type = type;
      Fields = fields;
    }

    public IMetadataClassType Type { get; }
    /// <summary>
    /// GetFieldValue reads this dictionary by metadata field name, so a key must match the field's
    /// Name exactly.
    /// </summary>
    public Dictionary<string, object> Fields { get; }
  }

  /// <summary>The stand-in debuggee under the interpreter: primitives and strings are plain values, objects are <see cref="FakeObject"/>s.</summary>
  public class TestInterpreterContext : InterpreterContextBase<object>
  {
    /// <summary>
    /// Physical argument values served by index through GetPhysicalArgument; never written, since
    /// SetPhysicalArgument throws.
    /// </summary>
    private readonly object[] myArgs;
    /// <summary>
    /// Physical local values served by index through GetPhysicalLocal; GetLocalsCount reports this
    /// array's length.
    /// </summary>
    private readonly object[] myLocals;

    public TestInterpreterContext(IStackFrame frame, MetadataLoader loader, object[] args = null, object[] locals = null)
      : base(frame, new ValueFetchOptions(), Mono.Debugging.Evaluation.NewGen.VirtualExecution.ClrArithmetic.Instance, loader, Logger.GetLogger<TestInterpreterContext>())
    {
      // A null argument or local array becomes empty, so GetLocalsCount returns 0 and any index
      // read throws IndexOutOfRangeException.
      myArgs = args ?? new object[0];
      myLocals = locals ?? new object[0];
    }

    public override object GetPhysicalLocal(int index) => myLocals[index];
    /// <summary>
    /// Like every member here that throws NotSupportedException, this makes the test fail with that
    /// exception if interpretation ever reaches it.
    /// </summary>
    public override void SetLocal(int index, object value) => throw new NotSupportedException();
    public override void SetByRefLocalPointerToValue(int index, AddressStackValue value, IInterpreterStackValuesMarshaller marshaller) => throw new NotSupportedException();
    /// <summary>
    /// The address is the identity hash of the object instance, not a value derived from its
    /// content, so two equal boxed ints are separate instances with their own codes.
    /// </summary>
    public override long GetValueAddressInternal(object value) => RuntimeHelpers.GetHashCode(value);
    public override long GetArrayFirstElementAddressInternal(object value) => throw new NotSupportedException();
    /// <summary>
    /// Strings and primitives pass through unchanged, so a created value is the CLR value itself.
    /// </summary>
    public override object CreateStringValue(string value) => value;
    public override object CreatePrimitiveValue(object value) => value;
    public override object GetTypeObjectInternal(IMetadataType metadataType) => throw new NotSupportedException();
    public override IInterpreterStackValue GetMethodInfo(MethodInstantiation method, IMetadataType genericType) => throw new NotSupportedException();
    /// <summary>
    /// Returns the value unchanged, never reports a pointer address and ignores unwrapStruct.
    /// </summary>
    public override object AsPrimitive(object value, out bool isPointerAddress, bool unwrapStruct = false) { isPointerAddress = false; return value; }
    public override bool IsBoxedValue(object value) => false;
    /// <summary>
    /// A direct cast, so a non-string value throws InvalidCastException.
    /// </summary>
    public override string AsString(object value) => (string) value;
    /// <summary>
    /// For a boxed value type this compares against that type's default: a boxed 0 gives true and a
    /// boxed 10 gives false.
    /// </summary>
    public override bool IsZeroOrNull(object value) => value == null || value.Equals(Activator.CreateInstance(value.GetType()));
    public override bool TryFillZeros(object value) => throw new NotSupportedException();
    public override bool IsNull(object value) => value == null;
    public override object CreateNullReference() => throw new NotSupportedException();
    public override object CreateNullReference(IMetadataType type) => throw new NotSupportedException();
    public override object CopyValueFromMemory(long address, ElementType elementType) => throw new NotSupportedException();
    public override object CopyValueFromMemory(long address, IMetadataType metadataType) => throw new NotSupportedException();
    /// <summary>
    /// Only FakeObject instances and strings count as references; boxed primitives are values.
    /// </summary>
    public override bool IsReferenceValue(object value) => value is FakeObject || value is string;
    /// <summary>
    /// Uses the same identity hash as GetValueAddressInternal, so both members give one number for
    /// a given object.
    /// </summary>
    public override ulong GetReferenceAddress(object referenceValue) => (ulong) RuntimeHelpers.GetHashCode(referenceValue);
    public override IInterpreterStackValue GetReferenceFromAddress(long address) => throw new NotSupportedException();
    public override void CopyValueToMemory(long address, object value, ElementType elementType) => throw new NotSupportedException();
    public override void CopyValueToMemory(long address, object value, IMetadataType metadataType, IDictionary<IMetadataTypeParameter, IMetadataType> substitution) => throw new NotSupportedException();
    public override void WriteReferenceAddressToMemory(long address, object value) => throw new NotSupportedException();
    public override object NewObject(MethodSpecification ctor, IMetadataType[] substitutedParameters, IInterpreterStackValue[] stackValues, IILInterpreterStackFrame interpreterStackFrame, object[] args, IInterpreterStackValue thisToCopy) => throw new NotSupportedException();
    public override object NewObjectNoConstructorInternal(IMetadataType metadataType, bool promoteFullInvokes = false) => throw new NotSupportedException();
    /// <summary>
    /// objRef must be a FakeObject, otherwise the cast throws InvalidCastException, and a name
    /// missing from Fields throws KeyNotFoundException. In the watch test, myField gives 40.
    /// </summary>
    public override object GetFieldValue(FieldSpecification fieldSpecification, object objRef) => ((FakeObject) objRef).Fields[fieldSpecification.Field.Name];
    public override void SetFieldValue(FieldSpecification fieldSpecification, object objRef, object valueToSet) => throw new NotSupportedException();
    public override object GetStaticFieldValueInternal(FieldSpecification fieldSpecification) => throw new NotSupportedException();
    public override long AddressOfFirstCharStringField(StringStackValue stackValue) => throw new NotSupportedException();
    /// <summary>
    /// Every type is reported as already initialized at runtime.
    /// </summary>
    public override bool IsRuntimeInitializedType(IMetadataClassType type) => true;
    public override IInterpreterStackValue GetCurrentThreadObject() => throw new NotSupportedException();
    public override IMetadataType GetKnownType(string fqn) => MetadataLoader.GetTypeInfo(fqn).ToClassType();
    public override string ReadStackTraceFromExceptionValue(RealObjectStackValue realObjectStackValue) => throw new NotSupportedException();
    public override void SetStaticFieldValue(FieldSpecification fieldSpecification, object valueToSet) => throw new NotSupportedException();
    public override object NewSzArray(IMetadataType elementType, int size, bool promoteInvokes = false) => throw new NotSupportedException();
    public override uint GetArrayLength(object arrayValue) => throw new NotSupportedException();
    public override object CallMethod(MethodInstantiation methodInstantiation, object[] args, IInterpreterStackValue[] argStackValues, IILInterpreterStackFrame stackFrame, object copyResultTo = null) => throw new NotSupportedException();
    public override MethodInstantiation LookupGenericInterfaceMethodOnArray(MethodInstantiation methodInstantiation) => throw new NotSupportedException();
    public override object Box(object value, IMetadataType reinterpretAsType, bool promoteInvokes = false) => throw new NotSupportedException();
    public override object NormalizeReturnValue(IMetadataType returnType, object returnValue) => throw new NotSupportedException();
    public override int GetLocalsCount() => myLocals.Length;
    /// <summary>
    /// A FakeObject supplies its own metadata type. Any other value maps its CLR runtime type to an
    /// element type and then to the loader's well-known type: a boxed int resolves to the metadata
    /// type of System.Int32.
    /// </summary>
    public override IMetadataType GetValueMetadataType(object value) => value is FakeObject fake ? fake.Type : MetadataLoader.GetWellKnownType(value.GetType().ToElementType()).ToClassType();
    protected override object GetArrayElementInternal(object arrayReference, params int[] indices) => throw new NotSupportedException();
    public override void SetArrayElement(object arrayReference, object newValue, params int[] indices) => throw new NotSupportedException();
    public override object Unbox(IMetadataType metadataType, object value) => throw new NotSupportedException();
    public override ISet<IMetadataType> GetComInterfaces(object value) => throw new NotSupportedException();
    public override IInterpreterStackValue GetFieldInfo(FieldSpecification field, IMetadataType genericType) => throw new NotSupportedException();
    protected override IInterpreterStackValue GetFieldInfoHandle(FieldSpecification field, IMetadataType genericType, bool forceFieldAssemblyLoad) => throw new NotSupportedException();
    public override void InitArray(SZArrayStackValue array, LdtokenOperandValue token, MethodInstantiation initArrayRuntimeMethod, Lifetime lf) => throw new NotSupportedException();
    public override object GetMethodAddress(MethodInstantiation methodInstantiation) => throw new NotSupportedException();
    public override object CreateDelegateValue(MethodInstantiation targetMethod, IMetadataClassType delegateType, object targetObjectCanBeNull) => throw new NotSupportedException();
    public override uint SizeOf(IMetadataClassType metadataType) => throw new NotSupportedException();
    public override bool CanBeTreatedAsAddress(object originValue) => throw new NotSupportedException();
    public override IInterpreterStackValue GetUserObject(string name) => throw new NotSupportedException();
    public override object DereferenceByRef(object value) => throw new NotSupportedException();
    public override void CreateSyntheticVariable(string name, IMetadataType metadataTypeInfo) => throw new NotSupportedException();
    public override void SetSyntheticVariableInternal(string name, object value, IMetadataType metadataClassType) => throw new NotSupportedException();
    public override (IInterpreterStackValue, IMetadataType) GetSyntheticVariable(string name) => throw new NotSupportedException();
    public override bool IsPointerOrValuePassedByRef(object value) => throw new NotSupportedException();
    public override bool TryReAssignParameterAfterMethodCall(object value, IMetadataType type, bool passedByRefAlready, out object restored) => throw new NotSupportedException();
    public override object GetPhysicalArgument(int index) => myArgs[index];
    public override void SetPhysicalArgument(int index, object value) => throw new NotSupportedException();
    /// <summary>
    /// Reads the IL body again from the method's own assembly image on each call; nothing is
    /// cached.
    /// </summary>
    public override IMethodBody GetMethodBody(MethodInstantiation methodInstantiation) => methodInstantiation.MethodSpecification.Method.Assembly.CreateImageBodyReader().GetMethodBody(methodInstantiation.MethodSpecification.Method);
  }

  /// <summary>
  /// A frame over physical values: arguments and locals come from the context's GetPhysicalArgument
  /// and GetPhysicalLocal.
  /// </summary>
  public class RealFrame : ILInterpreterRealStackFrame<object>
  {
    public RealFrame(IInterpreterContext<object> context, IMetadataMethod method, IMethodBody body) : base(context, method, body) { }
    /// <summary>
    /// Always an empty substitution, so the frame's method runs with no generic parameters bound.
    /// </summary>
    protected override Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionsInternal() => new Dictionary<IMetadataTypeParameter, IMetadataType>();
  }

  public class InterpreterTests
  {
    /// <summary>
    /// Records the name of each method the interpreter reports through HookedMethodExecuted. All
    /// other diagnostics keep the behavior of NullInterpreterDiagnostics.
    /// </summary>
    private class HookLog : NullInterpreterDiagnostics
    {
      public readonly List<string> Hooked = new List<string>();
      public override void HookedMethodExecuted(IMetadataMethod method, IMetadataType type, IInterpreterStackValue result) => Hooked.Add(method.Name);
    }

    /// <summary>
    /// Interprets Loop with the single argument 10. The result must be 25, and Max must be reported
    /// exactly four times through the hook.
    /// </summary>
    [Fact]
    public void InterpretsLoopWithBranchesAndHookedCall()
    {
      var debuggee = new Debuggee();
      // Ending this definition at the end of the method also ends the session and everything tied
      // to its lifetime.
      using var definition = Lifetime.Define();
      var session = Debuggee.Session(definition.Lifetime);
      var context = new TestInterpreterContext(new TestFrame(session), debuggee.Loader);
      var method = debuggee.Method("App.Calc", "Loop");
      var body = method.Assembly.CreateImageBodyReader().GetMethodBody(method);
      // Empty method and type generic argument arrays; the argument is passed as an interpreter
      // stack value typed I4, not as a physical argument.
      var frame = new ILInterpreterStackFrame(method, new IMetadataType[0], new IMetadataType[0], body, new IInterpreterStackValue[] {new PrimitiveStackValue(10, context.GetKnownType(ElementType.I4))});
      var log = new HookLog();

      // The result is the interpreter stack value the method returns; the hook log sees each
      // hooked call made during the run.
      var result = ILCodeInterpreter.Execute(context, frame, StaticMembersHolder.Create(context), definition.Lifetime, log);
      Assert.Equal(25, ((PrimitiveStackValue) result).Value);
      Assert.Equal(4, log.Hooked.Count(n => n == "Max"));
    }

    /// <summary>
    /// Each case is either a returned primitive, compared through ToString, or an exception thrown
    /// out of SafeDiv, compared by its type's full name.
    /// </summary>
    [Theory]
    [InlineData(10, 2, "5000000")]
    [InlineData(1, 0, "-1000000")]
    [InlineData(10000, 1, "System.OverflowException")]
    public void HandlesExceptionsOfInterpretedCode(int a, int b, string expected)
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var context = new TestInterpreterContext(new TestFrame(Debuggee.Session(definition.Lifetime)), debuggee.Loader);
      var method = debuggee.Method("App.Calc", "SafeDiv");
      var args = new IInterpreterStackValue[] {new PrimitiveStackValue(a, context.GetKnownType(ElementType.I4)), new PrimitiveStackValue(b, context.GetKnownType(ElementType.I4))};
      var frame = new ILInterpreterStackFrame(method, new IMetadataType[0], new IMetadataType[0], method.Assembly.CreateImageBodyReader().GetMethodBody(method), args);

      var result = ILCodeInterpreter.Execute(context, frame, StaticMembersHolder.Create(context), definition.Lifetime);
      // An exception escaping the interpreted method comes back as a ThrownExceptionStackValue
      // instead of propagating into the test, so both outcomes are read from the same result.
      Assert.Equal(expected, result is ThrownExceptionStackValue thrown ? thrown.Type.FullName : ((PrimitiveStackValue) result).Value.ToString());
    }

    /// <summary>
    /// Builds a fresh Debuggee, context and frame on every call and returns the raw primitive. The
    /// cast throws InvalidCastException if the method returns anything else, including a thrown
    /// exception.
    /// </summary>
    private static object Run(string name, params IInterpreterStackValue[] args)
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var context = new TestInterpreterContext(new TestFrame(Debuggee.Session(definition.Lifetime)), debuggee.Loader);
      var method = debuggee.Method("App.Calc", name);
      var frame = new ILInterpreterStackFrame(method, new IMetadataType[0], new IMetadataType[0], method.Assembly.CreateImageBodyReader().GetMethodBody(method), args);
      // The value is taken out before the using declaration ends the lifetime.
      return ((PrimitiveStackValue) ILCodeInterpreter.Execute(context, frame, StaticMembersHolder.Create(context), definition.Lifetime)).Value;
    }

    [Fact]
    public void ReferenceEqualityOfATypeObjectAndAStringIsFalse()
    {
      var loader = new Debuggee().Loader;
      var type = loader.GetTypeInfo("System.Type").ToClassType();
      // The string operand is built directly as a StringStackValue typed System.String.
      var text = new StringStackValue("x", loader.GetTypeInfo("System.String").ToClassType());
      // Same receives the string and a TypeObjectStackValue built from System.Type for both of its
      // type arguments, and must return false.
      Assert.Equal(false, Run("Same", text, new TypeObjectStackValue(type, type)));
    }

    /// <summary>
    /// WrapsLong takes no arguments and must return true.
    /// </summary>
    [Fact]
    public void GenericCallIsSubstitutedAfreshForEachInstantiation() => Assert.Equal(true, Run("WrapsLong"));

    /// <summary>
    /// Splice takes no arguments and must return 0x0102, which is 258.
    /// </summary>
    [Fact]
    public void MisalignedStoreSpansTwoArrayElements() => Assert.Equal(0x0102, Run("Splice"));

    /// <summary>
    /// Interprets Gray with arguments 1 and true under DFA diagnostics and expects no gray span to
    /// be reported.
    /// </summary>
    [Fact]
    public void GrayOutsOfANodeWhoseDropHookIsNotReachedAreAllDropped()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var context = new TestInterpreterContext(new TestFrame(Debuggee.Session(definition.Lifetime)), debuggee.Loader);
      var method = debuggee.Method("App.Calc", "Gray");
      var body = method.Assembly.CreateImageBodyReader().GetMethodBody(method);
      var frame = new ILInterpreterStackFrame(method, new IMetadataType[0], new IMetadataType[0], body,
        new IInterpreterStackValue[] {new PrimitiveStackValue(1, context.GetKnownType(ElementType.I4)), new PrimitiveStackValue(true, context.GetKnownType(ElementType.BOOLEAN))});
      // Each DFAResult published on this signal adds the start line of each of its gray spans to
      // grayedOut while the test lifetime lasts.
      var signal = new JetBrains.Collections.Viewable.Signal<DFAResult>();
      var grayedOut = new List<int>();
      signal.Advise(definition.Lifetime, result => grayedOut.AddRange(result.GraySpanInfos.Select(span => span.StartLine)));
      var diagnostics = new DFAInterpreterDiagnostics(signal, 0, new NullInterpreterDiagnostics(), new int[0], null);
      // The state is created here, not inside Execute, so the test can read the instruction
      // pointer that Execute leaves in it.
      var state = new ILCodeInterpreter.ILInterpreterState(frame);

      ILCodeInterpreter.Execute(context, frame, StaticMembersHolder.Create(context), definition.Lifetime, diagnostics, state);
      // Must follow Execute, because it uses the Ip of the finished run; any span it publishes
      // arrives through the signal advised above.
      diagnostics.ProcessLeftAssumptions(body, state.Ip - 1);
      Assert.Empty(grayedOut);
    }

    /// <summary>
    /// Compiles a watch expression at a paused Run frame, then interprets the generated method over
    /// physical values. this is calc with myField 40, argument a is 1, and the first local is 2,
    /// giving 2 × 10 + 40 + 1 = 61.
    /// </summary>
    [Fact]
    public void CompiledWatchExpressionReadsFrameLocalAndField()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var (session, frame, info) = CompilerTests.Paused(debuggee, definition.Lifetime, "App.Calc", "Run");
      var compiled = (SuccessResult) session.GetComponent<IDebuggerExpressionCompiler>().CompileExpression(frame, info, "local * 10 + myField + a", session.EvaluationOptions);
      // Loads the compiled assembly into the same loader and takes the one method with the
      // compiled name; Single throws if there is none or more than one.
      var method = debuggee.Loader.LoadFrom(compiled.Assembly).GetTypeInfoFromQualifiedName(compiled.TypeName, true).GetMethods().Single(m => m.Name == compiled.MethodName);
      // The receiver carries the declaring type of Run and the single field the expression reads.
      var calc = new FakeObject(debuggee.Method("App.Calc", "Run").DeclaringType.ToClassType(), new Dictionary<string, object> {["myField"] = 40});
      // Physical arguments are this and 1, and physical locals are 2 and 0, read by index through
      // the context.
      var context = new TestInterpreterContext(frame, debuggee.Loader, new object[] {calc, 1}, new object[] {2, 0});
      // The body comes from the context, which reads it from the compiled assembly's image.
      var realFrame = new RealFrame(context, method, context.GetMethodBody(new MethodInstantiation(new MethodSpecification(method))));

      var result = ILCodeInterpreter.Execute(context, realFrame, StaticMembersHolder.Create(context), definition.Lifetime);
      Assert.Equal(61, ((PrimitiveStackValue) result).Value);
    }
  }
}
