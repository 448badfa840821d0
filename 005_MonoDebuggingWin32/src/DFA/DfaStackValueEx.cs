using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Win32.DFA;

/// <summary>
/// Interpreted values as the data-flow helper calls pass them: arrays of node ids and source
/// positions, and nullable values checked for null.
/// </summary>
public static class DfaStackValueEx
{
  extension(SZArrayStackValue array)
  {
    public T[] ToPrimitiveArray<T>() => Enumerable.Range(0, (int) array.Length).Select(i => array.GetElementValue(i).GetPrimitiveValue<T>()).ToArray();
  }

  /// <summary>For a Nullable&lt;T&gt;, its value, or a null when it has none; false for any other value.</summary>
  public static bool TryGetUnderlyingNullableValue(this IInterpreterStackValue value, out IInterpreterStackValue underlying)
  {
    underlying = null;
    if (!(value?.GetStackValue() is ObjectStackValue nullable) || !(nullable.Type is IMetadataClassType type) ||
        type.Type.FullyQualifiedName != "System.Nullable`1")
      return false;
    FieldSpecification Field(string name) => new FieldSpecification(type.Type.GetFields().First(f => f.Name == name), type);
    underlying = nullable.GetField(Field("hasValue")).GetPrimitiveValue<bool>()
      ? nullable.GetField(Field("value"))
      : NullStackValue.CreateNullReference(type.Arguments[0]);
    return true;
  }
}

public static class InterpreterStackValueArrayEx
{
  extension(IInterpreterStackValueEx)
  {
    public static T[] ToPrimitiveArray<T>(SZArrayStackValue array) => array.ToPrimitiveArray<T>();
  }
}
