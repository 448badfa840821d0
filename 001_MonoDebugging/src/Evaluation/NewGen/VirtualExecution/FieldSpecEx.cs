/*
 * Rewrites field and method references so that generic parameters are replaced by concrete types
 * taken from a substitution map. The owner type is substituted, and for methods so are any vararg
 * parameter types. Each overload returns a new specification built from the substituted parts
 * instead of changing the given one.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
    public static class FieldSpecEx
    {
        public static FieldSpecification SubstituteGenericArguments(this FieldSpecification fieldSpecification,
            IDictionary<IMetadataTypeParameter, IMetadataType> substitutions)
        {
            var substitutedOwnerType = fieldSpecification.OwnerType.SubstituteGenericArguments(substitutions);
            // Only the owner type changes and the field stays the same. For example, a field
            // declared on List<T>, with T mapped to int, becomes the same field on List<int>.
            return new FieldSpecification(fieldSpecification.Field, substitutedOwnerType);
        }

        public static MethodSpecification SubstituteGenericArguments(this MethodSpecification methodSpecification,
            IDictionary<IMetadataTypeParameter, IMetadataType> substitutions)
        {
            var method = methodSpecification.Method;
            var ownerType = methodSpecification.OwnerType.SubstituteGenericArguments(substitutions);
            // VarargParameters may be null, and the null-conditional keeps it null rather than
            // turning it into an empty array.
            var varargParameters = methodSpecification.VarargParameters?.Select(x => x.SubstituteGenericArguments(substitutions))
                .ToArray();
            return new MethodSpecification(method, ownerType, varargParameters);
        }
    }
}
