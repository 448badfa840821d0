/*
 * Frame for a generated method that runs against a debuggee object, whose only physical argument
 * is that object as this. It reports no physical locals, so every local starts at its default
 * value. Generic substitutions come from the runtime type of the this value.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;

using JetBrains.Metadata.Reader.API;
using System;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Utils;
using System.Collections.Generic;

#pragma warning disable 1591

public class TypeContextRealILInterpreterStackFrame<TValue> : ILInterpreterRealStackFrame<TValue> where TValue : class
{
    private readonly TValue myThisValue;
    private readonly IMetadataMethod myGeneratedMethod;
    private readonly IInterpreterContext<TValue> myInterpreterContext;

    public TypeContextRealILInterpreterStackFrame(TValue thisValue, IMetadataMethod generatedMethod, IMethodBody methodBody, IInterpreterContext<TValue> interpreterContext) : base(interpreterContext, generatedMethod, methodBody)
    {
        myThisValue = thisValue;
        myGeneratedMethod = generatedMethod;
        myInterpreterContext = interpreterContext;
    }

    public override TValue GetPhysicalArgument(int index)
    {
        // Only the this slot exists physically; any other index throws.
        if (index == 0)
            return myThisValue;
        throw new InvalidOperationException("Changing \"this\" argument is not expected here");
    }

    //this frame does not contain any real locals in context
    protected override int GetContextFrameAccessibleLocalsCount() => 0;

    protected override Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionsInternal()
    {
        var mapTypeToTypeArgs = new Dictionary<IMetadataTypeParameter, IMetadataType>();
        // Type arguments come from the runtime type of this; a Dictionary<string, int> instance
        // yields string and int.
        var typeArgs = myInterpreterContext.GetValueMetadataType(myThisValue).GetGenericArgumentsForType();
        // When the runtime type supplies no generic arguments, the map stays empty.
        if (typeArgs == null)
            return mapTypeToTypeArgs;

        var typeParameters = myGeneratedMethod.DeclaringType.TypeParameters;
        // Arguments are paired with the declaring type's parameters by position, so the first
        // argument binds the first type parameter.
        for (var i = 0; i < typeArgs.Length; i++)
        {
            var parameter = typeParameters[i];
            mapTypeToTypeArgs[parameter] = typeArgs[i];
        }
        
        return mapTypeToTypeArgs;
    }
}
#pragma warning restore 1591
