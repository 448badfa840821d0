using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  /// <summary>Where a value comes from (a local, a field, the active exception...) and how to reach it.</summary>
  public interface IValueReference
  {
    string DefaultName { get; }
    [CanBeNull] IMetadataTypeLite DeclaredType { get; }
    ValueOriginKind OriginKind { get; }
    ValueFlags DefaultFlags { get; }
    bool IsWriteable { get; }
    IStackFrame OriginatingFrame { get; }
    IDebuggerHierarchyObject Parent { get; }
    IValueRole GetPrimaryRole(IValueFetchOptions options);
  }

  public interface IValueReference<TValue> : IValueReference where TValue : class
  {
    TValue GetValue(IValueFetchOptions options);
    void SetValue(TValue value, IValueFetchOptions options);
  }

  public static class ValueReferenceNamingUtil
  {
    public static string GetActiveExceptionName() => "$exception";
  }
}

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  /// <summary>What a value is to the presentation (an object, a delegate, a string...), over its reference.</summary>
  public interface IValueRole
  {
    Backend.Values.ValueReferences.IValueReference ValueReference { get; }
  }

  public interface IValueRoleFactory<TValue> where TValue : class
  {
    IValueRole GetPrimaryRole(Backend.Values.ValueReferences.IValueReference<TValue> reference, IValueFetchOptions options);
  }
}

namespace Mono.Debugging.Backend.Values
{
  /// <summary>A failure to read or write a value, shown to the user in place of the value.</summary>
  public class ValueErrorException : System.Exception
  {
    public ValueErrorException(string message) : base(message) { }
  }

  public static class ValueErrors
  {
    public static ValueErrorException ValueError(string message) => new ValueErrorException(message);
    public static ValueErrorException ReadOnlyReference(string message) => new ValueErrorException(message);
  }
}
