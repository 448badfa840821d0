/*
 * Helpers shared by the interpreter's values, then a per-evaluation store of static fields, then
 * the marshaller that turns interpreter values into debuggee values. The helpers create default
 * values, convert primitives to a slot's type, and take primitive, string or debuggee values out
 * of stack values. StaticMembersHolder caches each static field on first read and records writes
 * to runtime-initialized types so ApplySideEffects can replay them. Fields of types registered as
 * interpreter-initialized start from defaults and are not written to the debuggee. The marshaller
 * maps each interpreter-made object or array to one debuggee value and registers it before
 * marshalling its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces
{
  public static class IInterpreterStackValueEx
  {
    /// <summary>Zero for primitives and enums, null for references and pointers, an empty struct for other value types.</summary>
    public static IInterpreterStackValue CreateDefaultValue(IMetadataType type)
    {
      // Tested before the primitive check, so a pointer or reference type never gets a numeric
      // zero.
      if (type is IMetadataPointerType || type is IMetadataReferenceType) return AddressStackValue.CreateValueWithAddress(type, null, 0);
      // Enums are reduced to their underlying element type, so an enum defaults to a zero of that
      // type while the value keeps the enum as its type.
      var elementType = type.UnwrapEnumType().ToElementType();
      if (elementType.IsSimplePrimitive())
        return new PrimitiveStackValue(ClrArithmetic.Instance.Conv(0, elementType), type);
      // Value types that are not simple primitives become an ObjectStackValue with no fields, and
      // those fields then read as defaults on demand.
      return type.IsValueType() ? new ObjectStackValue(type) : NullStackValue.CreateNullReference(type);
    }

    /// <summary>A primitive stored into a slot of a narrower or other primitive type takes that type, as stloc and stfld do.</summary>
    public static IInterpreterStackValue TruncateValueIfNeeded(this IInterpreterStackValue value, IMetadataType type)
    {
      // Nulls, addresses and every value that is not a primitive pass through unchanged.
      if (value == null || type == null || value is AddressStackValue || !(value is PrimitiveStackValue primitive)) return value;
      var elementType = type.UnwrapEnumType().ToElementType();
      // The value is also returned unchanged when the target is not a simple primitive or the
      // types already match, so no new value is made.
      if (!elementType.IsSimplePrimitive() || value.Type.IsEqualTo(type)) return value;
      // The result keeps the slot's own type, so a store into an enum slot yields a value typed as
      // the enum but converted to its underlying type.
      return new PrimitiveStackValue(ClrArithmetic.Instance.Conv(primitive.Value, elementType), type);
    }

    public static T GetPrimitiveValue<T>(this IInterpreterStackValue value)
    {
      // The cast throws InvalidCastException when the value is not a primitive.
      var primitive = (PrimitiveStackValue) value.GetStackValue();
      // No conversion when the payload is already a T. Otherwise it is converted through T's
      // element type, for example an int32 payload read as long.
      return primitive.Value is T typed ? typed : (T) ClrArithmetic.Instance.Conv(primitive.Value, typeof(T).ToElementType());
    }

    public static string GetAsStringOrNull(this IInterpreterStackValue value) => (value?.GetStackValue() as StringStackValue)?.Value;

    public static FieldSpecification ExceptionMessageFieldSpecification(ThrownExceptionStackValue exception)
    {
      // The exception's own type is checked first, so a plain System.Exception works as well as a
      // subclass.
      var exceptionType = (IMetadataClassType) new[] {exception.Type}.Concat(exception.Type.GetBaseTypes()).First(t => t.FullName == "System.Exception");
      return new FieldSpecification(exceptionType.Type.GetFields().First(f => f.Name == "_message"), exceptionType);
    }

    /// <summary>The exception as an interpreter object of the debuggee's exception type, with its message.</summary>
    public static ThrownExceptionStackValue CreateInterpreterThrownException(this Exception exception, IInterpreterKnownTypesProvider knownTypesProvider)
    {
      // The debuggee type is looked up by the host exception's full CLR name, for example
      // System.InvalidOperationException.
      var type = knownTypesProvider.GetKnownType(exception.GetType().FullName);
      var thrown = new ThrownExceptionStackValue(new ObjectStackValue(type));
      var message = ExceptionMessageFieldSpecification(thrown);
      // Only the message is set; every other field of the exception reads as its default.
      thrown.ExceptionStackValue.SetField(message, new StringStackValue(exception.Message, knownTypesProvider.GetKnownType(ElementType.STRING)));
      return thrown;
    }

    public static object GetAsPrimitiveDependingOfBitnessIfAddress(this IInterpreterStackValue value, bool is64Bit)
    {
      switch (value.GetStackValue())
      {
        // Addresses become Int64 or Int32 depending on bitness. decimal.ToInt32 throws
        // OverflowException for an address that does not fit in 32 bits.
        case AddressStackValue address: return is64Bit ? (object) decimal.ToInt64(address.Address) : decimal.ToInt32(address.Address);
        case PrimitiveStackValue primitive: return primitive.Value;
        default: throw new InvalidOperationException($"{value} is not a number");
      }
    }

    /// <summary>
    /// Throws unless the value is of the debuggee. The Safe variant below returns null instead, and
    /// also accepts a null origin.
    /// </summary>
    public static TValue GetRealRuntimeValue<TValue>(this IInterpreterStackValueOrigin value) =>
      value.GetStackValue() is IRealInterpreterStackValue<TValue> real ? real.RealValue : throw new InvalidOperationException($"{value.GetStackValue()} is not a value of the debuggee");

    public static TValue GetRealRuntimeValueSafe<TValue>(this IInterpreterStackValueOrigin value) where TValue : class =>
      (value?.GetStackValue() as IRealInterpreterStackValue<TValue>)?.RealValue;

    /// <summary>
    /// For a struct method, this is a managed pointer and is dereferenced as the method's owner
    /// type.
    /// </summary>
    public static IInterpreterStackValue DereferenceThisOfStruct(this AddressStackValue address, MethodInstantiation method) =>
      address.Dereference(method.MethodSpecification.OwnerType);

    /// <summary>The value read as another primitive type of the same or smaller size, or null.</summary>
    public static IInterpreterStackValue GetAsType(this IInterpreterStackValue value, IMetadataType type) =>
      value is PrimitiveStackValue primitive && !(value is AddressStackValue) && type.IsPrimitiveOrEnum()
        ? BitConverterEx.GetPrimitiveValue(BitConverterEx.GetBytes(primitive), type)
        : null;
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.StaticMembersHolder
{
  public interface IStaticMembersHolder
  {
    bool IsAddedType(IMetadataClassType type);
    void AddRuntimeInitializedType(IMetadataClassType type);
    void AddInterpreterInitializedType(IMetadataClassType type);
    IInterpreterStackValue GetStaticFieldValue(FieldSpecification field);
    void SetStaticFieldValue(FieldSpecification field, IInterpreterStackValue value);
  }

  /// <summary>
  /// Static fields during one evaluation: types the runtime initialized are read from the debuggee
  /// and their writes are kept for the side effects; types whose initializer the interpreter ran
  /// live here only.
  /// </summary>
  public class StaticMembersHolder : IStaticMembersHolder, ISideEffectsApplier
  {
    private readonly IInterpreterContext myContext;
    private readonly List<IMetadataClassType> myRuntimeTypes = new List<IMetadataClassType>();
    private readonly List<IMetadataClassType> myInterpreterTypes = new List<IMetadataClassType>();
    private readonly Dictionary<FieldSpecification, IInterpreterStackValue> myValues = new Dictionary<FieldSpecification, IInterpreterStackValue>();
    private readonly HashSet<FieldSpecification> myChanged = new HashSet<FieldSpecification>();

    private StaticMembersHolder(IInterpreterContext context) { myContext = context; }

    public static StaticMembersHolder Create(IInterpreterContext context) => new StaticMembersHolder(context);

    /// <summary>
    /// A type counts as added once it is registered in either list. The comparison uses IsEqualTo,
    /// not reference identity.
    /// </summary>
    public bool IsAddedType(IMetadataClassType type) => myRuntimeTypes.Concat(myInterpreterTypes).Any(t => t.IsEqualTo(type));
    public void AddRuntimeInitializedType(IMetadataClassType type) => myRuntimeTypes.Add(type);
    public void AddInterpreterInitializedType(IMetadataClassType type) => myInterpreterTypes.Add(type);

    public IInterpreterStackValue GetStaticFieldValue(FieldSpecification field)
    {
      // A cached value comes first, so a value read or written earlier is returned without asking
      // the debuggee again.
      if (myValues.TryGetValue(field, out var value)) return value;
      var type = field.Field.Type.SubstituteGenericArguments(field.OwnerType);
      // Literal (const) fields come from metadata: a string becomes a StringStackValue, and
      // anything else is converted to the field's type.
      if (field.Field.IsLiteral)
        value = field.Field.ConstantValue is string text ? new StringStackValue(text, type) : new PrimitiveStackValue(field.Field.ConstantValue, type).TruncateValueIfNeeded(type);
      else if (myInterpreterTypes.Any(t => t.IsEqualTo(field.OwnerType)))
        value = IInterpreterStackValueEx.CreateDefaultValue(type);
      else
        value = myContext.GetStaticFieldValue(field, null);
      // Caches whichever value was chosen, so later reads of a struct-typed field share this
      // instance.
      return myValues[field] = value;
    }

    public void SetStaticFieldValue(FieldSpecification field, IInterpreterStackValue value)
    {
      myValues[field] = value.TruncateValueIfNeeded(field.Field.Type.SubstituteGenericArguments(field.OwnerType));
      // Writes to interpreter-initialized types stay local. All others are marked to be replayed
      // to the debuggee.
      if (!myInterpreterTypes.Any(t => t.IsEqualTo(field.OwnerType))) myChanged.Add(field);
    }

    public void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      // Each changed field is written once with its latest value, however many writes it received.
      foreach (var field in myChanged)
      {
        options.AssertTargetInvokeAllowed();
        sideEffectsHelper.SetStaticFieldValue(field, myValues[field], marshaller);
      }
      myChanged.Clear();
    }
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller
{
  /// <summary>
  /// Debuggee values of interpreter values: values of the debuggee as they are; primitives,
  /// strings and nulls created; interpreter objects and arrays created in the debuggee with their
  /// contents. Each interpreter value is created once per marshaller.
  /// </summary>
  public class InterpreterStackValuesMarshaller<TValue> : IInterpreterStackValuesMarshaller<TValue> where TValue : class
  {
    private readonly InterpreterContextBase<TValue> myContext;
    /// <summary>
    /// Interpreter values already created in the debuggee, so a value reached twice, or through a
    /// cycle, maps to one debuggee value.
    /// </summary>
    private readonly Dictionary<IInterpreterStackValue, TValue> myCreated = new Dictionary<IInterpreterStackValue, TValue>();

    public InterpreterStackValuesMarshaller(InterpreterContextBase<TValue> context, IInterpreterContext<TValue> interpreterContext, Lifetime lifetime)
    {
      myContext = context;
    }

    public TValue Marshal(IInterpreterStackValueOrigin origin, IMetadataType asType)
    {
      var value = origin.GetStackValue();
      switch (value)
      {
        // Debuggee values and simple values are handled before the cache, so primitives, strings
        // and nulls are created again on each call.
        case IRealInterpreterStackValue<TValue> real: return real.RealValue;
        case null: return myContext.CreateNullReference(asType);
        case NullStackValue nullValue: return myContext.CreateNullReference(asType ?? nullValue.Type);
        // Addresses made by the interpreter have no debuggee counterpart and are refused.
        case AddressStackValue _: throw new NotSupportedException("Interpreter addresses cannot be passed to the debuggee");
        case PrimitiveStackValue primitive: return myContext.CreatePrimitiveValue(primitive.Value);
        case StringStackValue text: return myContext.CreateStringValue(text.Value);
      }
      if (myCreated.TryGetValue(value, out var created)) return created;
      switch (value)
      {
        case SZArrayStackValue array:
          // Registered before the elements are marshalled, so an array that contains itself
          // resolves to this same debuggee array.
          created = myCreated[value] = myContext.NewSzArray(array.ElementType, (int) array.Length, true);
          for (var i = 0; i < array.Length; i++)
            myContext.SetArrayElement(created, Marshal(array.GetElementValue(i), array.ElementType), i);
          return created;
        // Delegates made by the interpreter skip this case and reach the exception below.
        case ObjectStackValue obj when !(obj is IDelegateInterpreterStackValue):
          created = myCreated[value] = myContext.NewObjectNoConstructorInternal(obj.Type, true);
          // Only instance fields are copied. Each is read through GetField, so fields that were
          // never written are sent as their defaults.
          foreach (var field in ((IMetadataClassType) obj.Type).Type.GetFields().Where(f => !f.IsStatic))
          {
            var specification = new FieldSpecification(field, (IMetadataClassType) obj.Type);
            myContext.SetFieldValue(specification, created, Marshal(obj.GetField(specification), field.Type));
          }
          return created;
      }
      throw new NotSupportedException($"Cannot pass {value} to the debuggee");
    }

    /// <summary>
    /// Forgets the mapping, so later calls create fresh debuggee values.
    /// </summary>
    public void Dispose() => myCreated.Clear();
  }
}
