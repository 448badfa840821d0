/*
 * Renders the children of delegate objects. If more than one delegate is bound, it yields a
 * "Subscribers" group with entries named "[0]", "[1]" and so on. If exactly one is bound and its
 * method is generated, it yields a node of captured variables. In every case it then appends the
 * ordinary object children from the injected ObjectChildrenRenderer. IsApplicable accepts only
 * IDelegateValueRole roles, and GetChildren throws for any other role.
 */
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.DelegateSubscribers;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using JetBrains.Util;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers
{
  [DebuggerSessionComponent]
  public class DelegateObjectChildRenderer<TValue> : ChildrenRendererBase<TValue, IObjectValueRole<TValue>> where TValue : class
  {
    private readonly ObjectChildrenRenderer<TValue> myObjectChildrenRenderer;

    public DelegateObjectChildRenderer(ObjectChildrenRenderer<TValue> objectChildrenRenderer)
    {
      myObjectChildrenRenderer = objectChildrenRenderer;
    }

    protected override IEnumerable<IValueEntity> GetChildren(IObjectValueRole<TValue> valueRole, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token)
    {
      if (!(valueRole is IDelegateValueRole<TValue> delegateValueRole))
      {
        throw new InvalidOperationException("DelegateObjectChildRenderer can be use only with IDelegateValueRole");
      }

      // Full invokes are enabled only for reading captured variables. The subscriber list and the
      // object children still use the caller's options.
      var evaluationOptions = options.AllowFullInvokes(true);

      // The count picks the branch. For example, three handlers give a group with [0], [1] and
      // [2], while zero gives only the object children.
      var toBeInvoked = delegateValueRole.GetBoundedDelegatesCount(options);
      var boundedDelegates = delegateValueRole.GetBoundedDelegates(options);
      if (toBeInvoked > 1)
      {
        var values = boundedDelegates.Select((x, i) =>
                                             {
                                               // Each subscriber reference keeps its own delegate's
                                               // originating frame, and its name is the index
                                               // within the bound list.
                                               var changeStateValueReference =
                                                 new DelegateSubscriberValueReference<TValue>($"[{i}]", x.ValueReference, ValueServices.RoleFactory, x.ValueReference.OriginatingFrame);
                                               return changeStateValueReference;
                                             })
                                     .ToValues(this.ValueServices);

        yield return new SimpleEntityGroup("Subscribers", values, true);
      }
      else if (toBeInvoked == 1)
      {
        var method = delegateValueRole.GetMethodPropertyAsMetadata(options);
        // Nothing is added when the method metadata is unavailable or the method is not generated.
        if (method != null && method.IsGeneratedMethod()) yield return GetCapturedVars(delegateValueRole, method, evaluationOptions);
      }

      // The object children follow the delegate-specific nodes in all three branches.
      foreach (var child in myObjectChildrenRenderer.GetChildren(valueRole, instanceType, options, dataHolder, token))
      {
        yield return child;
      }
    }


    private IValueEntity GetCapturedVars(IDelegateValueRole<TValue> delegateValueRole, IMetadataMethodLite method, IValueFetchOptions options)
    {
      IEnumerable<IValueEntity> capturedVariables = Enumerable.Empty<IValueEntity>();
      // Hoisted variables are read only when the method's owner type is generated. Otherwise, or
      // when the target is null, an empty captured-variables node is still returned.
      if (method.OwnerType.IsGeneratedType())
      {
        capturedVariables = delegateValueRole.GetTarget(options)?.ValueReference.GetHoistedVariables(options).Select(x => x.ToValue<TValue>(ValueServices)) ??
                            Enumerable.Empty<IValueEntity>();
      }
      return new DelegateCapturedVariables(capturedVariables);
    }

    public override int Priority => 1;

    protected override bool IsApplicable(IObjectValueRole<TValue> role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder)
    {
      return role is IDelegateValueRole<TValue>;
    }
  }
}
