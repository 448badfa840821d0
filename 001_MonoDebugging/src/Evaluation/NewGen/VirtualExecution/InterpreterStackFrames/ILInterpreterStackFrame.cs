/*
 * Frame for a method executed entirely by the interpreter from stack values it is handed, rather
 * than from a physical debuggee frame. Generic substitutions are built once from the class and
 * method type arguments. Arguments are taken from the supplied array, and locals start at their
 * types' defaults. The plain origins it creates carry no side-effect applier, so nothing is
 * written back to the debuggee.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;

using System;
using InterpreterStackValues.Interfaces;
using InterpreterStackValueOrigins;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using System.Collections.Generic;

#pragma warning disable 1591

public class ILInterpreterStackFrame : ILInterpreterStackFrameBase
{
    private readonly IInterpreterStackValue?[] myArgs;
    private readonly Dictionary<IMetadataTypeParameter, IMetadataType> mySubstitutions;

    public ILInterpreterStackFrame(IMetadataMethod method, IMetadataType[] classTypeArgs, IMetadataType[] methodTypeArgs, IMethodBody methodBody, IInterpreterStackValue?[] args)
    {
        MetadataMethod = method;
        MethodBody = methodBody;

        myArgs = args;
        mySubstitutions = MethodResolutionUtil.GetSubstitutionsByMethod(method, classTypeArgs, methodTypeArgs);
        // There is one slot per supplied value, so for instance methods args must already include
        // this at index 0.
        Args = new ArgStackValueOrigin[args.Length];
        Locals = new LocalVariableStackValueOrigin[methodBody.LocalVariables.Length];
    }

    protected override Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionsInternal() => mySubstitutions;

    public override IMetadataMethod MetadataMethod { get; }
    public override IMethodBody MethodBody { get; }

    protected override LocalVariableStackValueOrigin CreateLocalStackValue(int index)
    {
        var variable = MethodBody.LocalVariables[index];
        var localVarType = variable.Type.SubstituteGenericArguments(mySubstitutions);
        return new LocalVariableStackValueOrigin(index, IInterpreterStackValueEx.CreateDefaultValue(localVarType), localVarType);
    }

    protected override ArgStackValueOrigin CreateArgStackValue(int i)
    {
        IMetadataType argType;
        // Static methods index Parameters directly; for instance methods index 0 is this, typed as
        // the substituted declaring type, and later indexes shift by one.
        if (MetadataMethod.IsStatic)
            argType = MetadataMethod.Parameters[i].Type.SubstituteGenericArguments(mySubstitutions);
        else
            argType = i == 0
                ? MetadataMethod.DeclaringType.ToClassType().SubstituteGenericArguments(mySubstitutions)
                : MetadataMethod.Parameters[i - 1].Type.SubstituteGenericArguments(mySubstitutions);

        IInterpreterStackValue stackValue;
        if (argType.IsValueType() && myArgs[i] is ICloneableStackValue clone)
            stackValue = clone.Clone(); // primitives changing is tracked by side effects, this side effects do not bubble to top-level values, so to keep them we need a clone
        else
            stackValue = myArgs[i]; // ObjectStackValues have their side effects

        // The chosen value is passed through TruncateValueIfNeeded against the substituted
        // argument type before it becomes the slot's value.
        return new ArgStackValueOrigin(i, argType, IInterpreterStackValueEx.TruncateValueIfNeeded(stackValue, argType));
    }
}
#pragma warning restore 1591
