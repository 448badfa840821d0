/*
 * Marks an exception object thrown by interpreted code, distinguishing it from an ordinary object
 * value. GetStackValue and Type both expose the wrapped exception object. The static helpers
 * create a new CLR exception and hand it with the known-types provider to
 * IInterpreterStackValueEx.CreateInterpreterThrownException, which builds the interpreter-side
 * object. GetExceptionMessage reads the message field back as a string.
 */
using System;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public class ThrownExceptionStackValue : IInterpreterStackValue
  {
    public readonly ObjectStackValue ExceptionStackValue;
    
    public ThrownExceptionStackValue(ObjectStackValue exceptionStackValue)
    {
      ExceptionStackValue = exceptionStackValue;
    }

    public IInterpreterStackValue GetStackValue() { return ExceptionStackValue; }
    public IMetadataType Type => ExceptionStackValue.Type;
    
    public static ThrownExceptionStackValue CreateIndexOfRangeException(IInterpreterKnownTypesProvider knownTypesProvider)
    {
      return IInterpreterStackValueEx.CreateInterpreterThrownException(new IndexOutOfRangeException(), knownTypesProvider);
    }

    public static ThrownExceptionStackValue CreateNullReferenceException(IInterpreterKnownTypesProvider knownTypesProvider)
    {
      return IInterpreterStackValueEx.CreateInterpreterThrownException(new NullReferenceException(), knownTypesProvider);
    }
    
    /// <summary>
    /// parameter defaults to null and is passed to the exception as its parameter name.
    /// </summary>
    public static ThrownExceptionStackValue CreateArgumentNullException(IInterpreterKnownTypesProvider knownTypesProvider, string parameter = null)
    {
      return IInterpreterStackValueEx.CreateInterpreterThrownException(new ArgumentNullException(parameter), knownTypesProvider);
    }
    
    public static ThrownExceptionStackValue CreateArgumentOutOfRangeException(IInterpreterKnownTypesProvider knownTypesProvider, string parameter = null, string message = null)
    {
      // Both arguments may be null. They are passed in the order parameter name, then message.
      return IInterpreterStackValueEx.CreateInterpreterThrownException(new ArgumentOutOfRangeException(parameter, message), knownTypesProvider);
    }

    public string GetExceptionMessage()
    {
      // The helper locates the message field specification for this exception. The field is read
      // from the wrapped object and then converted by GetAsStringOrNull.
      var exceptionMessageFieldSpecification = IInterpreterStackValueEx.ExceptionMessageFieldSpecification(this);
      var fieldValue = ExceptionStackValue.GetField(exceptionMessageFieldSpecification);
      return fieldValue.GetAsStringOrNull();
    }
  }
}
