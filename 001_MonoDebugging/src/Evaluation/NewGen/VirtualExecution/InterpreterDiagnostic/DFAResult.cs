/*
 * Pairs the gray span infos and the hint infos in one result object. The constructor stores both
 * collections by reference. Both fields are public and writable, so any holder of the result can
 * replace or change either collection.
 */
using System.Collections.Generic;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
    public class DFAResult
    {
        public ICollection<DFAGraySpanInfo> GraySpanInfos;
        public ICollection<DFAHintInfo> DFAHintInfos;

        public DFAResult(ICollection<DFAGraySpanInfo> graySpanInfos, ICollection<DFAHintInfo> dfaHintInfos)
        {
            GraySpanInfos = graySpanInfos;
            DFAHintInfos = dfaHintInfos;
        }
    }
}
