using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation
{
  /// <summary>The session's loader for metadata the debugger makes itself, such as recompiled assemblies.</summary>
  public interface IMetadataHolder
  {
    MetadataLoader MetadataLoader { get; }
  }
}
