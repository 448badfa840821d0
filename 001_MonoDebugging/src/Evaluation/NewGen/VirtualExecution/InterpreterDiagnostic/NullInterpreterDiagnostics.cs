/*
 * Do-nothing implementation of the interpreter diagnostics interface, which
 * InterpreterDiagnostics.Create returns when trace logging is off. Callers can invoke every hook
 * without checking a logger. Each method is an empty virtual, so a subclass can override just the
 * hooks it needs and stay silent for the rest.
 */
using System;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
    public class NullInterpreterDiagnostics : IInterpreterDiagnostics
    {
        /// <summary>
        /// All arguments are ignored, so null method, type, frame or result values pass through
        /// without effect.
        /// </summary>
        public virtual void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame)
        {
        }

        public virtual void HookedMethodExecuted(IMetadataMethod method, IMetadataType type, IInterpreterStackValue result)
        {
        }

        public virtual void LeaveMethod(IInterpreterStackValue result)
        {
        }

        public virtual void LogInstruction(int position, JetBrains.Metadata.IL.Instruction instruction,
            IInterpreterStackValue[] stackValueOrigins, int sp)
        {
        }

        public virtual void LogRuntimeCall(IMetadataMethod method, IMetadataType type)
        {
        }

        public virtual void LogStackState(IInterpreterStackValueOrigin[] values)
        {
        }

        public virtual void LogRestOfInstructionsOnException(Exception exception,
            JetBrains.Metadata.IL.Instruction currentInstruction)
        {
        }
    }
}
