/*
 * Renders any value whose role is UnreachableSnapshotValueRole as an unreachable error carrying
 * the not-available message, ignoring the type, options and cancellation token. It is registered
 * as a session component for the Cor debugger type.
 */
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Resources;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.Snapshot
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class UnreachableSnapshotValuePresenter : IValuePresenter<ICorValue>
  {
    public IValuePresentation PresentValue(IValueRole valueRole, IMetadataTypeLite instanceType, IPresentationOptions options, JetBrains.Util.IUserDataHolder dataHolder,
      CancellationToken token)
    {
      return SimplePresentation.CreateUnreachableError(Strings.SnapshotVariable_NotAvailableMessage);
    }

    public int Priority => 0;

    /// <summary>
    /// Applicability depends on the role's type alone; the other arguments are not examined.
    /// </summary>
    public bool IsApplicable(IValueRole param, IMetadataTypeLite param2, IPresentationOptions param3, JetBrains.Util.IUserDataHolder param4) => param is UnreachableSnapshotValueRole;
  }
}
