/*
 * Holds a primitive CLR value together with its metadata type, and records whether the value
 * equals its type's default. Boxing creates a boxed ObjectStackValue of the target class type,
 * finds that type's underlying value field, and stores a converted copy of the value there.
 */
using System;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class PrimitiveStackValue : IInterpreterStackValue, IBoxableValue, ICanBeDefaultValue
  {
    public virtual object Value { get; }
    public IMetadataType Type { get; protected set; }
    public virtual bool IsDefaultValue { get; }

    public PrimitiveStackValue(object value, IMetadataType metadataType)
    {
      Type = metadataType;
      Value = value;
      // The value is compared with a fresh default instance of its own runtime type. For example,
      // int 0 equals new Int32() and gives true, while 5 gives false. value must be non-null
      // because GetType is called on it.
      IsDefaultValue = Activator.CreateInstance(value.GetType()).Equals(value);
    }

    /// <summary>
    /// Subclasses use this constructor to skip value-based initialization. Value and IsDefaultValue
    /// keep their defaults unless they are overridden, and Type can be set through its protected
    /// setter.
    /// </summary>
    protected PrimitiveStackValue()
    {
    }

    public IInterpreterStackValue GetStackValue() { return this; }

    public virtual ObjectStackValue Box(IMetadataType type)
    {
      var metadataType = (IMetadataClassType) type;
      var resultObjectStackValue = new ObjectStackValue(metadataType, isBoxedValue: true);
      // The raw value is stored in a field named "m_value" on primitive structs or "value__" on
      // enums. First throws if the type has neither field.
      var primitiveValueField = metadataType.Type.GetFields().First(x => x.Name == "m_value" || x.Name == "value__");
      resultObjectStackValue.SetField(new FieldSpecification(primitiveValueField, metadataType),
        new PrimitiveStackValue( 
          ClrArithmetic.Instance.Conv(Value, metadataType.UnwrapEnumType().ToElementType())
          , metadataType));
      return resultObjectStackValue;
    }

    public override string ToString()
    {
      return nameof(PrimitiveStackValue) + $" ({Value}, {Type}) ";
    }
  }
}
