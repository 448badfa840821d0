using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Xunit;

namespace Tests.Part001
{
  public class RendererTests
  {
    /// <summary>A value of the stand-in debuggee: a CLR object of the test, under a name.</summary>
    private class Reference : IValueReference<object>
    {
      private readonly object myValue;
      private readonly IValueRoleFactory<object> myRoles;

      public Reference(string name, object value, IValueRoleFactory<object> roles, IStackFrame frame = null)
      {
        DefaultName = name;
        myValue = value;
        myRoles = roles;
        OriginatingFrame = frame;
      }

      public string DefaultName { get; }
      public IMetadataTypeLite DeclaredType => null;
      public ValueOriginKind OriginKind => ValueOriginKind.Local;
      public ValueFlags DefaultFlags => ValueFlags.None;
      public bool IsWriteable => false;
      public IStackFrame OriginatingFrame { get; }
      public IDebuggerHierarchyObject Parent => null;
      public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoles.GetPrimaryRole(this, options);
      public object GetValue(IValueFetchOptions options) => myValue;
      public void SetValue(object value, IValueFetchOptions options) => throw new NotSupportedException();
    }

    private class ObjectRole : IObjectValueRole<object>, IChildReferencesEnumerator<object>
    {
      protected readonly IValueRoleFactory<object> Roles;
      public ObjectRole(IValueReference<object> reference, IValueRoleFactory<object> roles) { ValueReference = reference; Roles = roles; }
      public IValueReference<object> ValueReference { get; }
      IValueReference IValueRole.ValueReference => ValueReference;

      public IEnumerable<IValueReference<object>> GetChildReferences() =>
        ValueReference.GetValue(null).GetType().GetFields().Select(f => new Reference(f.Name, f.GetValue(ValueReference.GetValue(null)), Roles, ValueReference.OriginatingFrame));
    }

    private class DelegateRole : ObjectRole, IDelegateValueRole<object>
    {
      public DelegateRole(IValueReference<object> reference, IValueRoleFactory<object> roles) : base(reference, roles) { }
      private Delegate Value => (Delegate) ValueReference.GetValue(null);
      public int GetBoundedDelegatesCount(IValueFetchOptions options) => Value.GetInvocationList().Length;
      public IEnumerable<IObjectValueRole<object>> GetBoundedDelegates(IValueFetchOptions options) =>
        Value.GetInvocationList().Select(d => new ObjectRole(new Reference(d.Method.Name, d, Roles), Roles));
      public IMetadataMethodLite GetMethodPropertyAsMetadata(IValueFetchOptions options) => null;
      public IObjectValueRole<object> GetTarget(IValueFetchOptions options) => null;
    }

    /// <summary>Types of the debuggee by name, and its constructors run by reflection on objects loaded from it.</summary>
    [DebuggerSessionComponent(typeof(TestDebuggerType))]
    public class Universe : ITypeUniverse, IMetadataLiteInvocator<object>
    {
      private readonly Debuggee myDebuggee;
      public Universe(Debuggee debuggee = null) { myDebuggee = debuggee; }
      public IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, string name) => throw new NotSupportedException();
      public IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataClassType name) =>
        myDebuggee.Assembly.GetTypeInfoFromQualifiedName(name.Type.FullyQualifiedName, true)?.ToClassType().ToLite();

      public object CreateInstance(IStackFrame frame, IMetadataMethodLite constructor, object[] arguments, IValueFetchOptions options) =>
        ((ConstructorInfo) arguments[0].GetType().Module.ResolveMethod((int) constructor.MetadataToken)).Invoke(arguments);
    }

    [DebuggerSessionComponent(typeof(TestDebuggerType))]
    public class Roles : IValueRoleFactory<object>, IValueMetadataProvider<object>
    {
      private readonly Debuggee myDebuggee;
      public Roles(Debuggee debuggee = null) { myDebuggee = debuggee; }

      public IValueRole GetPrimaryRole(IValueReference<object> reference, IValueFetchOptions options) =>
        reference.GetValue(options) is Delegate ? new DelegateRole(reference, this) : new ObjectRole(reference, this);

      public IMetadataTypeLite GetInstanceType(object value) =>
        myDebuggee?.Assembly.GetTypeInfoFromQualifiedName(value.GetType().FullName, true)?.ToClassType().ToLite();
      public string Present(object value) => value?.ToString();
    }

    public class Point
    {
      public int X = 1, Y = 2;
    }

    private static void First() { }
    private static void Second() { }

    [Fact]
    public void DelegateRendererListsSubscribersBeforeObjectChildren()
    {
      using var definition = Lifetime.Define();
      var session = Debuggee.Session(definition.Lifetime);
      var services = session.GetComponent<IValueServicesFacade<object>>();
      var options = new ValueFetchOptions();
      Action handler = First;
      handler += Second;

      var children = new Reference("handler", handler, services.RoleFactory).ToValue(services).GetChildren(options).ToList();
      var subscribers = Assert.IsType<SimpleEntityGroup>(children[0]);
      Assert.Equal("Subscribers", subscribers.SimpleName);
      Assert.Equal(new[] {"[0]", "[1]"}, subscribers.GetChildren(options).Select(c => c.SimpleName));

      var point = new Reference("point", new Point(), services.RoleFactory).ToValue(services).GetChildren(options);
      Assert.Equal(new[] {"X=1", "Y=2"}, point.Select(c => $"{c.SimpleName}={c.GetValuePresentation(options).Text}"));
    }

    [Fact]
    public void TypeProxyRendererShowsProxyMembersAndRawView()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var session = Debuggee.Session(definition.Lifetime, b => b.RegisterInstance(debuggee));
      var services = session.GetComponent<IValueServicesFacade<object>>();
      var options = new ValueFetchOptions();
      var bag = Assembly.LoadFrom(debuggee.DllPath).GetType("App.Bag").GetConstructor(Type.EmptyTypes).Invoke(null);

      var children = new Reference("bag", bag, services.RoleFactory, new TestFrame(session)).ToValue(services).GetChildren(options).ToList();
      Assert.Equal(new[] {"Count", "Raw View"}, children.Select(c => c.SimpleName));
      Assert.Equal("3", children[0].GetValuePresentation(options).Text);
      Assert.Equal("items", children[1].GetChildren(options).Single().SimpleName);

      options.EvaluateDebuggerTypeProxy = false;
      Assert.Equal("items", new Reference("bag", bag, services.RoleFactory, new TestFrame(session)).ToValue(services).GetChildren(options).Single().SimpleName);
    }
  }
}
