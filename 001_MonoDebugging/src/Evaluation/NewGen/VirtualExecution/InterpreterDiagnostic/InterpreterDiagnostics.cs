/*
 * Builds an indented, column-aligned text trace of interpreted IL in one buffer. A stack of
 * formatted method signatures tracks call depth. Each instruction line shows that method, its
 * position, the IL text and the live stack values. The whole buffer is written to the trace log
 * when the constructor's lifetime ends. EnterMethod must come before the other logging calls and
 * be matched by LeaveMethod, since the prefixes read the top of that stack. Create itself returns
 * either the light or the null diagnostic, depending on the trace level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
	public class InterpreterDiagnostics : IInterpreterDiagnostics
	{
		/// <summary>
		/// Width that every method column is padded or trimmed to, so the position and IL columns
		/// line up across methods.
		/// </summary>
		private const int CurrentTypMethodPrefixOffset = 60;
		public static IInterpreterDiagnostics Create(ILog log, Lifetime lf)
		{
			if (log.IsTraceEnabled())
			{
				return new LightInterpreterDiagnostic(log);
			}

			return new NullInterpreterDiagnostics();
		}

		private readonly Stack<string> myTypeMethodPrefix = new Stack<string>();
		private readonly StringBuilder myStringBuilder = new StringBuilder();

		private InterpreterDiagnostics(Lifetime lf, ILogger logger)
		{
			// The buffer is logged in one piece at lifetime end, and only if trace is enabled at
			// that moment.
			lf.OnTermination(() => { logger.WhenTrace()?.Log(myStringBuilder.ToString()); });
		}

		/// <summary>
		/// One tab per nesting level beyond the outermost method: depth 1 gives no tab and depth 3
		/// gives two.
		/// </summary>
		private string Prefix => new string('\t', Math.Max(myTypeMethodPrefix.Count - 1, 0));
		/// <summary>
		/// Peek throws on an empty stack, so this needs an unmatched EnterMethod before it.
		/// </summary>
		private string CurrentMethodPrefix => NormalizeCurrentMethodTypePrefix(myTypeMethodPrefix.Peek());

		/// <summary>
		/// Pads with spaces or keeps only the last width characters: ("ab", 4) gives "ab  " and
		/// ("abcdef", 4) gives "cdef". Keeping the tail preserves the method name at the end.
		/// </summary>
		private string Normalize(string s, int width)
		{
			if (s.Length < width)
			{
				s += new string(' ', width - s.Length);
			}
			else if (s.Length > width)
			{
				s = s.Substring(s.Length - width, width);
			}

			return s;
		}

		private string NormalizeCurrentMethodTypePrefix(string s)
		{
			return Normalize(s, CurrentTypMethodPrefixOffset);
		}

		private string NormalizeCurrentPointer(int position)
		{
			return Normalize(position.ToString(), 3);
		}

		private string NormalizeStackValue(string s)
		{
			// At depth 2 the width is 60 + 1 + 60 + 3 = 124.
			return Normalize(s,
				CurrentTypMethodPrefixOffset + Prefix.Length + CurrentMethodPrefix.Length + 3);
		}

		private string GetMethodPresentation(IMetadataMethod method, IMetadataType type)
		{
			return Prefix + method.ToLite((IMetadataClassType)type).FormatCSharp(new MethodFormattingOptions());
		}

		public void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame)
		{
			myTypeMethodPrefix.Push(GetMethodPresentation(method, type));
		}

		public void HookedMethodExecuted(IMetadataMethod method, IMetadataType type,
			IInterpreterStackValue result)
		{
			// Prefix is added here and again inside GetMethodPresentation, so hooked lines sit one
			// level deeper plus a space. The line is then fitted to 200 characters.
			var actualMethodPresentation = Prefix + " " + GetMethodPresentation(method, type);
			var actualMethodLog = Normalize(actualMethodPresentation + $" is hooked with result {result}",
				200);
			myStringBuilder.AppendLine(actualMethodLog);
		}

		public void LeaveMethod(IInterpreterStackValue result)
		{
			// Pop throws if no method was entered, so each call must follow a matching
			// EnterMethod.
			myTypeMethodPrefix.Pop();
		}

		public void LogInstruction(int position, JetBrains.Metadata.IL.Instruction instruction,
			IInterpreterStackValue[] stackValueOrigins, int sp)
		{
			// Any formatting failure, including an empty method stack, becomes a single marker
			// line instead of escaping the interpreter.
			try
			{
				var presentation = new[]
				{
					Prefix,
					CurrentMethodPrefix,
					" ",
					NormalizeCurrentPointer(position),
					" ",
					Normalize((instruction != null ? JetBrains.Metadata.IL.IlRenderer.GetInstructionString(instruction) : null) ?? string.Empty, 100),
				};
				var presentationLog = Normalize(string.Concat(presentation), 200);
				// Only the first sp slots are live. Reversing puts the top first: sp=3 over
				// [a,b,c,d] lists c, b, a.
				var presentedStack = stackValueOrigins.Take(sp).Reverse().ToArray();
				if (!presentedStack.Any())
				{
					myStringBuilder.AppendLine(presentationLog);
				}
				else
				{
					// The top value shares the instruction line. The others are indented under it
					// by the 200-character line plus 8 spaces, and null slots are skipped.
					myStringBuilder.AppendLine($"{presentationLog} stack: {presentedStack.First()}");

					foreach (var stackValue in presentedStack.Skip(1))
					{
						if (stackValue != null)
						{
							myStringBuilder.AppendLine(new string(' ', presentationLog.Length + 8) +
							                           Normalize(stackValue.ToString(), 150));
						}
					}
				}
			}
			catch
			{
				myStringBuilder.AppendLine("EXCEPTION ON PROCESSING INSTUCTION");
			}
		}

		public void LogStackState(IInterpreterStackValueOrigin[] values)
		{
			// Indents by the tab prefix, the method column and 3 more spaces, so each origin line
			// falls under the instruction text.
			var arg = new string(' ', Prefix.Length + CurrentMethodPrefix.Length + 3);
			foreach (var stack in values)
			{
				if (stack != null)
				{
					myStringBuilder.AppendLine($"{arg}{stack}");
				}
			}
		}

		public void LogRestOfInstructionsOnException(Exception exception, JetBrains.Metadata.IL.Instruction currentInstruction)
		{
			myStringBuilder.AppendLine(
				$"{Prefix}{CurrentMethodPrefix}  {currentInstruction} : Exception {exception}");
		}

		public void LogRuntimeCall(IMetadataMethod method, IMetadataType type)
		{
			var msg = $"{Prefix}{CurrentMethodPrefix} Runtime call {type}.{method}";
			myStringBuilder.AppendLine(msg);
		}
	}
}
