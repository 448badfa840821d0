using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.TypeSystem
{
  /// <summary>The types loaded in the debuggee, as seen from a frame's app domain.</summary>
  public interface ITypeUniverse
  {
    /// <summary>Null when no loaded assembly has the type.</summary>
    IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, string assemblyQualifiedName);
    IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataClassType typeName);
  }
}
