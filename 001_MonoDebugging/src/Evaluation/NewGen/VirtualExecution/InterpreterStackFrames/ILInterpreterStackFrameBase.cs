/*
 * Holds a frame's argument and local slots and creates each one on first access through the
 * derived class's factory methods. Setting a slot goes through its origin, which records the
 * change. The GetProcessed methods return only the slots touched so far.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;

using InterpreterStackValues.Interfaces;
using InterpreterStackValueOrigins;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using System.Collections.Generic;

#pragma warning disable 1591

public abstract class ILInterpreterStackFrameBase : IILInterpreterStackFrame
{
    protected ArgStackValueOrigin?[] Args;
    protected LocalVariableStackValueOrigin?[] Locals;
    private Dictionary<IMetadataTypeParameter, IMetadataType>? mySubstitutions;

    protected abstract Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionsInternal();
    public abstract IMetadataMethod MetadataMethod { get; }
    public abstract IMethodBody MethodBody { get; }

    protected abstract LocalVariableStackValueOrigin CreateLocalStackValue(int index);
    protected abstract ArgStackValueOrigin? CreateArgStackValue(int index);

    public ArgStackValueOrigin GetArgument(int index)
    {
        // Taking the array element by ref stores the created origin in the slot, so later calls
        // get back the same instance along with its changed flag.
        ref var arg = ref Args[index];
        return arg ?? (arg = CreateArgStackValue(index));
    }
    public void SetArgument(int index, IInterpreterStackValue value) => GetArgument(index).SetValue(value);

    public LocalVariableStackValueOrigin GetLocal(int variableIndex)
    {
        ref var arg = ref Locals[variableIndex];
        return arg ?? (arg = CreateLocalStackValue(variableIndex));
    }
    public void SetLocal(IInterpreterStackValue value, int variableIndex) => GetLocal(variableIndex).SetValue(value);


    /// <summary>
    /// Computed on the first call and reused for the rest of the frame's life.
    /// </summary>
    public Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutions() => mySubstitutions ?? (mySubstitutions = GetSubstitutionsInternal());
    /// <summary>
    /// Slots that were never accessed stay null and are left out, so the result lists only
    /// arguments the interpreted code touched.
    /// </summary>
    public ArgStackValueOrigin[] GetProcessedArguments() => Args.WhereNotNull().ToArray();
    public LocalVariableStackValueOrigin[] GetProcessedLocalVariables() => Locals.WhereNotNull().ToArray();
}
#pragma warning restore 1591
