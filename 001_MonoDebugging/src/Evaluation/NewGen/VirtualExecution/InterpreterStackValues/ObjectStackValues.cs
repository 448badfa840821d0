/*
 * Object-like values of the interpreter: objects and struct copies whose fields live in a
 * dictionary, arrays of one or several dimensions, delegates, nulls, function pointers and
 * wrappers, several with a variant standing for a debuggee value. Interpreter-made values keep all
 * their state locally and give a field or element its type's default on first read.
 * Debuggee-backed arrays read elements from the debuggee on demand, record writes in a local map,
 * and replay them in ApplySideEffects, which then clears the record. Clone and Box copy value
 * types, while arrays, delegates and reference objects are shared, so a write through one holder
 * is seen by all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// An object made by the interpreter (or a struct copy, or a box): its fields live here, and a
  /// field never written reads as its type's default.
  /// </summary>
  public class ObjectStackValue : IInterpreterStackValue, ICloneableStackValue, IBoxableValue, ICanBeDefaultValue, ISideEffectsApplier
  {
    /// <summary>
    /// Keyed by field specification. An absent key means the field was never touched, and it reads
    /// as its type's default.
    /// </summary>
    private readonly IDictionary<FieldSpecification, IInterpreterStackValue> myFields;

    /// <summary>
    /// A passed dictionary is stored as it is, not copied, so callers such as Clone and Box hand
    /// over a fresh one from CloneFields.
    /// </summary>
    public ObjectStackValue(IMetadataType type, bool isBoxedValue = false, IDictionary<FieldSpecification, IInterpreterStackValue> fields = null)
    {
      Type = type;
      IsBoxed = isBoxedValue;
      myFields = fields ?? new Dictionary<FieldSpecification, IInterpreterStackValue>();
    }

    public IMetadataType Type { get; protected set; }
    public bool IsBoxed { get; protected set; }
    /// <summary>
    /// Every member of this class reads and writes fields through this property rather than through
    /// myFields.
    /// </summary>
    protected virtual IDictionary<FieldSpecification, IInterpreterStackValue> Fields => myFields;
    public IInterpreterStackValue GetStackValue() => this;

    /// <summary>
    /// Substitutes the owner's generic arguments, so a field declared as T in a type instantiated
    /// with int is typed int.
    /// </summary>
    protected static IMetadataType FieldType(FieldSpecification field) => field.Field.Type.SubstituteGenericArguments(field.OwnerType);

    /// <summary>
    /// The default is stored on first read, so later reads return the same instance and a
    /// struct-typed field can be changed in place through it.
    /// </summary>
    public virtual IInterpreterStackValue GetField(FieldSpecification field) =>
      Fields.TryGetValue(field, out var value) ? value : Fields[field] = IInterpreterStackValueEx.CreateDefaultValue(FieldType(field));

    /// <summary>
    /// The value is converted to the field's type before storing, so an int32 from the stack stored
    /// into a byte field is kept as a byte-typed primitive.
    /// </summary>
    public virtual void SetField(FieldSpecification field, IInterpreterStackValue value) => Fields[field] = value.TruncateValueIfNeeded(FieldType(field));

    /// <summary>
    /// The address holds no value of its own. Its origin records this object and the field.
    /// </summary>
    public virtual AddressStackValue GetFieldAddress(FieldSpecification field) =>
      AddressStackValue.CreateFieldValue(FieldType(field), null, new InstanceFieldStackValueOrigin(this, field));

    /// <summary>Struct fields are copied along; reference fields are shared.</summary>
    protected static IDictionary<FieldSpecification, IInterpreterStackValue> CloneFields(IDictionary<FieldSpecification, IInterpreterStackValue> fields) =>
      fields?.ToDictionary(p => p.Key, p => p.Value is ICloneableStackValue cloneable && p.Value.Type.IsValueType() ? cloneable.Clone() : p.Value);

    /// <summary>
    /// A reference-typed object returns itself, so copying a reference shares the object. A struct
    /// gets a new dictionary, so writes to the copy leave the original alone.
    /// </summary>
    public virtual IInterpreterStackValue Clone() => Type.IsValueType() ? new ObjectStackValue(Type, IsBoxed, CloneFields(Fields)) : this;

    /// <summary>
    /// Boxing an unboxed struct copies it once and marks the copy as boxed. Anything already boxed,
    /// or of reference type, comes back as the same instance.
    /// </summary>
    public virtual ObjectStackValue Box(IMetadataType type) => Type.IsValueType() && !IsBoxed ? new ObjectStackValue(Type, true, CloneFields(Fields)) : this;

    public bool IsBoxedPrimitive() => IsBoxed && Type.IsPrimitive();

    public virtual IInterpreterStackValue UnBox(IMetadataType unboxAsMetadataType = null)
    {
      var type = unboxAsMetadataType ?? Type;
      // Primitives and enums keep their payload in a single field, matched here by the names
      // m_value or value__.
      if (Type.IsPrimitiveOrEnum())
      {
        var payload = Fields.FirstOrDefault(p => p.Key.Field.Name is "m_value" or "value__").Value;
        // A missing or non-primitive payload yields the target type's default, so a boxed int
        // whose m_value was never set unboxes to 0.
        return payload is PrimitiveStackValue primitive ? new PrimitiveStackValue(primitive.Value, type) : IInterpreterStackValueEx.CreateDefaultValue(type);
      }
      // Other structs unbox as a copy, so changes to the unboxed value do not reach the box.
      return new ObjectStackValue(type, false, CloneFields(Fields));
    }

    /// <summary>
    /// True when there are no fields. It is false as soon as one field holds a value that is not
    /// ICanBeDefaultValue or is not default.
    /// </summary>
    public virtual bool IsDefaultValue => Fields.Values.All(v => v is ICanBeDefaultValue { IsDefaultValue: true });

    public virtual void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      // Forwards to fields that can apply side effects, skipping a field that holds this object
      // itself. ToList takes a snapshot before the appliers run.
      foreach (var applier in Fields.Values.OfType<ISideEffectsApplier>().Where(v => v != this).ToList())
        applier.ApplySideEffects(sideEffectsHelper, marshaller, options);
    }

    public override string ToString() => $"{GetType().Name} ({Type})";
  }

  /// <summary>An object of the debuggee; the typed subclass holds its handle.</summary>
  public abstract class RealObjectStackValue : ObjectStackValue, IRealInterpreterStackValue
  {
    protected RealObjectStackValue(IMetadataType type, bool isBoxedValue) : base(type, isBoxedValue) { }
    public abstract bool Changed { get; }
    public abstract long Address { get; }
  }

  /// <summary>A box around a debuggee primitive or struct; it is made in the debuggee only when its handle is needed.</summary>
  public class BoxedRealStackValue<TValue> : RealObjectStackValue<TValue> where TValue : class
  {
    /// <summary>
    /// The unboxed debuggee value. myBoxed is the debuggee box, created at most once by the
    /// RealValue getter.
    /// </summary>
    private readonly IRealInterpreterStackValue<TValue> myValue;
    private TValue myBoxed;

    public BoxedRealStackValue(IRealInterpreterStackValue<TValue> value, IInterpreterContext<TValue> context, IMetadataType type)
      : base((IMetadataClassType) (type ?? value.Type), null, context, true)
    {
      myValue = value;
    }

    /// <summary>
    /// Reading RealValue is what creates the box in the debuggee; later reads reuse it.
    /// </summary>
    public override TValue RealValue => myBoxed ??= Context.Box(myValue.RealValue, Type);

    /// <summary>
    /// While no debuggee box exists, the original value is returned directly. Once boxed, unboxing
    /// is left to the base implementation.
    /// </summary>
    public override IInterpreterStackValue UnBox(IMetadataType unboxAsMetadataType = null) =>
      myBoxed == null ? myValue : base.UnBox(unboxAsMetadataType);
  }

  /// <summary>The null reference; the typed subclass is a null of the debuggee.</summary>
  public class NullStackValue : IInterpreterStackValue, ICanBeDefaultValue
  {
    public NullStackValue(IMetadataType type) { Type = type; }
    public static NullStackValue CreateNullReference(IMetadataType type = null) => new NullStackValue(type);
    public IMetadataType Type { get; }
    /// <summary>
    /// A null reference is always a default value, so it passes ObjectStackValue's
    /// all-fields-default check.
    /// </summary>
    public bool IsDefaultValue => true;
    public IInterpreterStackValue GetStackValue() => this;
    public override string ToString() => "null";
  }

  public class RealNullStackValue<TValue> : NullStackValue, IRealInterpreterStackValue<TValue>
  {
    public RealNullStackValue(TValue value, IMetadataType type) : base(type) { RealValue = value; }
    public TValue RealValue { get; }
    /// <summary>
    /// Fixed at zero, whatever RealValue holds.
    /// </summary>
    public long Address => 0;
  }

  /// <summary>A one-dimensional zero-based array made by the interpreter; elements start at the element type's default.</summary>
  public class SZArrayStackValue : ObjectStackValue
  {
    /// <summary>
    /// Unset slots hold null and get their default on first read.
    /// </summary>
    private readonly IInterpreterStackValue[] myElements;

    public SZArrayStackValue(IMetadataArrayType type, uint length) : base(type)
    {
      Length = length;
      myElements = new IInterpreterStackValue[length];
    }

    /// <summary>
    /// Used by debuggee-backed arrays, which store elements their own way. This constructor does
    /// not create the base element array.
    /// </summary>
    protected SZArrayStackValue(IMetadataArrayType type, uint length, bool real) : base(type)
    {
      Length = length;
    }

    public IMetadataType ElementType => ((IMetadataArrayType) Type).ElementType;
    public uint Length { get; }

    /// <summary>
    /// ??= stores the default, so a struct element read once stays the same instance for later
    /// reads and writes.
    /// </summary>
    public virtual IInterpreterStackValue GetElementValue(int index) =>
      myElements[index] ??= IInterpreterStackValueEx.CreateDefaultValue(ElementType);

    public virtual void SetElementValue(int index, IInterpreterStackValue value) => myElements[index] = value.TruncateValueIfNeeded(ElementType);

    /// <summary>The IndexOutOfRangeException to throw for the index, or null when it is in range.</summary>
    public ThrownExceptionStackValue CheckIndexOutOfRange(long index, IInterpreterKnownTypesProvider knownTypesProvider) =>
      index < 0 || index >= Length ? ThrownExceptionStackValue.CreateIndexOfRangeException(knownTypesProvider) : null;

    /// <summary>Reads a primitive of another type across element bytes, starting at a byte offset.</summary>
    public IInterpreterStackValue GetAsTypeWithOffset(int offset, IMetadataType asType)
    {
      // Element types without a primitive size throw NotSupportedException.
      var size = ElementType.GetPrimitiveTypeSize() ?? throw new NotSupportedException();
      var bytes = new List<byte>();
      // Starts at the element holding the offset and gathers whole elements until the bytes cover
      // the offset inside that element plus the target size, or the array ends. For example, with
      // int16 elements, offset 3 and an int32 target: start at index 1 and need 3 % 2 + 4 = 5
      // bytes, so elements 1, 2 and 3 give 6 bytes, read from byte 1.
      for (var index = offset / size; index < Length && bytes.Count < offset % size + (asType.GetPrimitiveTypeSize() ?? 0); index++)
        bytes.AddRange(BitConverterEx.GetBytes((PrimitiveStackValue) GetElementValue(index)));
      return BitConverterEx.GetPrimitiveValue(bytes.ToArray(), asType, offset % size);
    }

    /// <summary>
    /// Arrays are reference types, so cloning and boxing return the same array.
    /// </summary>
    public override IInterpreterStackValue Clone() => this;
    public override ObjectStackValue Box(IMetadataType type) => this;
    public override string ToString() => $"{GetType().Name} ({ElementType}[{Length}])";
  }

  /// <summary>An array of the debuggee; elements are read on demand and writes wait for the side effects.</summary>
  public abstract class RealSZArrayBase : SZArrayStackValue, IRealInterpreterStackValue
  {
    /// <summary>
    /// Passes the flag that selects the constructor without base element storage, so element reads
    /// and writes go through this subclass's overrides.
    /// </summary>
    protected RealSZArrayBase(IMetadataArrayType type, uint length) : base(type, length, true) { }
    public abstract long? AddressOfFirstElement { get; }
    public abstract long Address { get; }
  }

  public class RealSZArrayStackValue<TValue> : RealSZArrayBase, IRealInterpreterStackValue<TValue> where TValue : class
  {
    private readonly IInterpreterContext<TValue> myContext;
    /// <summary>
    /// Elements read or written during the evaluation, by index. myChanged marks which of them were
    /// written.
    /// </summary>
    private readonly Dictionary<int, IInterpreterStackValue> myElements = new Dictionary<int, IInterpreterStackValue>();
    private readonly HashSet<int> myChanged = new HashSet<int>();

    public RealSZArrayStackValue(TValue value, IMetadataArrayType type, uint length, IInterpreterContext<TValue> context) : base(type, length)
    {
      RealValue = value;
      myContext = context;
    }

    public TValue RealValue { get; }
    public override long? AddressOfFirstElement => myContext.GetArrayFirstElementAddress(this);
    public override long Address => myContext.GetValueAddress(this);

    /// <summary>
    /// Fetched from the debuggee once per index and then cached until ApplySideEffects clears the
    /// cache.
    /// </summary>
    public override IInterpreterStackValue GetElementValue(int index) =>
      myElements.TryGetValue(index, out var value) ? value : myElements[index] = myContext.GetArrayElement(RealValue, index);

    public override void SetElementValue(int index, IInterpreterStackValue value)
    {
      // The write stays local; the debuggee array is untouched until ApplySideEffects.
      myElements[index] = value.TruncateValueIfNeeded(ElementType);
      myChanged.Add(index);
    }

    public override void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      // Each changed index is asserted and written separately, and the assertion is never reached
      // when nothing changed.
      foreach (var index in myChanged)
      {
        options.AssertTargetInvokeAllowed();
        sideEffectsHelper.SetArrayElement(this, myElements[index], marshaller, index);
      }
      myChanged.Clear();
      // Clearing the read cache as well makes later reads fetch fresh values from the debuggee.
      myElements.Clear();
    }
  }

  /// <summary>A multi-dimensional array; elements are addressed by one index per dimension.</summary>
  public class MultiDimArray : ObjectStackValue
  {
    /// <summary>
    /// Keyed by the indices joined with commas. For example, [1, 2] becomes "1,2", so equal index
    /// sets find the same entry.
    /// </summary>
    private readonly Dictionary<string, IInterpreterStackValue> myElements = new Dictionary<string, IInterpreterStackValue>();

    public MultiDimArray(IMetadataArrayType type, uint length) : base(type) { Length = length; }

    public uint Length { get; }
    public IMetadataType ElementType => ((IMetadataArrayType) Type).ElementType;
    protected static string Key(int[] indices) => string.Join(",", indices);

    /// <summary>
    /// Unlike the one-dimensional array, the default is not stored, so each read of an unset
    /// element creates a new default value.
    /// </summary>
    public virtual IInterpreterStackValue GetElement(int[] indices) =>
      myElements.TryGetValue(Key(indices), out var value) ? value : IInterpreterStackValueEx.CreateDefaultValue(ElementType);

    public virtual void SetElement(int[] indices, IInterpreterStackValue value) => myElements[Key(indices)] = value.TruncateValueIfNeeded(ElementType);
    public override IInterpreterStackValue Clone() => this;
  }

  public class RealMultiDimArray<TValue> : MultiDimArray, IRealInterpreterStackValue<TValue> where TValue : class
  {
    private readonly IInterpreterContext<TValue> myContext;
    /// <summary>
    /// Only writes are kept, together with their index array, so ApplySideEffects can pass the
    /// indices back to the helper.
    /// </summary>
    private readonly Dictionary<string, (int[] indices, IInterpreterStackValue value)> myChanged = new Dictionary<string, (int[], IInterpreterStackValue)>();

    public RealMultiDimArray(TValue value, IInterpreterContext<TValue> context, IMetadataArrayType type, uint length) : base(type, length)
    {
      RealValue = value;
      myContext = context;
    }

    public TValue RealValue { get; }
    public long Address => myContext.GetValueAddress(this);

    /// <summary>
    /// Elements that were not written are fetched from the debuggee on every read; nothing is
    /// cached.
    /// </summary>
    public override IInterpreterStackValue GetElement(int[] indices) =>
      myChanged.TryGetValue(Key(indices), out var changed) ? changed.value : myContext.GetArrayElement(RealValue, indices);

    public override void SetElement(int[] indices, IInterpreterStackValue value) => myChanged[Key(indices)] = (indices, value.TruncateValueIfNeeded(ElementType));

    public override void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      foreach (var (indices, value) in myChanged.Values)
      {
        options.AssertTargetInvokeAllowed();
        sideEffectsHelper.SetArrayElement(this, value, marshaller, indices);
      }
      // Only the pending writes are cleared; there is no read cache here.
      myChanged.Clear();
    }
  }

  /// <summary>A delegate made by the interpreter: its target object and method.</summary>
  public class DelegateStackValue : ObjectStackValue, IDelegateInterpreterStackValue
  {
    public DelegateStackValue(MethodInstantiation methodInstantiation, IInterpreterStackValue targetValue, IMetadataClassType delegateType, IInterpreterContext context)
      : base(delegateType)
    {
      MethodInstantiation = methodInstantiation;
      TargetValue = targetValue;
    }

    public MethodInstantiation MethodInstantiation { get; }
    public IInterpreterStackValue TargetValue { get; }
    /// <summary>
    /// Returns the same instance, so copies share the delegate.
    /// </summary>
    public override IInterpreterStackValue Clone() => this;
  }

  public class RealDelegateStackValue<TValue> : RealObjectStackValue<TValue>, IDelegateInterpreterStackValue where TValue : class
  {
    public RealDelegateStackValue(IMetadataClassType type, TValue realValue, IInterpreterContext<TValue> context) : base(type, realValue, context) { }

    /// <summary>
    /// Asked of the context on every read, not cached.
    /// </summary>
    public MethodInstantiation MethodInstantiation => Context.ExtractMethodFromDelegate(this);

    public IInterpreterStackValue TargetValue
    {
      get
      {
        // Finds System.Delegate among the base types and reads its _target field through GetField.
        // First throws if either one is missing.
        var delegateType = (IMetadataClassType) Type.GetBaseTypes().First(x => x.FullName == "System.Delegate");
        return GetField(new FieldSpecification(delegateType.Type.GetFields().First(x => x.Name == "_target"), delegateType));
      }
    }
  }

  /// <summary>A ByReference&lt;T&gt;: a struct that only wraps an address.</summary>
  public class ByRefObjectStackValue : ObjectStackValue
  {
    public ByRefObjectStackValue(AddressStackValue address, IMetadataClassType type) : base(type) { Address = address; }
    public AddressStackValue Address { get; }
    /// <summary>
    /// Returns the same wrapper, so every copy holds the same address value.
    /// </summary>
    public override IInterpreterStackValue Clone() => this;
  }

  /// <summary>The address of a method, as ldftn pushes it.</summary>
  public class FunctionPointerValue : IInterpreterStackValue
  {
    public FunctionPointerValue(MethodInstantiation methodInstantiation, IMetadataType type)
    {
      MethodInstantiation = methodInstantiation;
      Type = type;
    }

    public MethodInstantiation MethodInstantiation { get; }
    public IMetadataType Type { get; }
    public IInterpreterStackValue GetStackValue() => this;
    public override string ToString() => $"&{MethodInstantiation}";
  }

  /// <summary>An object of the debugger's own runtime, passed to methods run on the debugger side.</summary>
  public class DebuggerRuntimeObjectStackValue : IInterpreterStackValue
  {
    public DebuggerRuntimeObjectStackValue(object value, IMetadataType type)
    {
      Value = value;
      Type = type;
    }

    public object Value { get; }
    public IMetadataType Type { get; }
    public IInterpreterStackValue GetStackValue() => this;
  }

  /// <summary>A value the debuggee cannot give (an optimized-away local, say).</summary>
  public partial class UnAvailableInterpreterStackValue
  {
    public UnAvailableInterpreterStackValue(IMetadataType type) { Type = type; }
    public IMetadataType Type { get; }
    public IInterpreterStackValue GetStackValue() => this;
    public override string ToString() => "<unavailable>";
  }
}
