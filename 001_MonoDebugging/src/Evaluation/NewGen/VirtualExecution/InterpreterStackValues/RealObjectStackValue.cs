/*
 * Represents an object or struct that lives in the debuggee, identified by RealValue, with local
 * edits laid over it. A field read goes through the context on first access and is then cached in
 * Fields. A write goes into both Fields and myChangedFields, which is why Changed reflects pending
 * edits. ApplySideEffects writes each pending edit back to the debuggee and clears both
 * dictionaries, so the next read fetches fresh values. Boxing and unboxing call the context and
 * wrap the results in new stack values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class RealObjectStackValue<TValue> : RealObjectStackValue, IRealInterpreterStackValue<TValue>
    where TValue : class
  {
    public virtual TValue RealValue { get; }
    protected readonly IInterpreterContext<TValue> Context;
    public override bool Changed
    {
      get { return myChangedFields.Any(); }
    }

    public override long Address
    {
      get { return Context.GetValueAddress(this); }
    }
    /// <summary>
    /// Holds only the fields written by SetField since the last ApplySideEffects. Each of these
    /// values is also stored in Fields.
    /// </summary>
    private readonly IDictionary<FieldSpecification, IInterpreterStackValue> myChangedFields;
    protected override IDictionary<FieldSpecification, IInterpreterStackValue> Fields { get; }

    public RealObjectStackValue(IMetadataClassType type, TValue realValue, IInterpreterContext<TValue> context, bool isBoxedValue = false) : base(type, isBoxedValue)
    {
      Context = context;
      RealValue = realValue;
      myChangedFields = new Dictionary<FieldSpecification, IInterpreterStackValue>();
      Fields = new Dictionary<FieldSpecification, IInterpreterStackValue>();
    }

    /// <summary>
    /// Used by Clone so the new instance takes the cloned dictionaries instead of starting empty.
    /// </summary>
    private RealObjectStackValue(IMetadataType type, TValue realValue, IInterpreterContext<TValue> context, bool isBoxedValue, IDictionary<FieldSpecification, IInterpreterStackValue> changedFields,
      IDictionary<FieldSpecification, IInterpreterStackValue> fields) :
      base(type, isBoxedValue)
    {
      Context = context;
      RealValue = realValue;
      myChangedFields = changedFields;
      Fields = fields;
    }

    public override void SetField(FieldSpecification field, IInterpreterStackValue value)
    {
      if (IsBoxed)
      {
        throw new InvalidOperationException("We suppose there will no field operations on boxed value");
      }
      // The field type's generic arguments are substituted from the owner type first, so a field
      // declared with a type parameter is resolved to the actual argument before the value is
      // fitted to it.
      value = value.TruncateValueIfNeeded(field.Field.Type.SubstituteGenericArguments(field.OwnerType));
      // Repeated writes to the same field overwrite the entry, so ApplySideEffects sends only the
      // last value.
      myChangedFields[field] = value;
      base.SetField(field, value);
    }

    public override AddressStackValue GetFieldAddress(FieldSpecification field)
    {
      if (IsBoxed)
      {
        throw new InvalidOperationException("We suppose there will no field operations on boxed value");
      }
      // The result carries an origin that names this object and this field rather than a fixed
      // address.
      return AddressStackValue.CreateFieldValue(field.Field.Type.SubstituteGenericArguments(field.OwnerType), Context,
        new InstanceFieldStackValueOrigin(this, field));
    }

    public override IInterpreterStackValue GetField(FieldSpecification field)
    {
      if (IsBoxed)
      {
        throw new InvalidOperationException("We suppose there will no field operations on boxed value");
      }
      // A cached or locally written value takes precedence over the debuggee's current value.
      if (Fields.TryGetValue(field, out var fieldValue))
      {
        return fieldValue;
      }
      var realFieldValue = Context.GetFieldValue(field, RealValue);
      // The first read fetches the value, wraps it and caches it. Later reads return that same
      // wrapped instance.
      return Fields[field] = Context.WrapRealValue(realFieldValue, field.Field.Type.SubstituteGenericArguments(field.OwnerType));
    }

    /// <summary>
    /// Unlike GetField, this never fetches from the debuggee. It returns null for a field that has
    /// not yet been read or written.
    /// </summary>
    public IInterpreterStackValue GetFieldValueIfExist(FieldSpecification fieldSpecification)
    {
      if (IsBoxed)
      {
        throw new InvalidOperationException("We suppose there will no field operations on boxed value");
      }
      if (!Fields.TryGetValue(fieldSpecification, out var fieldValue))
      {
        return null;
      }
      return fieldValue;
    }

    public override void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      foreach (var pair in myChangedFields)
      {
        // The check runs once per pending edit, so it never runs when nothing changed. If it
        // throws partway through, neither dictionary is cleared.
        options.AssertTargetInvokeAllowed();
        sideEffectsHelper.SetFieldValue(pair.Key, this, pair.Value, marshaller);
      }

      myChangedFields.Clear();
      // Fields is also cleared so later reads fetch the values that were just written from the
      // debuggee.
      Fields.Clear();
    }
    
    /// <summary>
    /// True only when the context reports the debuggee value as zero or null and the base check
    /// also holds.
    /// </summary>
    public override bool IsDefaultValue => Context.IsZeroOrNull(RealValue) && base.IsDefaultValue;
    
    public long GetAddress()
    {
      return Context.GetValueAddressInternal(RealValue);
    }
    
    public override ObjectStackValue Box(IMetadataType type)
    {
      if (IsBoxed)
      {
        throw new InvalidOperationException("Can't box a boxed value");
      }
      // A value type is wrapped in a new boxed value. A reference type is already an object, so
      // this instance is returned as is.
      return Type.IsValueType() ? new BoxedRealStackValue<TValue>(this, Context, type) : (ObjectStackValue) this;
    }

    protected IInterpreterStackValue UnBox(TValue unboxedValue, IMetadataClassType typeToUnbox)
    {
      // Boxed primitives and enums unbox to a plain PrimitiveStackValue built from the context's
      // primitive conversion of the unboxed debuggee value.
      if (IsBoxedPrimitive() || Type.IsEnum())
      {
        return new PrimitiveStackValue(Context.AsPrimitive(unboxedValue, out _, true), typeToUnbox);
      }

      // A new object is built from the debuggee value alone, so pending local field edits would be
      // lost. Unboxing is refused in that case.
      if (myChangedFields.Any())
      {
        throw new NotSupportedException();
      }

      return new RealObjectStackValue<TValue>(typeToUnbox, unboxedValue, Context);
    }

    public override IInterpreterStackValue UnBox(IMetadataType unboxAsMetadataType = null)
    {
      // When no type is given, the value's own type is used. Either type must cast to a class
      // type.
      var metadataTypeToUnbox = (IMetadataClassType) (unboxAsMetadataType ?? Type);
      var unbox = Context.Unbox(metadataTypeToUnbox, RealValue);
      return UnBox(unbox, metadataTypeToUnbox);
    }

    public override IInterpreterStackValue Clone()
    {
      // Changed entries are looked up in the cloned Fields, so both cloned dictionaries share the
      // same cloned values. The lookup depends on every changed field also being present in
      // Fields.
      var clonedFields = CloneFields(Fields) ?? new Dictionary<FieldSpecification, IInterpreterStackValue>();
      var clonedChangedFields = myChangedFields.ToDictionary(x => x.Key, x => clonedFields[x.Key]);
      return new RealObjectStackValue<TValue>(Type, RealValue, Context, IsBoxed, clonedChangedFields, clonedFields);
    }
  }
}
