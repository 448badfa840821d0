/*
 * Wraps a named synthetic variable that holds an interpreter value, which SetValue can replace.
 * GetStackValue unwraps to the held value. ApplySideEffects pushes the current value back under
 * its Name and Type.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class SyntheticStackValue : IInterpreterStackValue, ISideEffectsApplier
  {
    public readonly string Name;
    public IInterpreterStackValue Value;
    public bool IsBoxed { get; private set; }

    public SyntheticStackValue(string name, IMetadataType classType, IInterpreterStackValue value, bool isBoxed = false)
    {
      Name = name;
      Type = classType;
      Value = value;
      IsBoxed = isBoxed;
    }

    public SyntheticStackValue UnBox(IMetadataType asType)
    {
      // Unboxing only clears the flag and returns this same instance. asType is ignored and the
      // held value is unchanged.
      IsBoxed = false;
      return this;
    }

    public IInterpreterStackValue GetStackValue()
    {
      return Value;
    }

    public IMetadataType Type { get; }

    public void SetValue(IInterpreterStackValue newValue)
    {
      Value = newValue;
    }

    public void ApplySideEffects(ISideEffectsHelper sideEffectsHelper, IInterpreterStackValuesMarshaller marshaller, IValueFetchOptions options)
    {
      // The check and the write run on every call, even if SetValue never replaced the value.
      options.AssertTargetInvokeAllowed();
      sideEffectsHelper.SetSyntheticVariable(Name, Value, Type, marshaller);
    }
  }
}
