/*
 * A primitive stack value that also keeps the debuggee object it came from and the context that
 * produced it. Boxing passes both to a BoxedRealStackValue, and Address asks the context for the
 * value's location.
 */
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class RealPrimitiveStackValue<TValue> : PrimitiveStackValue, IRealInterpreterStackValue<TValue> where TValue : class
  {
    public TValue RealValue { get; }
    public bool IsBoxed;
    private readonly InterpreterContextBase<TValue> myContext;

    public RealPrimitiveStackValue(TValue realValue, object value, IMetadataType metadataType, InterpreterContextBase<TValue> context) : base(value, metadataType)
    {
      RealValue = realValue;
      myContext = context;
    }

    public override ObjectStackValue Box(IMetadataType type)
    {
      // Unlike the base, no field conversion is done here: the box wraps this value and its
      // context directly.
      return new BoxedRealStackValue<TValue>(this, myContext, type);
    }

    public long Address
    {
      get { return myContext.GetValueAddress(this); }
    }
  }
}
