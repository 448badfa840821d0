/*
 * Identifies one stack frame by module name, module MVID, method name and a 64-bit method hash.
 */
using System;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
    public struct StacktraceEntry
    {
        public string ModuleName;
        public Guid ModuleMVID;
        public string MethodName;
        public long MethodHash;
    }
}
