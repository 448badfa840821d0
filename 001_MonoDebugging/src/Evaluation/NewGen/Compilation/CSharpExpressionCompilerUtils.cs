/*
 * Reports the outcome of a Roslyn emit to a logger through one extension call. Success logs a
 * short info line. A failure logs a short info line when trace is off, and the full list of
 * unsuppressed error diagnostics when trace is on.
 */
using System;
using System.Linq;
using System.Reflection.Metadata;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeGen;
using Microsoft.CodeAnalysis.CSharp.ExpressionEvaluator;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.ExpressionEvaluator;
using Mono.Debugging.Backend;
using Mono.Debugging.Evaluation.NewGen.FlowAnalysis;
using JetBrains.Diagnostics;
using JetBrains.Util;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
    public static class CSharpExpressionCompilerUtils
    {
        public static void LogCompilationResult(this EmitResult emitResult, ILogger logger, string shortDescription)
        {
            if (emitResult.Success)
            {
                logger.Info($"{shortDescription}: success");
                return;
            }

            // The diagnostic text is built only when trace is enabled. With trace off, a failure
            // logs just the description followed by "fail".
            if (!logger.IsTraceEnabled())
            {
                logger.Info($"{shortDescription}: fail");
                return;
            }

            var errorMessage = new StringBuilder();
            // Warnings and suppressed errors are left out, and each remaining diagnostic goes on
            // its own line.
            foreach (var d in emitResult.Diagnostics.Where(x => x.IsUnsuppressedError))
            {
                errorMessage.AppendLine(d.ToString());
            }

            logger.WhenTrace()?.Log(
                $"DFA compilation failed with errors{Environment.NewLine}: {errorMessage}");
        }
    }
}
