/*
 * Success outcome of a compilation: the assembly as a byte array, plus a method name, a type name
 * and a collection of format specifiers. All four are set once in the constructor and exposed
 * through get-only properties.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
    public class SuccessResult : ICompilationResult
    {
        public byte[] Assembly { get; }
        public string MethodName { get; }
        public string TypeName { get; }
        public IReadOnlyCollection<string> FormatSpecifiers { get; }

        public SuccessResult(byte[] assembly, string methodName, string typeName,
            IReadOnlyCollection<string> formatSpecifiers)
        {
            Assembly = assembly;
            MethodName = methodName;
            TypeName = typeName;
            FormatSpecifiers = formatSpecifiers;
        }
    }
}
