/*
 * Placeholder reference for a snapshot value that can no longer be read from the live process. It
 * keeps the recorded name, origin kind, flags and declared type so the value can still be listed.
 * Its primary role is an UnreachableSnapshotValueRole, which is what
 * UnreachableSnapshotValuePresenter matches to show the not-available message.
 */
using System.Dynamic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Resources;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Snapshot
{
  public class UnreachableSnapshotValueReference : IValueReference<ICorValue>
  {
    private readonly FrameSnapshot myOriginatingFrame;
    private readonly uint myAppDomainId;
    private readonly ITypeUniverse myTypeUniverse;

    public UnreachableSnapshotValueReference(string name, FrameSnapshot originatingFrame, ValueOriginKind originKind, ValueFlags defaultFlags, [CanBeNull] IMetadataTypeLite declaredType, uint appDomainId, ITypeUniverse typeUniverse)
    {
      myOriginatingFrame = originatingFrame;
      myAppDomainId = appDomainId;
      myTypeUniverse = typeUniverse;
      DefaultName = name;
      OriginKind = originKind;
      DefaultFlags = defaultFlags;
      DeclaredType = declaredType;
    }

    /// <summary>
    /// Parent is the frame snapshot that created the placeholder, which links it into that frame's
    /// hierarchy.
    /// </summary>
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
    public IMetadataTypeLite DeclaredType { get; }
    public string DefaultName { get; }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      // The declared type, which may be null, is reified through the session's type universe in
      // the app domain recorded at creation.
      return new UnreachableSnapshotValueRole(this, options, myTypeUniverse.GetReifiedType(myAppDomainId, DeclaredType));
    }

    public ICorValue GetValue(IValueFetchOptions options)
    {
      throw ValueErrors.ValueError(Strings.SnapshotVariable_NotAvailableMessage);
    }

    public bool IsWriteable => false;

    public void SetValue(ICorValue value, IValueFetchOptions options)
    {
      throw ValueErrors.ReadOnlyReference("The value is read-only");
    }

    public ValueOriginKind OriginKind { get; }
    public ValueFlags DefaultFlags { get; }

    public IStackFrame OriginatingFrame => myOriginatingFrame;
  }
}
