/*
 * Carries a value reference, its creation options and its reified type for an unreachable snapshot
 * value. It holds no value itself, and its class is the marker that selects
 * UnreachableSnapshotValuePresenter.
 */
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Snapshot
{
  public class UnreachableSnapshotValueRole : IValueRole<ICorValue>
  {
    public UnreachableSnapshotValueRole(IValueReference<ICorValue> valueReference, IValueFetchOptions creationOptions, IReifiedType reifiedType)
    {
      ValueReference = valueReference;
      CreationOptions = creationOptions;
      ReifiedType = reifiedType;
    }

    public IReifiedType ReifiedType { get; }
    public IValueReference<ICorValue> ValueReference { get; }
    public IValueFetchOptions CreationOptions { get; }
  }
}
