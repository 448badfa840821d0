/*
 * Fallback children renderer that accepts every role and is marked exclusive. When the role can
 * enumerate child references, each one is wrapped in a Value; any other role yields no children.
 * Its priority is the lowest possible integer, below the other renderers' 1 and 100.
 */
using System;
using System.Collections.Generic;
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
  public class DefaultChildrenRenderer<TValue> : IChildrenRenderer<TValue> where TValue : class
  {
    [Injected]
    public Backend.Values.ValueRoles.IValueRoleFactory<TValue> ValueRoleFactory { get; protected internal set; }

    [Injected]
    public IValueRenderers<TValue> Renderers { get; protected internal set; }

    [Injected]
    public IValueMetadataProvider<TValue> ValueMetadataProvider { get; protected internal set; }

    public bool IsExclusive => true;

    public IEnumerable<IValueEntity> GetChildren(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder,
      CancellationToken token)
    {
      if (role is IChildReferencesEnumerator<TValue> childReferencesEnumerator)
      {
        foreach (var reference in childReferencesEnumerator.GetChildReferences())
        {
          // Each child Value gets the same role factory, renderer set and metadata provider, so
          // children are rendered through the same pipeline as their parent.
          yield return new Value<TValue>(reference, ValueRoleFactory, Renderers, ValueMetadataProvider);
        }
      }
    }

    public int Priority { get; } = Int32.MinValue;

    public bool IsApplicable(IValueRole role, IMetadataTypeLite type, IPresentationOptions options, IUserDataHolder dataHolder)
    {
      return true;
    }
  }
}
