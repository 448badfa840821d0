using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
    public static class MethodSpecificationEx
    {
        /// <summary>
        /// Checks if <paramref name="methodSpecification"/> denotes an empty ctor of System.Object class
        /// </summary>
        public static bool IsEmptyCtor(this MethodSpecification methodSpecification)
        {
            // Any constructor owned by System.Object counts, and that type declares only the
            // parameterless one.
            if (methodSpecification.OwnerType.FullName == "System.Object" &&
                methodSpecification.Method.IsConstructor())
                return true;
            return false;
        }
    }
}
