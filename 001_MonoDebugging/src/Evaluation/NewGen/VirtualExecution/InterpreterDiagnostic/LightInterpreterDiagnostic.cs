/*
 * Minimal trace diagnostic for the interpreter. Only the start of each interpreted method is
 * written, directly to the log as a trace message, and every other hook is accepted and ignored.
 * Nothing is buffered, so no lifetime or call order is needed.
 */
using System;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
    public class LightInterpreterDiagnostic : IInterpreterDiagnostics
    {
        private readonly ILog myLogger;

        public LightInterpreterDiagnostic(ILog logger)
        {
            myLogger = logger;
        }

        public void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame)
        {
            // Uses the method's own string form. The type and frame arguments add nothing to the
            // message.
            myLogger.Trace($"Interpretation of {method} started");
        }

        /// <summary>
        /// Hooked results, method exits, instructions, runtime calls, stack states and exceptions
        /// produce no output in this diagnostic.
        /// </summary>
        public void HookedMethodExecuted(IMetadataMethod method, IMetadataType type,
            IInterpreterStackValue result)
        {
        }

        public void LeaveMethod(IInterpreterStackValue result)
        {
        }

        public void LogInstruction(int position, JetBrains.Metadata.IL.Instruction instruction,
            IInterpreterStackValue[] stackValueOrigins, int sp)
        {
        }

        public void LogRuntimeCall(IMetadataMethod method, IMetadataType type)
        {
        }

        public void LogStackState(IInterpreterStackValueOrigin[] values)
        {
        }

        public void LogRestOfInstructionsOnException(Exception exception,
            JetBrains.Metadata.IL.Instruction currentInstruction)
        {
        }
    }
}
