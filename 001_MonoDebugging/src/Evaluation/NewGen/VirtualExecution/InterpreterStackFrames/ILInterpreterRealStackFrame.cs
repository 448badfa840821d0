/*
 * Builds argument and local slots for an interpreted frame that mirrors a method actually running
 * in the debuggee, reading initial values through IInterpreterContext. The base class creates
 * slots lazily. Every argument, and every local below the context's accessible count, becomes a
 * real origin that can later write changes back. Locals beyond that count start at their type's
 * default. By-ref and pointer slots are wrapped as address values over the physical variable
 * rather than as copied values.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;

using System;
using InterpreterStackValues;
using InterpreterStackValues.Interfaces;
using InterpreterStackValueOrigins;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

#pragma warning disable 1591
public abstract class ILInterpreterRealStackFrame<TValue> : ILInterpreterStackFrameBase where TValue : class
{
    protected readonly IInterpreterContext<TValue> InterpreterContext;

    /// <summary>
    /// Count of locals the physical frame exposes; stays null until first read.
    /// </summary>
    private int? myOriginFrameLocalsCount;

    /// <summary>
    /// The assignment yields the computed int?, which is cast back to int, so
    /// GetContextFrameAccessibleLocalsCount runs only once per frame.
    /// </summary>
    private int OriginFrameLocalsCount => myOriginFrameLocalsCount ?? (int) (myOriginFrameLocalsCount = GetContextFrameAccessibleLocalsCount());

    private bool IsLocalVarByRef(int index)
    {
        var type = MethodBody.LocalVariables[index].Type;
        return type is IMetadataReferenceType or IMetadataPointerType;
    }

    public virtual TValue? GetPhysicalArgument(int index) => InterpreterContext.GetPhysicalArgument(index);

    /// <summary>
    /// Maps an IL argument index to its type: static methods index Parameters directly, while
    /// instance methods reserve index 0 for this, typed as the declaring type, and shift the rest
    /// by one. For an instance method with two parameters, indexes 0 to 2 are valid and 3 throws.
    /// </summary>
    [CanBeNull]
    public static IMetadataType GetTypeOfParameter(IMetadataMethod metadataMethod, int argIndex)
    {
        if (metadataMethod.IsStatic)
        {
            if (argIndex >= metadataMethod.Parameters.Length)
                throw InterpreterErrors.InternalError($"An attempt to access a non-existent argument {argIndex} of the method {metadataMethod}");
            return metadataMethod.Parameters[argIndex].Type;
        }

        if (argIndex == 0)
            return metadataMethod.DeclaringType.ToClassType();

        if (argIndex > metadataMethod.Parameters.Length)
            throw InterpreterErrors.InternalError($"An attempt to access a non-existent argument {argIndex} of the method {metadataMethod}");
        return metadataMethod.Parameters[argIndex - 1].Type;
    }

    /// <summary>
    /// Uses the same index mapping as GetTypeOfParameter. A value-type this counts as by-reference
    /// because CIL passes it as a managed pointer; a parameter counts when its type is a reference
    /// or pointer type.
    /// </summary>
    public static bool IsArgumentRefOrOut(IMetadataMethod metadataMethod, int argIndex)
    {
        if (metadataMethod.IsStatic)
        {
            if (argIndex >= metadataMethod.Parameters.Length)
                throw InterpreterErrors.InternalError($"An attempt to access a non-existent argument {argIndex} of the method {metadataMethod}");
            var type0 = metadataMethod.Parameters[argIndex].Type;
            return type0 is IMetadataReferenceType or IMetadataPointerType;
        }

        if (argIndex == 0)
        {
            return metadataMethod.DeclaringType.IsValueType();
        }

        if (argIndex > metadataMethod.Parameters.Length)
            throw InterpreterErrors.InternalError($"An attempt to access a non-existent argument {argIndex} of the method {metadataMethod}");
        var type = metadataMethod.Parameters[argIndex - 1].Type;
        return type is IMetadataReferenceType or IMetadataPointerType;
    }

    protected ILInterpreterRealStackFrame(IInterpreterContext<TValue> interpreter, IMetadataMethod method, IMethodBody methodBody)
    {
        InterpreterContext = interpreter;
        MetadataMethod = method;
        MethodBody = methodBody;

        // Instance methods get an extra leading slot for this, so an instance method with two
        // parameters has three argument slots.
        var thisSlotCount = method.IsStatic ? 0 : 1;
        Args = new ArgStackValueOrigin[thisSlotCount + method.Parameters.Length];
        Locals = new LocalVariableStackValueOrigin[methodBody.LocalVariables.Length];
    }

    protected virtual int GetContextFrameAccessibleLocalsCount() => InterpreterContext.GetLocalsCount();

    /// <summary>
    /// Locals at or past the physical frame's count exist only in the interpreted body; with 3
    /// physical locals, index 3 and up are extra.
    /// </summary>
    protected bool IsExtraVariable(int i) => i >= OriginFrameLocalsCount;

    protected override LocalVariableStackValueOrigin CreateLocalStackValue(int i)
    {
        var localVariable = MethodBody.LocalVariables[i];
        var local = localVariable.Type.SubstituteGenericArguments(GetSubstitutionsInternal());
        bool isExtraLocalVariable = IsExtraVariable(i);
        IInterpreterStackValue localValue;
        // Physical locals are read from the context. By-ref ones are kept as an address into the
        // local, so writes reach the real variable; other locals are wrapped as values.
        if (!isExtraLocalVariable)
        {
            TValue physicalLocalVariable = InterpreterContext.GetPhysicalLocal(i)!;
            if (IsLocalVarByRef(i))
                localValue = new ManagedReferenceToLocalAddressStackValue<TValue>(localVariable.Index, local, InterpreterContext, physicalLocalVariable);
            else
                localValue = InterpreterContext.WrapRealValue(physicalLocalVariable, local);
        }
        else
            localValue = IInterpreterStackValueEx.CreateDefaultValue(local);

        // Only non-extra locals get the real origin type, whose side-effect applier can write them
        // back to the physical frame.
        return isExtraLocalVariable
            ? new LocalVariableStackValueOrigin(i, localValue, local)
            : new RealLocalVariableStackValueOrigin(i, localValue, local);
    }

    protected override ArgStackValueOrigin? CreateArgStackValue(int i)
    {
        int thisSlotCount = MetadataMethod.IsStatic ? 0 : 1;
        IMetadataParameter? parameter;
        IMetadataType? argType;
        // this is wrapped by value even for value types, and is stored straight into Args[0] as
        // well as returned.
        if (i == 0 && !MetadataMethod.IsStatic)
        {
            var realThisValueType = MetadataMethod.DeclaringType.ToClassType().SubstituteGenericArguments(GetSubstitutionsInternal());
            IInterpreterStackValue realThisValue = InterpreterContext.WrapRealValue(InterpreterContext.GetPhysicalArgument(0)!, realThisValueType);
            return Args[0] = new RealArgStackValueOrigin(0, realThisValueType, realThisValue);
        }

        // The parameter position is the argument index minus the this slot.
        parameter = MetadataMethod.Parameters[i - thisSlotCount];
        argType = parameter.Type.SubstituteGenericArguments(GetSubstitutionsInternal());
        TValue? physicalArgument = GetPhysicalArgument(i);
        IInterpreterStackValue stackArg;
        // By-ref and pointer parameters become a pointer to the argument's slot, indexed from
        // parameter.Index() plus the this slot, so they refer to the physical argument rather than
        // to a copy.
        if (IsArgumentRefOrOut(MetadataMethod, i))
            stackArg = new ManagedPointerToArgAddressStackValue<TValue>(parameter.Index() + thisSlotCount, argType, InterpreterContext, physicalArgument);
        else
            stackArg = InterpreterContext.WrapRealValue(physicalArgument, argType);
        
        return new RealArgStackValueOrigin(i, argType, stackArg);
    }

    public override IMetadataMethod MetadataMethod { get; }
    public override IMethodBody MethodBody { get; }
}
#pragma warning restore 1591
