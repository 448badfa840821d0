/*
 * Represents a pointer or managed reference inside the virtual-execution interpreter, where the
 * target is described by an origin object rather than only by a number: a local, an argument, an
 * instance or static field, an array element, a byte position inside string character data, a
 * synthetic value, a wrapped raw value, or a bare numeric address. Reads (Dereference), writes
 * (SetByRef) and pointer arithmetic all branch on the origin kind. Array and string origins keep
 * working symbolically by moving a byte offset. Other origins fall back to a numeric address,
 * which may require the interpreter context passed at construction. Memmove builds on Add,
 * Dereference and SetByRef to copy ranges between two pointers.
 */
using System;
using System.Collections.Generic;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;

public class AddressStackValue : PrimitiveStackValue, ISideEffectsApplier
{
  public IInterpreterStackValueOrigin OriginValue { get; protected set; }

  /// <summary>
  /// A pointer with no origin is the null/default pointer; CreateDefaultPointer builds one, and
  /// Address reports 0 for it.
  /// </summary>
  public override bool IsDefaultValue => OriginValue == null;

  /// <summary>
  /// Resolves the numeric address for the current origin; may throw, so Value and the numeric
  /// fallbacks of the arithmetic methods can throw too.
  /// </summary>
  public virtual decimal Address
  {
    get
    {
      switch (OriginValue)
      {
        // A bare numeric address is returned as stored; array origins compute it from the real
        // array's first-element address plus the byte offset.
        case UnknownAddressOrigin origin: return origin.Address;
        case ArrayElementValueOrigin arrayValue: return arrayValue.Address;
        // A string origin only has an address when its string is a real (debuggee-side) value; for
        // interpreter-created strings Address is null and this throws.
        case StringElementValueOrigin stringValue:
          long? address = stringValue.Address;
          if (address == null) throw new InvalidOperationException("Can't obtain address of StringElementValueOrigin");
          return address.Value;
        // Null origin maps to address 0, matching CheckNullReferenceException, which also treats
        // address 0 as null.
        case null:
          return 0;
        // For variable-like origins the address comes from asking the context about the current
        // stack value, so these cases need a non-null context.
        case InstanceFieldStackValueOrigin:
        case ArgStackValueOrigin:
        case LocalVariableStackValueOrigin:
        case StaticFieldStackValueOrigin:
        case SyntheticStackValue:
        case RawValueWrapper:
          IInterpreterStackValue stackValue = OriginValue.GetStackValue();
          return (myContext ?? throw new InvalidCastException("Pass IInterpreterContext to obtain address")).GetValueAddress(stackValue);
        default:
          throw new IndexOutOfRangeException();
      }
    }
  }

  public override object Value => Address;

  /// <summary>
  /// Optional; factories for locals, arguments, synthetic values and strings pass none, so
  /// numeric-address paths on those pointers cannot use it.
  /// </summary>
  private readonly IInterpreterContext myContext;

  protected AddressStackValue(IInterpreterStackValueOrigin originValue, IMetadataType underlyingType, IInterpreterContext context = null)
  {
    myContext = context;
    OriginValue = originValue;
    Type = underlyingType;
  }

  /// <summary>
  /// The new pointer shares this pointer's origin, so writes through either one reach the same
  /// target; only the reported pointee type differs.
  /// </summary>
  public AddressStackValue ConvertToType(IMetadataType type) => new(OriginValue, type, myContext);

  /// <summary>
  /// Returns a NullReferenceException value when the pointer has no origin or is the numeric
  /// address 0, and null when dereferencing may proceed.
  /// </summary>
  public virtual IInterpreterStackValue CheckNullReferenceException(IInterpreterKnownTypesProvider knownTypesProvider)
  {
    return OriginValue is null or UnknownAddressOrigin { Address: 0 }
      ? ThrownExceptionStackValue.CreateNullReferenceException(knownTypesProvider)
      : null;
  }

  /// <summary>
  /// Reads the pointee as asType. Cases that cannot answer symbolically break out of the switch and
  /// fall through to the context lookup by numeric address at the end.
  /// </summary>
  public virtual IInterpreterStackValue Dereference(IMetadataType asType)
  {
    switch (OriginValue)
    {
      // Raw numeric addresses are always read through the context.
      case UnknownAddressOrigin:
        return myContext.DereferenceValueByAddress((long)Address, asType);
      // A null result means the array origin could not reinterpret the bytes, so the
      // numeric-address fallback is tried.
      case ArrayElementValueOrigin arrayElementOrigin:
        {
          IInterpreterStackValue res = arrayElementOrigin.Dereference(asType);
          if (res != null) return res;
          break;
        }
      case InstanceFieldStackValueOrigin fieldOrigin:
      {
        // A pointer to the first character of an interpreter-created string is rebased to a
        // string-element origin at byte offset 0, so it reads the string's character data.
        if (IsFirstCharOfInterpreterCreatedString) return CreateStringElementValue((StringStackValue)fieldOrigin.Owner, 0).Dereference(asType);
        // The field value is returned directly only when the field type, after substituting the
        // owner's generic arguments, equals asType; any other view of the field goes through the
        // numeric-address fallback.
        if (fieldOrigin.FieldSpecification.Field.Type.SubstituteGenericArguments(fieldOrigin.FieldSpecification.OwnerType).IsEqualTo(asType)) return fieldOrigin.GetFieldValue();
        break;
      }
      case StaticFieldStackValueOrigin static_field:
      {
        if (static_field.FieldSpecification.Field.Type.SubstituteGenericArguments(static_field.FieldSpecification.OwnerType).IsEqualTo(asType)) return static_field.GetStackValue();
        break;
      }
      case StringElementValueOrigin stringValue:
        return stringValue.GetValue(asType);
      // The origin is itself a pointer (pointer to pointer). The result is returned when the
      // pointee type matches, or when asType is native int/uint and the stored value is a pointer;
      // && binds tighter than ||, so the pointer check applies only to the native-int case.
      case AddressStackValue:
        {
          IInterpreterStackValue value = OriginValue.GetStackValue();
          if (Type.IsEqualTo(asType) || asType.ToElementType() is ElementType.I or ElementType.U && value is AddressStackValue)
          {
            return value;
          }
          else
          {
            throw new NotImplementedException();
          }
        }
      case LocalVariableStackValueOrigin:
      case ArgStackValueOrigin:
      case SyntheticStackValue:
      case RawValueWrapper:
      {
        IInterpreterStackValue value = OriginValue.GetStackValue();
        if (Type.IsEqualTo(asType) || asType.ToElementType() is ElementType.I or ElementType.U && value is AddressStackValue)
        {
          return value;
        }
        else
        {
          // When the types differ, the stored value is asked to present itself as asType, e.g. an
          // int local read as uint.
          var valueAsType = value.GetAsType(asType);
          if (valueAsType is not null)
          {
            return valueAsType;
          }
          throw new NotImplementedException();
        }
      }
      case null:
        throw new InvalidOperationException("Null pointer dereference");
      default:
        throw new IndexOutOfRangeException();
    }
    // Reached from the array, instance-field and static-field cases; for an interpreter-side
    // array, computing Address throws.
    return myContext.DereferenceValueByAddress((long)Address, asType);
  }

  /// <summary>
  /// Copies length bytes from src to the address this pointer refers to. All source values are read
  /// before any write, so overlapping source and destination ranges still copy the original data.
  /// </summary>
  public void Memmove(IInterpreterKnownTypesProvider knownTypesProvider, AddressStackValue src, long length)
  {
    var dstUnderlyingType = OriginValue.GetStackValue().Type;
    var srcUnderlyingType = src.Type;

    // When both sides have the same primitive or enum type, the copy moves whole elements.
    // Example: int32 with length 8 gives size 4, reads at offsets 0 and 4, then two writes.
    if (srcUnderlyingType.IsEqualTo(dstUnderlyingType) && srcUnderlyingType.IsPrimitiveOrEnum() && dstUnderlyingType.IsPrimitiveOrEnum()) // Only primitive types are supported by the VE
    {
      // Primitive and enum types always report a size here; the assertion guards that assumption.
      var size = Assertion.NotNull(srcUnderlyingType.GetPrimitiveTypeSize());
      var srcValues = new List<IInterpreterStackValue>();
      for (int i = 0; i < length; i += size)
      {
        srcValues.Add(src.Add(i, knownTypesProvider).Dereference(srcUnderlyingType));
      }
      // k indexes the saved source values while i advances in bytes, so the k-th read lands at the
      // matching byte offset in the destination.
      for (int i = 0, k = 0; i < length; i += size, k++)
      {
        Add(i, knownTypesProvider).SetByRef(srcValues[k]);
      }
    }
    else
    {
      // Mixed or non-primitive types are copied one byte at a time, each byte read and written as
      // U1 through the same Add/Dereference/SetByRef path.
      var byteType = knownTypesProvider.GetKnownType(ElementType.U1);
      var srcBytes = new List<IInterpreterStackValue>();
      for (int i = 0; i < length; i++)
      {
        srcBytes.Add(src.Add(i, knownTypesProvider).Dereference(byteType));
      }
      for (int i = 0; i < length; i++)
      {
        Add(i, knownTypesProvider).SetByRef(srcBytes[i]);
      }
    }
  }

  /// <summary>
  /// Writes newValue into whatever the origin denotes. Numeric-address origins, null origins and
  /// pointer-to-pointer origins reach the default case and throw.
  /// </summary>
  public virtual void SetByRef(IInterpreterStackValue newValue)
  {
    var originOwner = OriginValue;
    switch (originOwner)
    {
      case SyntheticStackValue synthetic:
      {
        synthetic.SetValue(newValue);
        break;
      }
      case LocalVariableStackValueOrigin local:
      {
        local.SetValue(newValue);
        break;
      }
      case ArgStackValueOrigin arg:
      {
        arg.SetValue(newValue);
        break;
      }
      case InstanceFieldStackValueOrigin fieldOrigin:
      {
        if (IsFirstCharOfInterpreterCreatedString) CreateStringElementValue((StringStackValue)fieldOrigin.Owner, 0).SetByRef(newValue);
        else fieldOrigin.SetValue(newValue);
        break;
      }
      case StaticFieldStackValueOrigin static_field:
      {
        static_field.SetValue(newValue);
        break;
      }
      case ArrayElementValueOrigin array:
      {
        array.SetByRef(newValue);
        break;
      }
      case StringElementValueOrigin str:
      {
        str.SetValue(newValue);
        break;
      }
      case RawValueWrapper pointer:
      {
        pointer.SetByRef(newValue);
        break;
      }
      // Writing through a raw numeric address is not handled.
      default: throw new NotImplementedException($"Can't change {OriginValue} by ref");
    }
  }

  /// <summary>
  /// Offsets this pointer by the other pointer's numeric address, so that pointer's Address must be
  /// resolvable.
  /// </summary>
  public AddressStackValue Add(AddressStackValue addressStackValue, IInterpreterKnownTypesProvider provider)
  {
    return Add(addressStackValue.Address, provider);
  }

  /// <summary>
  /// True for a pointer to the m_firstChar/_firstChar field of a string that exists only in the
  /// interpreter. Such pointers are treated as pointing at byte 0 of the string's character data.
  /// </summary>
  private bool IsFirstCharOfInterpreterCreatedString => OriginValue is InstanceFieldStackValueOrigin { Owner: not IRealInterpreterStackValue } fieldOrigin
                                                     && fieldOrigin.Owner.Type.IsString()
                                                     && fieldOrigin.FieldSpecification.Field.Name is "m_firstChar" or "_firstChar";

  /// <summary>
  /// Adds a byte count. Array and string origins stay symbolic by moving their byte offset;
  /// otherwise the result is a bare numeric address.
  /// </summary>
  public AddressStackValue Add(decimal bytesCount, IInterpreterKnownTypesProvider provider)
  {
    // Adding zero returns this same instance, not a copy.
    if (bytesCount == 0) return this;

    if (OriginValue is ArrayElementValueOrigin arrayOrigin)
    {
      return arrayOrigin.Add((long)bytesCount);
    }

    if (OriginValue is StringElementValueOrigin StringOrigin)
    {
      return StringOrigin.Add((long)bytesCount);
    }

    // Example: a pointer to _firstChar plus 4 becomes a string-element origin at byte 4, which is
    // the third character.
    if (IsFirstCharOfInterpreterCreatedString) // Is pointer to string data?
    {
      return CreateStringElementValue((StringStackValue)((InstanceFieldStackValueOrigin)OriginValue).Owner, (long)bytesCount);
    }

    // Example: numeric address 4096 plus 8 yields an unknown-address pointer at 4104, typed as
    // native int rather than keeping this pointer's type.
    return CreateValueWithAddress(provider.GetKnownType(ElementType.I), myContext, Address + bytesCount);
  }

  public bool CanHandleAdd()
  {
    return OriginValue is ArrayElementValueOrigin or StringElementValueOrigin || IsFirstCharOfInterpreterCreatedString;
  }

  /// <summary>
  /// Subtracts a byte count using the same origin dispatch as Add; subtracting zero returns this
  /// instance.
  /// </summary>
  public AddressStackValue Sub(decimal bytesCount)
  {
    if (bytesCount == 0) return this;

    if (OriginValue is ArrayElementValueOrigin arrayOrigin)
    {
      return arrayOrigin.Sub(bytesCount);
    }

    if (OriginValue is StringElementValueOrigin StringOrigin)
    {
      return StringOrigin.Sub(bytesCount);
    }

    if (IsFirstCharOfInterpreterCreatedString) // Is pointer to string data?
    {
      // The first-char pointer counts as offset 0, so subtracting n gives offset -n within the
      // string data.
      return CreateStringElementValue((StringStackValue)((InstanceFieldStackValueOrigin)OriginValue).Owner, -bytesCount);
    }

    // The numeric fallback keeps this pointer's type and context.
    return CreateValueWithAddress(Type, myContext, Address - bytesCount);
  }

  /// <summary>
  /// Subtracts two pointers, trying symbolic differences first and otherwise falling back to
  /// numeric-address subtraction.
  /// </summary>
  public AddressStackValue Sub(AddressStackValue addressStackValue, IInterpreterKnownTypesProvider knownTypesProvider)
  {
    // Two string-element pointers give their byte-offset difference as native uint; the two
    // strings themselves are not compared.
    if (OriginValue is StringElementValueOrigin leftStringOrigin && addressStackValue.OriginValue is StringElementValueOrigin rightStringOrigin)
    {
      return leftStringOrigin.Sub(rightStringOrigin, knownTypesProvider);
    }
    // A string-element pointer minus the first-char field pointer of the same string gives its
    // byte offset from the start of the data; a different string or field falls through.
    if (OriginValue is StringElementValueOrigin leftOrigin && addressStackValue.OriginValue is InstanceFieldStackValueOrigin rightOrigin)
    {
      AddressStackValue res = leftOrigin.TrySub(rightOrigin, knownTypesProvider);
      if (res is not null) return res;
    }
    // The right operand's origin does the work, so TrySub receives this pointer as its argument.
    // Example: left at byte 12 and right at byte 4 of the same array gives 8.
    if (addressStackValue.OriginValue is ArrayElementValueOrigin rightArrayOrigin)
    {
      AddressStackValue res = rightArrayOrigin.TrySub(this, knownTypesProvider);
      if (res is not null) return res;
    }
    // If no symbolic rule applied, the right pointer's numeric address is subtracted like a byte
    // count; for array or string left origins this moves their offset.
    return Sub(addressStackValue.Address);
  }

  public bool CanHandleSub()
  {
    return OriginValue is StringElementValueOrigin or ArrayElementValueOrigin || IsFirstCharOfInterpreterCreatedString;
  }

  /// <summary>
  /// Divides the offset or address; dividing by 1 returns this instance. Zero is not checked here.
  /// </summary>
  public AddressStackValue Div(long bytesCount)
  {
    if (bytesCount == 1) return this;

    if (OriginValue is ArrayElementValueOrigin arrayOrigin)
    {
      return arrayOrigin.Div(bytesCount);
    }

    if (OriginValue is StringElementValueOrigin StringOrigin)
    {
      return StringOrigin.Div(bytesCount);
    }

    // Divides the numeric address and keeps this pointer's type.
    return CreateValueWithAddress(Type, myContext, Address / bytesCount);
  }

  public bool CanHandleDiv()
  {
    return OriginValue is ArrayElementValueOrigin or StringElementValueOrigin;
  }

  /// <summary>
  /// Multiplies the offset or address; multiplying by 1 returns this instance.
  /// </summary>
  public AddressStackValue Mul(long bytesCount)
  {
    if (bytesCount == 1) return this;

    if (OriginValue is ArrayElementValueOrigin arrayOrigin)
    {
      return arrayOrigin.Mul(bytesCount);
    }

    if (OriginValue is StringElementValueOrigin StringOrigin)
    {
      return StringOrigin.Mul(bytesCount);
    }

    return CreateValueWithAddress(Type, myContext, Address * bytesCount);
  }

  public bool CanHandleMul()
  {
    return OriginValue is StringElementValueOrigin or ArrayElementValueOrigin;
  }

  /// <summary>
  /// Returns a signed difference: zero for equal pointers, negative when this pointer is lower.
  /// </summary>
  public long CompareAddresses(AddressStackValue addressStackValue)
  {
    // Pointers into the same array instance compare by byte offset, which works even for
    // interpreter-side arrays that have no numeric address.
    if (OriginValue is ArrayElementValueOrigin leftOrigin
     && addressStackValue.OriginValue is ArrayElementValueOrigin rightOrigin
     && leftOrigin.Array == rightOrigin.Array)
    {
      return leftOrigin.Offset - rightOrigin.Offset;
    }
    // Other pairs compare numeric addresses, so either side may throw if its address cannot be
    // resolved.
    return (long)(Address - addressStackValue.Address);
  }

  /// <summary>
  /// Only synthetic origins carry side effects to apply; the others need nothing.
  /// </summary>
  public virtual void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
  {
    // The permission check runs before the origin test, so it applies even when there is nothing
    // to apply.
    options.AssertTargetInvokeAllowed();
    if (OriginValue is SyntheticStackValue syntheticStackValue)
    {
      syntheticStackValue.ApplySideEffects(sideEffectsHelper, marshaller, options);
    }
  }

  public override string ToString()
  {
    return OriginValue == null
             ? base.ToString()
             : $"{nameof(AddressStackValue)} ( {OriginValue} )";
  }

  /// <summary>
  /// Null origin, no context: IsDefaultValue is true and CheckNullReferenceException reports a null
  /// reference.
  /// </summary>
  public static AddressStackValue CreateDefaultPointer(IMetadataType underlyingType)
  {
    return new AddressStackValue(null, underlyingType);
  }

  /// <summary>
  /// offset is a byte offset from the first element, and sizeOfUnderlyingType is the element size
  /// used to turn it back into an index.
  /// </summary>
  public static AddressStackValue CreateArrayElementValue(SZArrayStackValue array, long offset, int sizeOfUnderlyingType, IInterpreterContext context)
  {
    return new AddressStackValue(new ArrayElementValueOrigin(array, offset, sizeOfUnderlyingType, context), array.ElementType, context);
  }

  /// <summary>
  /// The pointee type is the type of the string's first-char field; no context is passed, so only
  /// symbolic operations work on the result.
  /// </summary>
  public static AddressStackValue CreateStringElementValue(StringStackValue str, decimal offsetFromStart)
  {
    var charType = (IMetadataClassType)str.Type.GetFirstCharFieldType().Type;
    return new AddressStackValue(new StringElementValueOrigin(str, (long)offsetFromStart), charType);
  }

  public static AddressStackValue CreateFieldValue(IMetadataType pointerType, IInterpreterContext context, InstanceFieldStackValueOrigin fieldStackValue)
  {
    return new AddressStackValue(fieldStackValue, pointerType, context);
  }

  public static AddressStackValue CreateValueWithAddress(IMetadataType pointerType, IInterpreterContext context, decimal address)
  {
    return new AddressStackValue(new UnknownAddressOrigin(address), pointerType, context);
  }

  /// <summary>
  /// The pointer type is taken from the argument's current value.
  /// </summary>
  public static AddressStackValue CreateArgumentAddress(ArgStackValueOrigin argStackValueOrigin)
  {
    return new AddressStackValue(argStackValueOrigin, argStackValueOrigin.GetStackValue().Type);
  }

  public static AddressStackValue CreateLocalAddress(LocalVariableStackValueOrigin localVariableStackValueOrigin, IMetadataType type)
  {
    return new AddressStackValue(localVariableStackValueOrigin, type);
  }

  public static AddressStackValue CreateStaticFieldAddress(StaticFieldStackValueOrigin staticField, IInterpreterContext context)
  {
    return new AddressStackValue(staticField, staticField.FieldSpecification.Field.Type, context);
  }

  public static AddressStackValue CreateSyntheticVarAddress(SyntheticStackValue syntheticVar)
  {
    return new AddressStackValue(syntheticVar, syntheticVar.Type);
  }

  /// <summary>
  /// Wraps a computed value so it can be addressed and later replaced through SetByRef.
  /// </summary>
  public static AddressStackValue CreateFromResult(IInterpreterStackValue value, IMetadataType type)
  {
    return new AddressStackValue(new RawValueWrapper(value, type), type);
  }

  /// <summary>
  /// Holds a value that has no storage location of its own; reads return it and writes replace it.
  /// </summary>
  protected class RawValueWrapper : IInterpreterStackValueOrigin
  {
    private readonly IMetadataType myType;

    private IInterpreterStackValue Value { get; set; }

    public RawValueWrapper(IInterpreterStackValue value, IMetadataType type)
    {
      Value = value;
      myType = type;
    }
    public IInterpreterStackValue GetStackValue() => Value;
    public void SetByRef(IInterpreterStackValue value)
    {
      // Replacement requires exactly the wrapped type, with no conversion.
      if (!value.Type.IsEqualTo(myType)) throw new InvalidOperationException();
      Value = value;
    }
  }

  /// <summary>
  /// Points at a byte position inside a string's character data, not at a character index.
  /// </summary>
  private class StringElementValueOrigin : IInterpreterStackValueOrigin
  {
    private readonly StringStackValue myStr;
    private readonly long myMemoryOffsetFromByteArray; // Memory offset from start of byte arrary (aka pointer) not char array.

    /// <summary>
    /// Null when the string is not a real debuggee value.
    /// </summary>
    public long? Address => (myStr as IRealInterpreterStackValue)?.Address + myMemoryOffsetFromByteArray;

    public StringElementValueOrigin(StringStackValue str, long memoryOffsetFromByteArray)
    {
      myStr = str;
      this.myMemoryOffsetFromByteArray = memoryOffsetFromByteArray;
    }

    public AddressStackValue Add(long value) => CreateStringElementValue(myStr, myMemoryOffsetFromByteArray + value);
    /// <summary>
    /// The difference is built with no context and typed as native uint.
    /// </summary>
    public AddressStackValue Sub(StringElementValueOrigin value, IInterpreterKnownTypesProvider provider) => CreateValueWithAddress(provider.GetKnownType(ElementType.U), null, (decimal)(myMemoryOffsetFromByteArray - value.myMemoryOffsetFromByteArray));
    public AddressStackValue TrySub(InstanceFieldStackValueOrigin stackValue, IInterpreterKnownTypesProvider provider)
    {
      // Matches only the first-char field of this same string object, which sits at offset 0.
      if (stackValue.Owner == myStr && stackValue.FieldSpecification.Field.Name is "m_firstChar" or "_firstChar")
      {
        return CreateValueWithAddress(provider.GetKnownType(ElementType.U), null, (decimal)myMemoryOffsetFromByteArray);
      }
      return null;
    }
    public AddressStackValue Sub(decimal value) => CreateStringElementValue(myStr, (decimal)myMemoryOffsetFromByteArray - value);
    public AddressStackValue Div(decimal value) => CreateStringElementValue(myStr, (decimal)myMemoryOffsetFromByteArray / value);
    public AddressStackValue Mul(decimal value) => CreateStringElementValue(myStr, (decimal)myMemoryOffsetFromByteArray * value);

    /// <summary>
    /// Reinterprets the bytes at the offset as asType in the host's byte order. Example: offset 2
    /// read as CHAR gives the second character; offset 0 read as I4 combines the first two
    /// characters.
    /// </summary>
    public unsafe PrimitiveStackValue GetValue(IMetadataType asType)
    {
      fixed (char* bytes = myStr.Value)
      {
        // The offset is added in bytes to the start of the pinned character buffer; it is not
        // range-checked.
        byte* current = (byte*)((nint)bytes + myMemoryOffsetFromByteArray);

        object val = asType.ToElementType() switch
        {
          ElementType.BOOLEAN => *current != 0,
          ElementType.CHAR => (char)*(ushort*)(current),
          ElementType.I1 => *(sbyte*)(current),
          ElementType.U1 => *(byte*)(current),
          ElementType.I2 => *(short*)(current),
          ElementType.U2 => *(ushort*)(current),
          ElementType.I4 => *(int*)(current),
          ElementType.U4 => *(uint*)(current),
          ElementType.I8 => *(long*)(current),
          ElementType.U8 => (ulong) * (long*)(current),
          ElementType.R4 => *(float*)(current),
          ElementType.R8 => *(double*)(current),
          _ => throw new ArgumentOutOfRangeException()
        };

        return new PrimitiveStackValue(val, asType);
      }
    }

    /// <summary>
    /// Writes the value's bytes at the offset into the characters of the held string, choosing the
    /// width from the new value's element type.
    /// </summary>
    public unsafe void SetValue(IInterpreterStackValue newValue)
    {
      fixed (char* bytes = myStr.Value)
      {
        byte* current = (byte*)((nint)bytes + myMemoryOffsetFromByteArray);

        switch (newValue.Type.ToElementType())
        {
          case ElementType.BOOLEAN: *(bool*)(current) = newValue.GetPrimitiveValue<bool>(); break;
          case ElementType.CHAR: *(char*)(current) = newValue.GetPrimitiveValue<char>(); break;
          case ElementType.I1: *(sbyte*)(current) = newValue.GetPrimitiveValue<sbyte>(); break;
          case ElementType.U1: *(byte*)(current) = newValue.GetPrimitiveValue<byte>(); break;
          case ElementType.I2: *(short*)(current) = newValue.GetPrimitiveValue<short>(); break;
          case ElementType.U2: *(ushort*)(current) = newValue.GetPrimitiveValue<ushort>(); break;
          case ElementType.I4: *(int*)(current) = newValue.GetPrimitiveValue<int>(); break;
          case ElementType.U4: *(int*)(current) = (int)newValue.GetPrimitiveValue<uint>(); break;
          case ElementType.I8: *(long*)(current) = newValue.GetPrimitiveValue<long>(); break;
          case ElementType.U8: *(long*)(current) = (long)newValue.GetPrimitiveValue<ulong>(); break;
          case ElementType.R4: *(float*)(current) = newValue.GetPrimitiveValue<float>(); break;
          case ElementType.R8: *(double*)(current) = newValue.GetPrimitiveValue<double>(); break;
          default: throw new ArgumentOutOfRangeException();
        };
      }
    }

    /// <summary>
    /// Returns the character at the offset. Characters are two bytes each, so the byte offset is
    /// halved.
    /// </summary>
    public IInterpreterStackValue GetStackValue()
    {
      IMetadataType type = myStr.Type.GetFirstCharFieldType().Type;
      // The cast applies before the division, so the offset is truncated to int and then halved;
      // odd offsets round down to the character that contains them.
      int index = (int)myMemoryOffsetFromByteArray / 2;
      // An offset exactly at the end gives '\0', like the terminator after string data. Example:
      // "ab" at byte 4 gives index 2 == Length. Offsets further out throw from the indexer.
      return new PrimitiveStackValue(index == myStr.Value.Length ? '\0' : myStr.Value[index], type);
    }

    public override string ToString()
    {
      return $"{GetType()?.ToString() + $"(str: {myStr}, memory offset : {myMemoryOffsetFromByteArray})"}";
    }
  }
  /// <summary>
  /// Points at a byte offset within a single-dimension array. The offset may fall inside an element
  /// or past either end; each operation checks alignment and range itself.
  /// </summary>
  private class ArrayElementValueOrigin : IInterpreterStackValueOrigin
  {
    public readonly long Offset;
    private readonly int mySizeOfUnderlyingType;

    private readonly IInterpreterContext myContext;
    public readonly SZArrayStackValue Array;

    /// <summary>
    /// The element at the offset, or null when the offset is misaligned or out of range; only
    /// ToString uses it.
    /// </summary>
    private IInterpreterStackValueOrigin OriginValue
    {
      get
      {
        if (Offset % mySizeOfUnderlyingType != 0) return null;
        int index = (int)Offset / mySizeOfUnderlyingType;
        if (index < Array.Length && index >= 0)
        {
          return Array.GetElementValue(index);
        }

        return null;
      }
    }

    public ArrayElementValueOrigin(SZArrayStackValue array, long offset, int sizeOfUnderlyingType, IInterpreterContext context)
    {
      Offset = offset;
      mySizeOfUnderlyingType = sizeOfUnderlyingType;
      myContext = context;
      Array = array;
    }

    /// <summary>
    /// Aligned writes of the array's element type replace one element. Other primitive writes
    /// splice bytes across the elements they overlap.
    /// </summary>
    public void SetByRef(IInterpreterStackValue newValue)
    {
      // Example: an int array with element size 4 and Offset 8, written with an int, sets element
      // 2 directly.
      if (Array.ElementType.IsEqualTo(newValue.Type) && Offset % mySizeOfUnderlyingType == 0)
      {
        Array.SetElementValue((int)Offset / mySizeOfUnderlyingType, newValue);
      }
      else
      {
        // Byte splicing needs both sides to be primitive or enum.
        if (!Array.ElementType.IsPrimitiveOrEnum() || !newValue.Type.IsPrimitiveOrEnum())
        {
          throw new NotSupportedException();
        }

        // Add size of new value
        int? size = newValue.Type.GetPrimitiveTypeSize();
        // Example: an int array with Offset 6 written with a short gives firstIndex 1 and shift 2,
        // needs 4 bytes, and collects only element 1; writing an int there collects elements 1 and
        // 2.
        int firstIndex = (int)Offset / mySizeOfUnderlyingType;
        List<byte> collectedArray = new List<byte>();
        // Collects whole elements from the one holding Offset onward until their bytes cover the
        // new value from Offset on. A write that runs past the array end throws rather
        // than being truncated.
        for (long index = firstIndex; collectedArray.Count < size + (int)Offset % mySizeOfUnderlyingType; index++)
        {
          if (index >= Array.Length)
          {
            throw new NotSupportedException();
          }

          collectedArray.AddRange(BitConverterEx.GetBytes((PrimitiveStackValue)Array.GetElementValue((int)index)));
        }

        // set new value
        int shift = (int)Offset % mySizeOfUnderlyingType;
        // Overwrites the collected bytes starting at the position of Offset within its first
        // element.
        byte[] newValueData = BitConverterEx.GetBytes((PrimitiveStackValue)newValue);
        for (int i = 0; i < newValueData.Length; i++)
        {
          collectedArray[i + shift] = newValueData[i];
        }

        // set into arary
        for (int i = 0; i < collectedArray.Count / mySizeOfUnderlyingType; i++)
        {
          // Each element-sized slice is converted back to the element type and stored at
          // consecutive indices starting from firstIndex.
          byte[] data = collectedArray.GetRange(i * mySizeOfUnderlyingType, mySizeOfUnderlyingType).ToArray();
          PrimitiveStackValue value = BitConverterEx.GetPrimitiveValue(data, Array.ElementType);
          Array.SetElementValue(i + (int)Offset / mySizeOfUnderlyingType, value);
        }
      }
    }

    /// <summary>
    /// Returns null when it cannot produce the value, and Dereference then tries the numeric
    /// address.
    /// </summary>
    public IInterpreterStackValue Dereference(IMetadataType asType)
    {
      IMetadataType elementTypes = Array.ElementType;
      // Aligned reads whose element type can be viewed as asType return a whole element.
      if (Offset % mySizeOfUnderlyingType == 0 && elementTypes.CanBeDefAs(asType)) // Exactly offset type
      {
        var element = Array.GetElementValue((int)Offset / mySizeOfUnderlyingType);
        // Non-primitive elements, or exact type matches, come back as stored; otherwise the
        // element's bytes are reinterpreted, e.g. an int element read as uint.
        return elementTypes.IsEqualTo(asType) || !Array.ElementType.IsPrimitive() ? element : BitConverterEx.GetPrimitiveValue(BitConverterEx.GetBytes((PrimitiveStackValue)element), asType);
      }

      // For interpreter-side primitive arrays, misaligned or differently sized reads are delegated
      // to the array with the raw byte offset.
      if (Array is not RealSZArrayBase && Array.ElementType.IsPrimitiveOrEnum() && asType.IsPrimitiveOrEnum())
      {
        return Array.GetAsTypeWithOffset((int)Offset, asType);
      }

      return null;
    }

    /// <summary>
    /// Only pointers into the same array object qualify; the result is the right pointer's offset
    /// minus this one's, in bytes.
    /// </summary>
    public AddressStackValue TrySub(AddressStackValue right, IInterpreterKnownTypesProvider provider)
    {
      if (right.OriginValue is ArrayElementValueOrigin rightOrigin // Left and right on ValueOrigin
        && Array == rightOrigin.Array)
      {
        return CreateValueWithAddress(provider.GetKnownType(ElementType.U), myContext, rightOrigin.Offset - Offset);
      }
      return null;
    }

    /// <summary>
    /// Arithmetic only moves the byte offset, so the result may land misaligned or outside the
    /// array; later reads and writes deal with that.
    /// </summary>
    public AddressStackValue Add(decimal bytesCount)
    {
      decimal offsetBase = Offset + bytesCount;
      return CreateArrayElementValue(Array, (long)offsetBase, mySizeOfUnderlyingType, myContext);
    }

    public AddressStackValue Sub(decimal bytesCount)
    {
      decimal offsetBase = Offset - bytesCount;
      return CreateArrayElementValue(Array, (long)offsetBase, mySizeOfUnderlyingType, myContext);
    }

    public AddressStackValue Div(decimal bytesCount)
    {
      decimal offsetBase = Offset / bytesCount;
      return CreateArrayElementValue(Array, (long)offsetBase, mySizeOfUnderlyingType, myContext);
    }

    public AddressStackValue Mul(decimal bytesCount)
    {
      decimal offsetBase = Offset * bytesCount;
      return CreateArrayElementValue(Array, (long)offsetBase, mySizeOfUnderlyingType, myContext);
    }

    /// <summary>
    /// Defined only for real arrays whose first-element address is known; interpreter arrays throw
    /// here.
    /// </summary>
    public long Address
    {
      get
      {
        var realArray = Array as RealSZArrayBase ?? throw new InvalidOperationException("Obtaining an address of interpreter value is not supported yet");
        return (realArray.AddressOfFirstElement ?? throw new NullReferenceException("Can't obtain address of the first element")) + Offset;
      }
    }

    public override string ToString() => $"{nameof(ArrayElementValueOrigin)} " + OriginValue;

    /// <summary>
    /// Unlike OriginValue, this checks alignment but not range, so an out-of-range offset reaches
    /// the array's indexer.
    /// </summary>
    public IInterpreterStackValue GetStackValue()
    {
      if (Offset % mySizeOfUnderlyingType != 0) return null;
      return Array.GetElementValue((int)Offset / mySizeOfUnderlyingType);
    }
  }

  /// <summary>
  /// A bare numeric address with no known target; reads through it go to the interpreter context.
  /// </summary>
  public class UnknownAddressOrigin : IInterpreterStackValueOrigin
  {
    public readonly decimal Address;

    public UnknownAddressOrigin(decimal address)
    {
      Address = address;
    }

    /// <summary>
    /// There is no stack value behind a raw address.
    /// </summary>
    public IInterpreterStackValue GetStackValue() => null;

    public override string ToString() => $"{nameof(UnknownAddressOrigin)} {Address}";
  }
}
