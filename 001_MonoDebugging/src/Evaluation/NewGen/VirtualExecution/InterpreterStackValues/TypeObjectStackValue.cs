/*
 * Represents a type object during interpretation. Its payload is the metadata type it describes,
 * held in MetadataTypeValue, while its own Type is the type of the object itself. It starts with
 * an empty field dictionary. RealTypeObjectStackValue instead wraps a type object from the
 * debuggee, gets its address from the context, and leaves MetadataTypeValue null.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class TypeObjectStackValue : ObjectStackValue
  {
    public readonly IMetadataType MetadataTypeValue;

    public static IDictionary<FieldSpecification, IInterpreterStackValue> ExtractKnownFields()
    {
      // Returns a new empty dictionary on each call, so no two instances share field storage.
      return new Dictionary<FieldSpecification, IInterpreterStackValue>();
    }

    public TypeObjectStackValue(IMetadataType metadataTypeValue, IMetadataType type) : base(type, false, ExtractKnownFields())
    {
      MetadataTypeValue = metadataTypeValue;
    }

    public override string ToString()
    {
      return GetType().Name + $" ( {MetadataTypeValue} ) ";
    }

    /// <summary>
    /// Returned as itself, so clones share the instance.
    /// </summary>
    public override IInterpreterStackValue Clone() { return this; }
  }

  public class RealTypeObjectStackValue<TValue> : TypeObjectStackValue, IRealInterpreterStackValue<TValue> where TValue : class
  {
    private readonly IInterpreterContext myContext;
    public TValue RealValue { get; }

    /// <summary>
    /// Passing null leaves MetadataTypeValue unset. The described type is known only through
    /// RealValue in the debuggee.
    /// </summary>
    public RealTypeObjectStackValue(TValue value, IMetadataType type, IInterpreterContext context) : base(null, type)
    {
      RealValue = value;
      myContext = context;
    }

    public long Address
    {
      get { return myContext.GetValueAddress(this); }
    }

    public override string ToString() => GetType().FullName ?? string.Empty;
    public override IInterpreterStackValue Clone() { return this; }
  }
}
