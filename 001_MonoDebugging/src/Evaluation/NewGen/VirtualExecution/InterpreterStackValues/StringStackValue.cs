/*
 * Represents a string during interpretation and exposes its layout as two fields: the first
 * character and the length. RealStringStackValue adds the debuggee string and answers address
 * requests through the interpreter context. For the first-character field it returns the address
 * the context reports inside that string. Both classes return themselves from Clone.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class StringStackValue : ObjectStackValue
  {
    public string Value { get; }
    /// <summary>
    /// Built lazily on the first access to Fields and reused on every later access.
    /// </summary>
    private Dictionary<FieldSpecification, IInterpreterStackValue> myFields;

    protected override IDictionary<FieldSpecification, IInterpreterStackValue> Fields
    {
      get
      {
        var value = myFields;
        if (value != null) return value;
        var fieldsOfType = ((IMetadataClassType)Type).Type.GetFields();
        // Either spelling of each field name is accepted. First throws if the string type has
        // neither.
        var firstCharMetadataField = fieldsOfType.First(x => x.Name == "m_firstChar" || x.Name == "_firstChar");
        var stringLengthField = fieldsOfType.First(x => x.Name == "m_stringLength" || x.Name == "_stringLength");

        // An empty string has no first character, so '\0' is stored. For example, "" gives '\0'
        // and 0, and "ab" gives 'a' and 2.
        char firstChar = Value.Length == 0 ? '\0' : Value[0];
        return myFields = new Dictionary<FieldSpecification, IInterpreterStackValue>
        {
          [new FieldSpecification(firstCharMetadataField, (IMetadataClassType) Type)] =
            new PrimitiveStackValue(firstChar, firstCharMetadataField.Type),
          [new FieldSpecification(stringLengthField, (IMetadataClassType) Type)] =
            new PrimitiveStackValue(Value.Length, stringLengthField.Type)
        };
      }
    }


    public StringStackValue(string value, IMetadataType type)
      : base((IMetadataClassType) type)
    {
      Value = value;
    }

    public override string ToString()
    {
      return $"StringStackValue (\"{Value}\") ";
    }

    public override IInterpreterStackValue Clone()
    {
      // Returns the same instance rather than a copy, so clones share the value and its cached
      // fields.
      return this;
    }
  }
  
  public class RealStringStackValue<TValue> : StringStackValue, IRealInterpreterStackValue<TValue> where TValue : class
  {
    public TValue RealValue { get; }
    
      private readonly IInterpreterContext myInterpreterContext;
    public RealStringStackValue(TValue realValue, string value, IMetadataType type, IInterpreterContext interpreterContext) : base(value, type)
    {
      RealValue = realValue;
      myInterpreterContext = interpreterContext;
    }

    public long Address
    {
      get { return (long) myInterpreterContext.GetReferenceAddress(this); }
    }

    public override AddressStackValue GetFieldAddress(FieldSpecification field)
    {
      switch (field.Field.Name)
      {
        case "m_firstChar":
        case "_firstChar":
          // The first-character field gets the address the context computes for it within this
          // debuggee string, typed as char.
          return AddressStackValue.CreateValueWithAddress(myInterpreterContext.GetKnownType(ElementType.Char), myInterpreterContext, myInterpreterContext.AddressOfFirstCharStringField(this));
 
      }

      // Any other field is read through GetField, and the context reports the address of the
      // resulting value.
      return AddressStackValue.CreateValueWithAddress(myInterpreterContext.GetKnownType(ElementType.Char), myInterpreterContext, myInterpreterContext.GetValueAddress(GetField(field)));
    }

    public override IInterpreterStackValue Clone()
    {
      return this;
    }

    public override string ToString() => $"RealStringStackValue (\"{Value}\")";
  }
}
