using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>The engine side of a frame: its method and the runtime types bound to its type parameters.</summary>
  public interface IFramePhysicalAdapter
  {
    [CanBeNull] IMetadataMethod Method { get; }
    [CanBeNull] IReifiedType ContainingType { get; }
    IReadOnlyList<IReifiedType> TypeGenericArguments { get; }
    IReadOnlyList<IReifiedType> MethodGenericArguments { get; }
  }

  public interface IStackFrameInternal : IStackFrame
  {
    IFramePhysicalAdapter PhysicalAdapter { get; }
  }
}

namespace Mono.Debugging.TypeSystem
{
  /// <summary>A type of the debuggee as loaded, with its metadata.</summary>
  public interface IReifiedType
  {
    MetadataLite.API.IMetadataTypeLite MetadataType { get; }
  }
}
