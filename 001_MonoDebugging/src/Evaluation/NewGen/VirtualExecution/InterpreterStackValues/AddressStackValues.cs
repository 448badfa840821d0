/*
 * Address values for the interpreter's stack that point into the debuggee: by-ref argument and
 * local slots of the real frame, and plain pointer or reference values. A slot variant reads
 * through the debuggee reference until something is written. SetByRef then keeps the new value in
 * Written, and later dereferences return it without touching the debuggee. ApplySideEffects writes
 * that kept value to the real argument or local through the side-effects helper and clears it, so
 * a second call writes nothing. The wrapper variant caches nothing and takes its address and null
 * check from the debuggee value itself.
 */
using System;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A by-ref slot of the real frame (a ref argument or a ref local): reads go through the
  /// debuggee reference; a write is kept here and written to the slot with the side effects.
  /// </summary>
  public abstract class RealSlotAddressStackValue<TValue> : AddressStackValue where TValue : class
  {
    protected readonly IInterpreterContext<TValue> InterpreterContext;
    protected readonly TValue PhysicalValue;
    /// <summary>
    /// Pending write. Null means nothing has been written since the last ApplySideEffects, so reads
    /// still go to the debuggee.
    /// </summary>
    protected IInterpreterStackValue Written;

    /// <summary>
    /// The base gets a null origin. Index alone identifies the argument or local that the
    /// side-effects helper writes.
    /// </summary>
    protected RealSlotAddressStackValue(int index, IMetadataType type, IInterpreterContext<TValue> context, TValue physicalValue) : base(null, type, context)
    {
      Index = index;
      InterpreterContext = context;
      PhysicalValue = physicalValue;
    }

    public int Index { get; }
    /// <summary>
    /// A slot of the live frame always exists, so it never counts as a default (null) address,
    /// unlike the wrapper below, whose address can be zero.
    /// </summary>
    public override bool IsDefaultValue => false;
    public override decimal Address => InterpreterContext.GetValueAddressInternal(PhysicalValue);

    /// <summary>
    /// Written takes priority over the debuggee, so a read after a write sees the interpreter's
    /// value. asType chooses how the dereferenced debuggee value is wrapped.
    /// </summary>
    public override IInterpreterStackValue Dereference(IMetadataType asType) =>
      Written ?? InterpreterContext.WrapRealValue(InterpreterContext.DereferenceByRef(PhysicalValue), asType);

    public override void SetByRef(IInterpreterStackValue newValue) => Written = newValue;
    /// <summary>
    /// No exception value is produced, because a by-ref slot of the real frame is never a null
    /// reference.
    /// </summary>
    public override IInterpreterStackValue CheckNullReferenceException(IInterpreterKnownTypesProvider knownTypesProvider) => null;
  }

  public class ManagedPointerToArgAddressStackValue<TValue> : RealSlotAddressStackValue<TValue> where TValue : class
  {
    public ManagedPointerToArgAddressStackValue(int index, IMetadataType type, IInterpreterContext<TValue> context, TValue physicalValue)
      : base(index, type, context, physicalValue) { }

    public override void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      if (Written == null) return;
      // Reached only when something is pending, so an evaluation that never wrote the argument
      // never hits this assertion.
      options.AssertTargetInvokeAllowed();
      sideEffectsHelper.SetPhysicalArgument(Index, Written, marshaller);
      // Cleared after the write so that reads go back to the debuggee and a repeated call does
      // nothing.
      Written = null;
    }
  }

  public class ManagedReferenceToLocalAddressStackValue<TValue> : RealSlotAddressStackValue<TValue> where TValue : class
  {
    public ManagedReferenceToLocalAddressStackValue(int index, IMetadataType type, IInterpreterContext<TValue> context, TValue physicalValue)
      : base(index, type, context, physicalValue) { }

    public override void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      // Same order as for arguments: with nothing pending there is no assertion and no write.
      if (Written == null) return;
      options.AssertTargetInvokeAllowed();
      sideEffectsHelper.SetPhysicalLocalIfPossible(Index, Written, false, marshaller);
      Written = null;
    }
  }

  /// <summary>A pointer or reference value of the debuggee, read through the debuggee.</summary>
  public class RealWrapperAddressStackValue<TValue> : AddressStackValue where TValue : class
  {
    private readonly IInterpreterContext<TValue> myContext;
    public TValue RealValue { get; }

    public RealWrapperAddressStackValue(IMetadataType type, IInterpreterContext<TValue> context, TValue value) : base(null, type, context)
    {
      myContext = context;
      RealValue = value;
    }

    public override bool IsDefaultValue => Address == 0;
    /// <summary>
    /// The debuggee value is read as a primitive, widened to long, then turned into a decimal. For
    /// example, a pointer holding 4096 gives Address 4096m, and a pointer holding 0 makes
    /// IsDefaultValue true.
    /// </summary>
    public override decimal Address => Convert.ToDecimal(ClrArithmetic.ToLong(myContext.AsPrimitive(RealValue, out _)));
    public override IInterpreterStackValue Dereference(IMetadataType asType) => myContext.WrapRealValue(myContext.DereferenceByRef(RealValue), asType);
    /// <summary>
    /// Only a zero address yields a NullReferenceException value. Any other address returns null,
    /// meaning the access may go on.
    /// </summary>
    public override IInterpreterStackValue CheckNullReferenceException(IInterpreterKnownTypesProvider knownTypesProvider) =>
      Address == 0 ? ThrownExceptionStackValue.CreateNullReferenceException(knownTypesProvider) : null;
  }
}
