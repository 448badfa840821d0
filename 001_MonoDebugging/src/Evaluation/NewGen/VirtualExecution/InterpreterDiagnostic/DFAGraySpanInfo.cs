/*
 * Holds a source span as two line numbers and two column numbers, with value equality over all
 * four fields. An implicit tuple conversion and a matching Deconstruct let callers build and
 * unpack spans in line-column order, while the constructor takes both lines first.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using System.Diagnostics;
#pragma warning disable 1591

[DebuggerDisplay("StartLine: {StartLine}, EndLine: {EndLine}, StartColumn: {StartColumn}, EndColumn: {EndColumn}")]
public class DFAGraySpanInfo
{
    public int StartLine;
    public int EndLine;
    public int StartColumn;
    public int EndColumn;

    public DFAGraySpanInfo(int startLine, int endLine, int startColumn, int endColumn)
    {
        StartLine = startLine;
        EndLine = endLine;
        StartColumn = startColumn;
        EndColumn = endColumn;
    }

    protected bool Equals(DFAGraySpanInfo other)
    {
        return StartLine == other.StartLine && EndLine == other.EndLine && StartColumn == other.StartColumn && EndColumn == other.EndColumn;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Comparing exact runtime types means an instance of a derived class never equals a plain
        // DFAGraySpanInfo with the same numbers.
        if (obj.GetType() != this.GetType()) return false;
        return Equals((DFAGraySpanInfo) obj);
    }

    public override int GetHashCode()
    {
        // unchecked lets the multiply-and-xor chain wrap on overflow instead of throwing; with
        // StartLine 1, EndLine 2, StartColumn 3, EndColumn 4 it goes 1, then 397^2=399, then
        // 158403^3=158400, then 62884800^4=62884804.
        unchecked
        {
            var hashCode = StartLine;
            hashCode = (hashCode * 397) ^ EndLine;
            hashCode = (hashCode * 397) ^ StartColumn;
            hashCode = (hashCode * 397) ^ EndColumn;
            return hashCode;
        }
    }

    public static implicit operator DFAGraySpanInfo((int StartLine, int StartColumn, int EndLine, int EndColumn) tuple) => new DFAGraySpanInfo(tuple.StartLine, tuple.EndLine, tuple.StartColumn, tuple.EndColumn);

    public void Deconstruct(out int startLine, out int startColumn, out int endLine, out int endColumn)
    {
        startLine = StartLine;
        startColumn = StartColumn;
        endLine = EndLine;
        endColumn = EndColumn;
    }
}
#pragma warning restore 1591
