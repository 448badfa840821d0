/*
 * Failure outcome of a compilation: an error message and the assembly identities reported as
 * missing. Both are set once in the constructor and exposed read-only.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
    public class FailedResult : ICompilationResult
    {
        public string ErrorMessage { get; }
        public IReadOnlyList<AssemblyIdentity> MissingAssemblies { get; }

        public FailedResult(string errorMessage, IReadOnlyList<AssemblyIdentity> missingAssemblies)
        {
            ErrorMessage = errorMessage;
            MissingAssemblies = missingAssemblies;
        }
    }
}
