/*
 * Immutable pair of an assembly-qualified type name and a variable name, both set once in the
 * constructor and exposed read-only.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.SyntheticVariable
{
  public readonly struct DebuggerRuntimeObject
  {
    public DebuggerRuntimeObject(string assemblyQualifiedName, string variableName)
    {
      AssemblyQualifiedName = assemblyQualifiedName;
      VariableName = variableName;
    }
    
    public string AssemblyQualifiedName { get; }
    public string VariableName { get; }
  }
}
