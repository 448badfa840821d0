/*
 * Renders an object's children through its DebuggerTypeProxyAttribute. It first looks for an
 * assembly-level attribute that matches the type, then for one on the type itself. It resolves the
 * proxy type in the value's frame and closes an open generic proxy over the instance's generic
 * arguments. It then builds a proxy value through a one-argument constructor and yields the
 * proxy's public children, followed by a raw view of the original object. IsApplicable checks the
 * same two attribute sources, and GetChildren depends on that check having passed.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers
{
  [DebuggerSessionComponent]
  public class DebuggerTypeProxyChildrenRenderer<TValue> : ChildrenRendererBase<TValue, IObjectValueRole<TValue>>
    where TValue : class
  {
    [Injected]
    public ITypeUniverse TypeUniverse { get; protected internal set; }

    [Injected]
    public IMetadataLiteInvocator<TValue> Invocator { get; protected internal set; }

    /// <summary>
    /// This is an iterator, so the lookup and the throw below happen only when the result is
    /// enumerated. An assembly-level attribute wins over one declared on the type.
    /// </summary>
    protected override IEnumerable<IValueEntity> GetChildren(IObjectValueRole<TValue> valueRole, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token)
    {
      // if there is DebuggerTypeProxyAttribute on assembly level, we try to see if this type should have one or not
      var debuggerTypeProxy = GetDebuggerTypeProxyOnAssemblyLevel(valueRole.ValueReference.OriginatingFrame, instanceType)
                              ?? instanceType.GetKnownAttributes(true)
                                             .OfType<DebuggerTypeProxyAttribute>()
                                             .FirstOrDefault();
      // IsApplicable only passes when one of the two sources has an attribute, so this throw means
      // GetChildren was reached without that check.
      if (debuggerTypeProxy == null)
      {
        throw new InvalidOperationException($"No DebuggerTypeProxyAttribute on type {instanceType.FullName}");
      }
      var proxyTypeNameString = debuggerTypeProxy.ProxyTypeName;

      // A name that does not parse to a class type yields no children at all, not even the raw
      // view.
      if (!(TypeNamesUtil.ParseTypeName(proxyTypeNameString) is IMetadataClassType proxyTypeName))
        yield break;

      // A bare name such as "NS.MyProxy" is re-parsed as "NS.MyProxy, " followed by the instance
      // type's assembly full name, so it is looked up in the inspected type's assembly.
      if (proxyTypeName.Type.DeclaringAssemblyName == null)
      {
        var assemblyName = instanceType.Assembly?.FullName;
        if (assemblyName == null)
          yield break;

        proxyTypeName = TypeNamesUtil.ParseTypeName(proxyTypeNameString + ", " + assemblyName) as IMetadataClassType;
      }

      // The re-parse with the assembly appended can itself fail to give a class type.
      if (proxyTypeName == null)
        yield break;

      var stackFrame = valueRole.ValueReference.OriginatingFrame;
      // The type is loaded in the context of the frame the value came from, so it resolves in that
      // frame's app domain.
      var realProxyType = TypeUniverse.GetTypeByAssemblyQualifiedName(stackFrame, proxyTypeName);
      if (realProxyType == null)
      {
        this.Logger.Trace($"Cannot load proxy type {proxyTypeNameString} for type {instanceType.FullName}");
        yield break;
      }

      // Example: a proxy declared as Proxy<T> on a List<int> is closed with the instance's
      // arguments [int] into Proxy<int>.
      if (realProxyType.GenericParameterCount > 0 && realProxyType.IsGenericTypeDefinition)
      {
        realProxyType = realProxyType.MakeGenericType(instanceType.GenericArguments);
      }

      // Returns null when the proxy type has no single-parameter constructor accepting the
      // instance type.
      var proxyInstanceValue = CreateProxyInstance(realProxyType, instanceType, valueRole.ValueReference, ValueServices, Invocator, Logger);
      if (proxyInstanceValue == null)
        yield break;

      // Non-public, grouped private, raw-browsable and compiler-generated members are switched
      // off, so only the proxy's public surface is listed.
      foreach (var child in proxyInstanceValue.GetChildren(options.WithOverridden(opts =>
                                                                                   {
                                                                                     opts.NonPublicMembers = false;
                                                                                     opts.GroupPrivateMembers = false;
                                                                                     opts.RawNodeForDebuggerBrowsableValues = false;
                                                                                     opts.ShowCompilerGeneratedMembers = false;
                                                                                   }),
                                                            token))
      {
        // Cancellation is checked before each proxy child is handed out.
        token.ThrowIfCancellationRequested();
        yield return child;
      }

      // we should also add raw view of our root object
      var rawView = ChildrenRenderingUtil.GetRawNodeContent(valueRole, this.ValueServices, token, options.WithOverridden(opts => { opts.EvaluateDebuggerTypeProxy = false; }));
      // The raw view is built with EvaluateDebuggerTypeProxy off, so IsApplicable rejects it and
      // this renderer is not chosen again for the same object.
      yield return rawView;
    }

    /// <summary>
    /// Requires a frame and a value, proxy evaluation enabled, and either target invokes or a
    /// presenter that works without invokes. It also needs an attribute on the type or at assembly
    /// level.
    /// </summary>
    protected override bool IsApplicable(IObjectValueRole<TValue> role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder)
    {
      if (!role.ValueReference.HasFrame())
        return false;

      var canEvaluate = options.EvaluateDebuggerTypeProxy &&
                        (options.AllowTargetInvoke ||
                         DebuggerDisplayObjectPresenter<TValue>.AllowPresenterWithoutInvokes(options, role.ValueReference.OriginatingFrame.DebuggerSession));
      return role.ValueReference.HasValue() && canEvaluate &&
             (type.GetKnownAttributes(true)
                  .OfType<DebuggerTypeProxyAttribute>()
                  .Any() || GetDebuggerTypeProxyOnAssemblyLevel(role.ValueReference.OriginatingFrame, type) != null);
    }

    public override int Priority => 100;

    /// <summary>
    /// Does not invoke anything itself. It wraps the chosen constructor and the original reference
    /// in a DebuggerTypeProxyValueReference and turns that into a value, or returns null when no
    /// constructor fits.
    /// </summary>
    public static IValue<TValue> CreateProxyInstance(
      IMetadataTypeLite proxyType,
      IMetadataTypeLite instanceType,
      IValueReference<TValue> originalValueReference,
      IValueServicesFacade<TValue> valueServices,
      IMetadataLiteInvocator<TValue> invocator,
      [CanBeNull] ILogger logger)
    {
      var cctor = FindSuitableTypeProxyCtor(proxyType, instanceType);
      if (cctor == null)
      {
        logger.Trace($"Cannot find constructor on proxy type {proxyType.FullName}");
        return null;
      }

      var debuggerTypeProxyValueReference = new DebuggerTypeProxyValueReference<TValue>(proxyType, cctor, originalValueReference, valueServices, invocator);
      return debuggerTypeProxyValueReference.ToValue(valueServices);
    }

    /// <summary>
    /// Considers only constructors with exactly one parameter whose type the instance equals or
    /// derives from, and keeps the most derived parameter type. Example: with ctors (object) and
    /// (Base) for a Derived instance, (object) is taken first and then replaced by (Base). Returns
    /// null when nothing matches.
    /// </summary>
    private static IMetadataMethodLite FindSuitableTypeProxyCtor(IMetadataTypeLite proxyType, IMetadataTypeLite instanceType)
    {
      (IMetadataMethodLite candidate, IMetadataTypeLite candidateType)? notNullCandidate = null;

      foreach (var method in proxyType.GetMethods())
      {
        if (!method.IsConstructor)
          continue;
        if (method.Parameters.Length != 1)
          continue;

        var arg = method.Parameters.Single().Type;
        if (!instanceType.EqualsOrDerivesFrom(arg))
          continue;

        if (notNullCandidate == null)
          notNullCandidate = (candidate: method, candidateType: arg);
        else if (notNullCandidate.Value.candidateType.Equals(arg))
        {
          // Two constructors have equal parameter types here, so both are looked up by metadata
          // token in the generic definition to compare their declared parameters.
          var genericMethods = proxyType.GetGenericTypeDefinition().GetMethods().ToArray();
          var genericMethod = genericMethods.First(x => x.MetadataToken == method.MetadataToken);
          var notNullCandidateGenericMethod = genericMethods.First(x => x.MetadataToken == notNullCandidate.Value.candidate.MetadataToken);

          // The later constructor replaces the earlier one only if its declared parameter is
          // substituted and the earlier one's is fully not substituted. Otherwise the first one
          // stays.
          if (genericMethod.Parameters[0].Type.IsSubstitutedType()
              && notNullCandidateGenericMethod.Parameters[0].Type.IsFullyNotSubstitutedType())
          {
            notNullCandidate = (candidate: method, candidateType: arg);
          }
        }
        else if (arg.EqualsOrDerivesFrom(notNullCandidate.Value.candidateType))
          notNullCandidate = (candidate: method, candidateType: arg);
      }

      return notNullCandidate?.candidate;
    }

    /// <summary>
    /// Reads DebuggerTypeProxyAttribute instances declared on assemblies of the frame's app domain
    /// and returns the first that CanBeAppliedToTypeLite accepts for the type. Returns null when
    /// the app domain is unknown or none match.
    /// </summary>
    [CanBeNull]
    private DebuggerTypeProxyAttribute GetDebuggerTypeProxyOnAssemblyLevel(
      IStackFrame stackFrame,
      IMetadataTypeLite typeLite)
    {
      var attributes = stackFrame.DebuggerSession
                                 .AppDomainsManager
                                 .GetAppDomainInfoById(stackFrame.GetAppDomainId())
                                 ?.GetAssemblyAttributes(typeof(DebuggerTypeProxyAttribute).FullName)
                                 .ToArray();

      if (attributes == null)
        return null;

      foreach (var assemblyAttribute in attributes)
      {
        var assemblyLite = assemblyAttribute.Assembly?.ToLite();
        var parsedAttribute = assemblyAttribute.ToLite().TryParseKnownAttribute();
        // An attribute that fails to parse stops the whole search, so later attributes that might
        // match are not examined.
        if (parsedAttribute == null)
        {
          Logger.Error("DebuggerTypeProxyAttribute should be parsed correctly");
          return null;
        }

        var attribute = (DebuggerTypeProxyAttribute) parsedAttribute;

        if (DebuggerAssemblyAttributesWrapperEx.CanBeAppliedToTypeLite(attribute, assemblyLite, typeLite, stackFrame))
        {
          return attribute;
        }
      }
      return null;
    }
  }
}
