/*
 * Helpers for debugger type proxies and raw views. DebuggerTypeProxyValueReference stands for the
 * proxy object of a value: its name, origin, frame and parent come from the original reference,
 * and its declared type is the proxy type. Its value is made on first read by running the proxy
 * constructor in the debuggee through the invocator, with the original value as the only argument.
 * CanBeAppliedToTypeLite matches an assembly-level proxy attribute to a type by name.
 * GetRawNodeContent wraps a value's own children in a group.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.MetadataLite.Services
{
  /// <summary>Runs methods of the debuggee for the value layer.</summary>
  public interface IMetadataLiteInvocator<TValue> where TValue : class
  {
    TValue CreateInstance(IStackFrame frame, IMetadataMethodLite constructor, TValue[] arguments, IValueFetchOptions options);
  }
}

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public static class ValueReferenceEx
  {
    public static bool HasFrame(this IValueReference reference) => reference.OriginatingFrame != null;
    /// <summary>
    /// Only the IsError bit decides; any other flags set on the reference do not matter.
    /// </summary>
    public static bool HasValue(this IValueReference reference) => (reference.DefaultFlags & ValueFlags.IsError) == 0;
  }

  /// <summary>The debugger type proxy of a value: made once, by running the proxy's constructor over the value.</summary>
  public class DebuggerTypeProxyValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    private readonly IMetadataMethodLite myConstructor;
    private readonly IValueReference<TValue> myOriginal;
    private readonly IValueServicesFacade<TValue> myServices;
    private readonly IMetadataLiteInvocator<TValue> myInvocator;
    /// <summary>
    /// Null until the first GetValue; after that it holds the created proxy.
    /// </summary>
    private TValue myProxy;

    public DebuggerTypeProxyValueReference(IMetadataTypeLite proxyType, IMetadataMethodLite constructor, IValueReference<TValue> original,
      IValueServicesFacade<TValue> services, IMetadataLiteInvocator<TValue> invocator)
    {
      DeclaredType = proxyType;
      myConstructor = constructor;
      myOriginal = original;
      myServices = services;
      myInvocator = invocator;
    }

    public string DefaultName => myOriginal.DefaultName;
    public IMetadataTypeLite DeclaredType { get; }
    public ValueOriginKind OriginKind => myOriginal.OriginKind;
    /// <summary>
    /// Read-only whatever the original's flags are, in line with IsWriteable and SetValue.
    /// </summary>
    public ValueFlags DefaultFlags => ValueFlags.IsReadOnly;
    public bool IsWriteable => false;
    public IStackFrame OriginatingFrame => myOriginal.OriginatingFrame;
    public IDebuggerHierarchyObject Parent => myOriginal.Parent;
    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myServices.RoleFactory.GetPrimaryRole(this, options);

    /// <summary>
    /// The constructor runs in the original's frame, so the proxy is built once and later reads run
    /// no debuggee code; if CreateInstance returns null, the next read tries again.
    /// </summary>
    public TValue GetValue(IValueFetchOptions options) =>
      myProxy ??= myInvocator.CreateInstance(OriginatingFrame, myConstructor, new[] {myOriginal.GetValue(options)}, options);

    public void SetValue(TValue value, IValueFetchOptions options) => throw ValueErrors.ReadOnlyReference("A type proxy cannot be changed");
  }
}

namespace Mono.Debugging.Backend.Values.Render.ValuePresenters
{
  /// <summary>
  /// The session and the value type play no part here; only the TryInterpret option decides.
  /// </summary>
  public static class DebuggerDisplayObjectPresenter<TValue> where TValue : class
  {
    /// <summary>Debugger attributes may be evaluated without running debuggee code when the interpreter may try them.</summary>
    public static bool AllowPresenterWithoutInvokes(IPresentationOptions options, IDebuggerSession session) => options.TryInterpret;
  }
}

namespace Mono.Debugging.Backend.Values.Render
{
  /// <summary>
  /// The group is not a top group, and each child comes from wrapping the role's reference in a new
  /// Value, so its children are those of the renderer that wins for it.
  /// </summary>
  public static class ChildrenRenderingUtil
  {
    /// <summary>The value's own members under a "Raw View" node, rendered with the options given.</summary>
    public static IValueEntity GetRawNodeContent<TValue>(IObjectValueRole<TValue> role, IValueServicesFacade<TValue> services, CancellationToken token,
      IPresentationOptions options) where TValue : class =>
      new SimpleEntityGroup("Raw View", role.ValueReference.ToValue(services).GetChildren(options, token), false);
  }

  public static class DebuggerAssemblyAttributesWrapperEx
  {
    /// <summary>Whether an assembly-level attribute names the type (or its generic definition) as its target.</summary>
    public static bool CanBeAppliedToTypeLite(DebuggerTypeProxyAttribute attribute, [CanBeNull] IMetadataAssemblyLite assembly, IMetadataTypeLite type, IStackFrame frame)
    {
      // Only the text before the first comma is compared, so an assembly-qualified name still
      // matches. A name can also match a closed type through its generic definition's full name. A
      // missing name never matches.
      var target = attribute.TargetTypeName?.Split(',')[0].Trim();
      return target != null && (target == type.FullName || target == type.GetGenericTypeDefinition().FullName);
    }
  }
}
