/*
 * Builds the entries of the debugger's value trees and how they are shown. A Value wraps a value
 * reference: its key comes from the reference's name, origin, flags and declared type, and its
 * text comes from the metadata provider. Its children come from the renderers, which are sorted by
 * priority and tried in turn until one applies to the value's primary role and runtime type.
 * Renderers derive from ChildrenRendererBase, which casts the role to the kind it handles and gets
 * the services facade as a property set by the session container. ObjectChildrenRenderer lists an
 * object's child references as new Values. Groups hold fixed child lists and show empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Backend.Values
{
  public interface IValueKeyPresentation
  {
    string Name { get; }
    ValueOriginKind OriginKind { get; }
    ValueFlags Flags { get; }
  }

  public interface IValuePresentation
  {
    string Text { get; }
    ValueFlags Flags { get; }
    [CanBeNull] IMetadataTypeLite Type { get; }
  }

  /// <summary>An entry of the debugger's value trees: a value, a group, a type variable...</summary>
  public interface IValueEntity
  {
    string SimpleName { get; }
    IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default);
    IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default);
    IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default);
  }

  public interface IValueGroup : IValueEntity
  {
    bool IsTop { get; }
  }

  public interface ITypeVariableValueEntity : IValueEntity
  {
    IMetadataTypeLite Type { get; }
  }

  public interface IValue<TValue> : IValueEntity where TValue : class
  {
    IValueReference<TValue> ValueReference { get; }
  }

  public class ValueKeyPresentation : IValueKeyPresentation
  {
    public ValueKeyPresentation(string name, ValueOriginKind originKind, ValueFlags flags, IMetadataTypeLite declaredType, string extraInfo)
    {
      Name = name;
      OriginKind = originKind;
      Flags = flags;
      DeclaredType = declaredType;
    }

    public string Name { get; }
    public ValueOriginKind OriginKind { get; }
    public ValueFlags Flags { get; }
    /// <summary>
    /// Null for groups, which pass no type.
    /// </summary>
    public IMetadataTypeLite DeclaredType { get; }
  }

  /// <summary>Builds presentation text from parts.</summary>
  public class PresentationBuilder
  {
    /// <summary>
    /// Parts are appended in call order with no separator.
    /// </summary>
    private readonly System.Text.StringBuilder myText = new System.Text.StringBuilder();
    public static PresentationBuilder New() => new PresentationBuilder();

    /// <summary>
    /// Returns the same builder so that calls can chain; a null text appends nothing, since
    /// StringBuilder skips null strings.
    /// </summary>
    public PresentationBuilder Default(string text)
    {
      myText.Append(text);
      return this;
    }

    public override string ToString() => myText.ToString();
  }

  public class SimplePresentation : IValuePresentation
  {
    /// <summary>
    /// A shared empty text with no flags and no type; every group returns it as its value.
    /// </summary>
    public static readonly SimplePresentation EmptyPresentation = new SimplePresentation("", ValueFlags.None, null);

    /// <summary>
    /// Private, so instances come only from CreateSuccess or EmptyPresentation.
    /// </summary>
    private SimplePresentation(string text, ValueFlags flags, IMetadataTypeLite type)
    {
      Text = text;
      Flags = flags;
      Type = type;
    }

    /// <summary>
    /// The builder's text is copied into a string now, so later appends to the builder do not
    /// change this presentation.
    /// </summary>
    public static SimplePresentation CreateSuccess(PresentationBuilder builder, ValueFlags flags, IMetadataTypeLite type) => new SimplePresentation(builder.ToString(), flags, type);

    public string Text { get; }
    public ValueFlags Flags { get; }
    public IMetadataTypeLite Type { get; }
    public override string ToString() => Text;
  }

  /// <summary>A named group of entries, such as a delegate's subscribers.</summary>
  public class SimpleEntityGroup : IValueGroup
  {
    /// <summary>
    /// Kept as given and returned by every GetChildren call, so a lazy sequence is enumerated again
    /// on each call; the options and token do not affect it.
    /// </summary>
    private readonly IEnumerable<IValueEntity> myChildren;

    public SimpleEntityGroup(string name, IEnumerable<IValueEntity> children, bool isTop)
    {
      SimpleName = name;
      myChildren = children;
      IsTop = isTop;
    }

    public string SimpleName { get; }
    public bool IsTop { get; }
    /// <summary>
    /// Every group key has the Group origin and the Group flag, and no declared type.
    /// </summary>
    public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default) => new ValueKeyPresentation(SimpleName, ValueOriginKind.Group, ValueFlags.Group, null, null);
    public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default) => SimplePresentation.EmptyPresentation;
    public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default) => myChildren;
  }

  /// <summary>The variables a lambda captured, shown under its delegate.</summary>
  public class DelegateCapturedVariables : SimpleEntityGroup
  {
    /// <summary>
    /// Its children are the captured variables as given, and it is never a top group.
    /// </summary>
    public DelegateCapturedVariables(IEnumerable<IValueEntity> capturedVariables) : base("Captured variables", capturedVariables, false) { }
  }

  /// <summary>What the value layer of a session offers to renderers and values.</summary>
  public interface IValueServicesFacade<TValue> where TValue : class
  {
    IValueRoleFactory<TValue> RoleFactory { get; }
    IValueRenderers<TValue> Renderers { get; }
    IValueMetadataProvider<TValue> MetadataProvider { get; }
  }

  /// <summary>
  /// Registered as an open generic, so each value type gets one facade per session, built from that
  /// type's role factory, renderers and metadata provider.
  /// </summary>
  [Autofac.DebuggerSessionComponent]
  public class ValueServicesFacade<TValue> : IValueServicesFacade<TValue> where TValue : class
  {
    public ValueServicesFacade(IValueRoleFactory<TValue> roleFactory, IValueRenderers<TValue> renderers, IValueMetadataProvider<TValue> metadataProvider)
    {
      RoleFactory = roleFactory;
      Renderers = renderers;
      MetadataProvider = metadataProvider;
    }

    public IValueRoleFactory<TValue> RoleFactory { get; }
    public IValueRenderers<TValue> Renderers { get; }
    public IValueMetadataProvider<TValue> MetadataProvider { get; }
  }

  /// <summary>A value shown in the trees: its children come from the renderer of highest priority that applies.</summary>
  public class Value<TValue> : IValue<TValue> where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    private readonly IValueRenderers<TValue> myRenderers;
    private readonly IValueMetadataProvider<TValue> myMetadataProvider;

    public Value(IValueReference<TValue> reference, IValueRoleFactory<TValue> roleFactory, IValueRenderers<TValue> renderers, IValueMetadataProvider<TValue> metadataProvider)
    {
      ValueReference = reference;
      myRoleFactory = roleFactory;
      myRenderers = renderers;
      myMetadataProvider = metadataProvider;
    }

    public IValueReference<TValue> ValueReference { get; }
    public string SimpleName => ValueReference.DefaultName;

    public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default) =>
      new ValueKeyPresentation(SimpleName, ValueReference.OriginKind, ValueReference.DefaultFlags, ValueReference.DeclaredType, null);

    /// <summary>
    /// Reads the value from the debuggee on each call and asks the metadata provider for its text;
    /// the flags and type are the reference's defaults, not those of the runtime instance.
    /// </summary>
    public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default) =>
      SimplePresentation.CreateSuccess(PresentationBuilder.New().Default(myMetadataProvider.Present(ValueReference.GetValue(options))), ValueReference.DefaultFlags,
        ValueReference.DeclaredType);

    public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
    {
      var role = myRoleFactory.GetPrimaryRole(ValueReference, options);
      // The runtime type of the value is preferred, and the declared type is used when the
      // provider returns none.
      var type = myMetadataProvider.GetInstanceType(ValueReference.GetValue(options)) ?? ValueReference.DeclaredType;
      // A new holder on each call, handed to both IsApplicable and GetChildren of the chosen
      // renderer, so data stored during the check can be reused when listing.
      var dataHolder = new UserDataHolder();
      // Renderers are tried from the highest priority down, and the first one that applies wins;
      // ties keep the order in which ChildrenRenderers yields them, since OrderByDescending is
      // stable. For example, with priorities 10 and 0 where the first rejects an object role,
      // ObjectChildrenRenderer at 0 is used.
      var renderer = myRenderers.ChildrenRenderers.OrderByDescending(r => r.Priority).FirstOrDefault(r => r.IsApplicable(role, type, options, dataHolder));
      // When no renderer applies, the result is an empty sequence, never null.
      return renderer?.GetChildren(role, type, options, dataHolder, token) ?? Enumerable.Empty<IValueEntity>();
    }

    public override string ToString() => SimpleName;
  }

  public static class ValueEx
  {
    /// <summary>
    /// Each call creates a new Value; nothing is cached.
    /// </summary>
    public static IValue<TValue> ToValue<TValue>(this IValueReference<TValue> reference, IValueServicesFacade<TValue> services) where TValue : class =>
      new Value<TValue>(reference, services.RoleFactory, services.Renderers, services.MetadataProvider);

    /// <summary>
    /// ToList creates the Values at once, so the references are enumerated here only once and not
    /// on each later read.
    /// </summary>
    public static IEnumerable<IValueEntity> ToValues<TValue>(this IEnumerable<IValueReference<TValue>> references, IValueServicesFacade<TValue> services) where TValue : class =>
      references.Select(r => (IValueEntity) r.ToValue(services)).ToList();

    /// <summary>The captured variables of a closure object: its fields, but the compiler's own ones.</summary>
    public static IEnumerable<IValueReference<TValue>> GetHoistedVariables<TValue>(this IValueReference<TValue> closure, IValueFetchOptions options) where TValue : class =>
      (closure.GetPrimaryRole(options) as IChildReferencesEnumerator<TValue>)?.GetChildReferences().Where(r => !r.DefaultName.StartsWith("<"))
      ?? Enumerable.Empty<IValueReference<TValue>>();
  }
}

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public interface IChildReferencesEnumerator<TValue> where TValue : class
  {
    IEnumerable<IValueReference<TValue>> GetChildReferences();
  }

  public interface IObjectValueRole<TValue> : IValueRole where TValue : class
  {
    new IValueReference<TValue> ValueReference { get; }
  }

  public interface IDelegateValueRole<TValue> : IObjectValueRole<TValue> where TValue : class
  {
    int GetBoundedDelegatesCount(IValueFetchOptions options);
    /// <summary>The single-cast delegates a multicast delegate calls, in call order.</summary>
    IEnumerable<IObjectValueRole<TValue>> GetBoundedDelegates(IValueFetchOptions options);
    [CanBeNull] IMetadataMethodLite GetMethodPropertyAsMetadata(IValueFetchOptions options);
    [CanBeNull] IObjectValueRole<TValue> GetTarget(IValueFetchOptions options);
  }
}

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  /// <summary>One subscriber of a multicast delegate, shown as "[i]".</summary>
  public class DelegateSubscriberValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    /// <summary>
    /// The delegate that this subscriber stands for; its value and declared type are read through
    /// it.
    /// </summary>
    private readonly IValueReference<TValue> myReference;
    private readonly IValueRoleFactory<TValue> myRoleFactory;

    /// <summary>
    /// The name is the label shown, and the frame serves as both the originating frame and the
    /// parent.
    /// </summary>
    public DelegateSubscriberValueReference(string name, IValueReference<TValue> reference, IValueRoleFactory<TValue> roleFactory, Client.CallStacks.IStackFrame frame)
    {
      DefaultName = name;
      myReference = reference;
      myRoleFactory = roleFactory;
      OriginatingFrame = frame;
    }

    public string DefaultName { get; }
    public IMetadataTypeLite DeclaredType => myReference.DeclaredType;
    /// <summary>
    /// Shown as an element of the subscriber list, matching the index-style names.
    /// </summary>
    public ValueOriginKind OriginKind => ValueOriginKind.ArrayElement;
    public ValueFlags DefaultFlags => ValueFlags.IsReadOnly;
    public bool IsWriteable => false;
    public Client.CallStacks.IStackFrame OriginatingFrame { get; }
    /// <summary>
    /// The parent is the frame itself, not the multicast delegate.
    /// </summary>
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);
    public TValue GetValue(IValueFetchOptions options) => myReference.GetValue(options);
    public void SetValue(TValue value, IValueFetchOptions options) => throw ValueErrors.ReadOnlyReference("A subscriber cannot be changed");
  }
}

namespace Mono.Debugging.MetadataLite.Services
{
  public interface IValueRenderers<TValue> where TValue : class
  {
    IEnumerable<IChildrenRenderer<TValue>> ChildrenRenderers { get; }
  }

  /// <summary>The types and short texts of debuggee values.</summary>
  public interface IValueMetadataProvider<TValue> where TValue : class
  {
    [CanBeNull] IMetadataTypeLite GetInstanceType(TValue value);
    string Present(TValue value);
  }

  [Autofac.DebuggerSessionComponent]
  public class ValueRenderers<TValue> : IValueRenderers<TValue> where TValue : class
  {
    /// <summary>
    /// Resolving the renderers waits until ChildrenRenderers is first read; the renderers take the
    /// facade, which depends on this class, so the facade can be built first.
    /// </summary>
    private readonly Lazy<IEnumerable<IChildrenRenderer<TValue>>> myRenderers;
    public ValueRenderers(Lazy<IEnumerable<IChildrenRenderer<TValue>>> renderers) { myRenderers = renderers; }
    public IEnumerable<IChildrenRenderer<TValue>> ChildrenRenderers => myRenderers.Value;
  }
}

namespace Mono.Debugging.Backend.Values.Render
{
  /// <summary>Gives the children of a value in the trees; the one of highest priority that applies wins.</summary>
  public interface IChildrenRenderer<TValue> where TValue : class
  {
    int Priority { get; }
    bool IsApplicable(IValueRole role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder);
    IEnumerable<IValueEntity> GetChildren(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token);
  }

  /// <summary>A renderer for one kind of role; other roles never apply.</summary>
  public abstract class ChildrenRendererBase<TValue, TRole> : IChildrenRenderer<TValue> where TValue : class where TRole : class, IValueRole
  {
    /// <summary>
    /// Set by the session container after construction through the Injected attribute, so it is
    /// still null inside constructors.
    /// </summary>
    [Autofac.Injected]
    public IValueServicesFacade<TValue> ValueServices { get; protected internal set; }

    /// <summary>
    /// Named after the closed base type, not the derived renderer, so all renderers of one value
    /// and role type share a logger.
    /// </summary>
    public ILogger Logger { get; } = JetBrains.Util.Logging.Logger.GetLogger(typeof(ChildrenRendererBase<TValue, TRole>));
    public abstract int Priority { get; }

    protected abstract bool IsApplicable(TRole role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder);
    protected abstract IEnumerable<IValueEntity> GetChildren(TRole valueRole, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token);

    /// <summary>
    /// A role of another kind gives false without reaching the derived check.
    /// </summary>
    public bool IsApplicable(IValueRole role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder) =>
      role is TRole typed && IsApplicable(typed, type, options, dataHolder);

    /// <summary>
    /// Direct cast: a role for which IsApplicable was false makes it throw InvalidCastException,
    /// and Value.GetChildren only passes the role that passed the check.
    /// </summary>
    public IEnumerable<IValueEntity> GetChildren(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token) =>
      GetChildren((TRole) role, instanceType, options, dataHolder, token);
  }
}

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers
{
  /// <summary>An object's own child references (fields, properties) as values.</summary>
  [Autofac.DebuggerSessionComponent]
  public class ObjectChildrenRenderer<TValue> : ChildrenRendererBase<TValue, IObjectValueRole<TValue>> where TValue : class
  {
    /// <summary>
    /// It applies to every object role, so object values fall back to it, and any applicable
    /// renderer with a higher priority wins over it.
    /// </summary>
    public override int Priority => 0;
    protected override bool IsApplicable(IObjectValueRole<TValue> role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder) => true;

    /// <summary>
    /// A role that cannot enumerate child references gives no children.
    /// </summary>
    protected override IEnumerable<IValueEntity> GetChildren(IObjectValueRole<TValue> valueRole, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token) =>
      (valueRole as IChildReferencesEnumerator<TValue>)?.GetChildReferences().ToValues(ValueServices) ?? Enumerable.Empty<IValueEntity>();
  }
}
