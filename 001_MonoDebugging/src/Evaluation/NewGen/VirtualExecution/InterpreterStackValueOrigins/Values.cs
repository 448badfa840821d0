/*
 * Origins record where an interpreter stack value lives: a frame argument, a local, an instance
 * field of an interpreted object, or a static field. Argument and local origins hold their own
 * value plus a changed flag that SetValue sets. The Real variants use that flag to write the value
 * back to the physical frame through ISideEffectsHelper, then clear it. Field origins hold no
 * value themselves and read or write through the owning object or the static members holder on
 * every call.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

using System;
using Client.Values.Render;
using InterpreterStackValues;
using InterpreterStackValues.Interfaces;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Marshaller;
using StaticMembersHolder;

#pragma warning disable 1591

/// <summary>
/// Wrap to additional checks before really setting the value.
/// </summary>
public class ArgStackValueOrigin : IInterpreterStackValueOrigin
{
    public readonly int Index;
    private readonly IMetadataType myType;
    protected IInterpreterStackValue? Value;
    /// <summary>
    /// Set by SetValue; only a derived side-effect applier clears it.
    /// </summary>
    protected bool IsChanged;

    public ArgStackValueOrigin(int index, IMetadataType type, IInterpreterStackValue? value)
    {
        Index = index;
        myType = type;
        Value = value;
    }

    public void SetValue([NotNull] IInterpreterStackValue stackValue)
    {
        // Each stored value is passed through TruncateValueIfNeeded against the slot's declared
        // type.
        Value = IInterpreterStackValueEx.TruncateValueIfNeeded(stackValue, myType);
        IsChanged = true;
    }

    public IInterpreterStackValue? GetStackValue() => Value;

    public override string ToString() => $"{nameof(ArgStackValueOrigin)} {Value}";
}

/// <summary>
/// Wrap to additional checks before really setting the value.
/// </summary>
public class RealArgStackValueOrigin : ArgStackValueOrigin, ISideEffectsApplier
{
    public RealArgStackValueOrigin(int index, IMetadataType type, IInterpreterStackValue? value) : base(index, type, value)
    {
    }

    public void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
        // Unchanged arguments are skipped, so merely reading a real argument never writes it back.
        if (!IsChanged)
            return;
        
        sideEffectsHelper.SetPhysicalArgument(Index, Value, marshaller);
        // Clearing the flag means a second call writes nothing until the argument is set again.
        IsChanged = false;
    }

    public override string ToString() => GetType().ToString();
}

public class InstanceFieldStackValueOrigin : IInterpreterStackValueOrigin
{
    public readonly ObjectStackValue Owner;
    public readonly FieldSpecification FieldSpecification;

    public InstanceFieldStackValueOrigin(ObjectStackValue owner, FieldSpecification fieldSpecification)
    {
        Owner = owner;
        FieldSpecification = fieldSpecification;
    }

    public IInterpreterStackValue GetStackValue() => GetFieldValue();

    /// <summary>
    /// Reads the owner's current field value on each call rather than keeping a copy.
    /// </summary>
    public IInterpreterStackValue? GetFieldValue() => Owner.GetField(FieldSpecification);

    public void SetValue(IInterpreterStackValue? valueToSet) => Owner.SetField(FieldSpecification, valueToSet);

    public override string ToString() => $"{nameof(InstanceFieldStackValueOrigin)} {GetStackValue()}";
}

public class LocalVariableStackValueOrigin : IInterpreterStackValueOrigin
{
    public readonly int Index;
    protected IInterpreterStackValue? Value;
    protected readonly IMetadataType Type;
    protected bool IsChanged;
    
    public LocalVariableStackValueOrigin(int index, IInterpreterStackValue? value, IMetadataType type)
    {
        Index = index;
        Value = value;
        Type = type;
    }

    public void SetValue(IInterpreterStackValue? value)
    {
        // Stored values are passed through TruncateValueIfNeeded against the local's declared
        // type, as with arguments.
        Value = IInterpreterStackValueEx.TruncateValueIfNeeded(value, Type);
        IsChanged = true;
    }

    public IInterpreterStackValue? GetStackValue() => Value;

    public override string ToString() => $"{nameof(LocalVariableStackValueOrigin)} {Value}";
}

public class RealLocalVariableStackValueOrigin : LocalVariableStackValueOrigin, ISideEffectsApplier
{
    public RealLocalVariableStackValueOrigin(int index, IInterpreterStackValue? value, IMetadataType type) : base(index, value, type)
    {
    }

    public void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
        // The flag passed to the helper says whether the local's type is a reference or pointer
        // type.
        if (IsChanged)
            sideEffectsHelper
                .SetPhysicalLocalIfPossible(Index, Value, Type is IMetadataReferenceType or IMetadataPointerType, marshaller);
        IsChanged = false;
    }
}

/// <summary>
/// Precisely gets actual static field value on <see cref="GetStackValue"/>.
/// It does this only on request, everytime new request happens.
/// </summary>
public class StaticFieldStackValueOrigin : IInterpreterStackValueOrigin
{
    public readonly FieldSpecification FieldSpecification;
    private readonly IStaticMembersHolder myHolder;

    public StaticFieldStackValueOrigin(FieldSpecification fieldSpecification, IStaticMembersHolder holder)
    {
        FieldSpecification = fieldSpecification;
        myHolder = holder;
    }

    /// <summary>
    /// Asks the holder on each call, so the result shows any static field change made since the
    /// last read.
    /// </summary>
    public IInterpreterStackValue GetStackValue() => myHolder.GetStaticFieldValue(FieldSpecification);

    public void SetValue(IInterpreterStackValue value) => myHolder.SetStaticFieldValue(FieldSpecification, value);

    public override string ToString() => $"{nameof(StaticFieldStackValueOrigin)} {GetStackValue()}";
}
