namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;

using InterpreterStackValueOrigins;
using Interfaces;
using JetBrains.Metadata.Reader.API;
#pragma warning disable 1591

public partial class UnAvailableInterpreterStackValue : IInterpreterStackValue, IInterpreterStackValueOrigin
{
}
#pragma warning restore 1591
