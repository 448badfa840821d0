/*
 * Two F# function objects for scripting code: one builds compiler source text from a string after
 * trimming its end, the other finishes an async computation with a string fixed at construction.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using FSharp.Compiler.Text;
namespace App.Scripting
{
    internal static class ScriptFunctions
    {
        [Serializable]
        internal sealed class SourceTextFactory : FSharpFunc<string, ISourceText>
        {
            /// <summary>
            /// The function keeps no fields, so this one shared instance can serve every caller.
            /// </summary>
            internal static readonly SourceTextFactory Instance = new SourceTextFactory();

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SourceTextFactory()
            {

            }

            public override ISourceText Invoke(string source)
            {
                // An empty trim array makes TrimEnd strip trailing whitespace, so "let x = 1\n  "
                // becomes "let x = 1"; a null source throws here.
                return SourceText.ofString(source.TrimEnd(Array.Empty<char>()));
            }
        }

        [Serializable]
        internal sealed class AsyncStringResult : FSharpFunc<AsyncActivation<string>, AsyncReturn>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public string arg;

            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AsyncStringResult(string arg)
            {
                this.arg = arg;
            }

            public override AsyncReturn Invoke(AsyncActivation<string> ctxt)
            {
                // Passes the string captured in arg to the activation's success path, so every run
                // yields that same value.
                return AsyncActivation<string>.Success(ctxt, arg);
            }
        }
    }
}
