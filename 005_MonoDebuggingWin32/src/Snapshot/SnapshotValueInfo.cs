/*
 * Records the name, origin kind, default flags and optional declared type of a debugger value.
 * FrameSnapshot keeps this in place of the value itself, so it can refetch the value by name or
 * build an unreachable placeholder.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.Snapshot
{
  public class SnapshotValueInfo
  {
    public string Name { get; }
    public ValueOriginKind OriginKind { get; }
    public ValueFlags DefaultFlags { get;  }
    [CanBeNull]
    public IMetadataTypeLite DeclaredType { get; }
    
    [CanBeNull, ContractAnnotation("null => null; notnull => notnull")]
    public static SnapshotValueInfo CreateFrom([CanBeNull] IValue value)
    {
      if (value == null)
        return null;
      // Only values over ICorValue are accepted; any other IValue implementation throws
      // ArgumentException instead of being skipped.
      var corValue = value as IValue<ICorValue>;
      if (corValue == null)
        throw new ArgumentException($"{value.GetType()} is not inherited from {typeof(IValue<ICorValue>)}");

      return new SnapshotValueInfo(corValue.SimpleName, corValue.ValueReference.OriginKind, corValue.ValueReference.DefaultFlags, corValue.DeclaredType);
    }


    [CanBeNull, ContractAnnotation("null => null; notnull => notnull")]
    public static SnapshotValueInfo CreateFrom([CanBeNull] IValueEntity valueEntity)
    {
      // Null and entities that are not IValue map to null, so callers can filter them out; an
      // IValue that isn't IValue<ICorValue> still throws.
      var value = valueEntity as IValue;
      if (value == null)
        return null;
      return (CreateFrom(value));
    }

    public SnapshotValueInfo(string name, ValueOriginKind originKind, ValueFlags defaultFlags, [CanBeNull] IMetadataTypeLite declaredType)
    {
      Name = name;
      OriginKind = originKind;
      DefaultFlags = defaultFlags;
      DeclaredType = declaredType;
    }
  }
}
