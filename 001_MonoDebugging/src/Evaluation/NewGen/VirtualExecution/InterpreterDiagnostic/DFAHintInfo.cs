/*
 * Holds one hint as a line, a column and a boolean value. Equality and the hash code are built
 * from all three parts. The type converts implicitly from a (line, column, value) tuple and
 * deconstructs back into three parts.
 */
using System.Diagnostics;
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
    [DebuggerDisplay("Line: {Line}, Column: {Column}, Value: {Value}")]
    public class DFAHintInfo
    {
        public int Line { get; }
        public int Column { get; }
        /// <summary>
        /// Value takes part in Equals and GetHashCode, so changing it while the instance sits in a
        /// hashed collection leaves the instance under its old hash.
        /// </summary>
        public bool Value { get; set; }

        public DFAHintInfo(int line, int column, bool value)
        {
            Line = line;
            Column = column;
            Value = value;
        }

        /// <summary>
        /// Lets a literal such as (3, 7, true) stand wherever a DFAHintInfo is expected.
        /// </summary>
        public static implicit operator DFAHintInfo((int Line, int Column, bool Value) tuple)
        {
            return new DFAHintInfo(tuple.Line, tuple.Column, tuple.Value);
        }

        public void Deconstruct(out int line, out int column, out bool value)
        {
            line = Line;
            column = Column;
            value = Value;
        }

        protected bool Equals(DFAHintInfo other)
        {
            return Line == other.Line && Column == other.Column && Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance with the same values.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DFAHintInfo) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Line;
                hashCode = (hashCode*397) ^ Column;
                hashCode = (hashCode*397) ^ Value.GetHashCode();
                return hashCode;
            }
        }
    }
}
