/*
 * Represents a parsed hash directive as an immutable single-case union value holding the
 * directive's identifier, its arguments and its source range. Callers build values through
 * NewParsedHashDirective, which forwards to the internal constructor, and read the fields back
 * through the ident, args and range properties. Both debugger display and ToString render the
 * value through F# structured printf formatting.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Range = Fantomas.FCS.Text.Range;

namespace Fantomas.FCS.Syntax
{
    /// <summary>
    /// NoEquality and NoComparison stop F# code from using structural equality or ordering
    /// operators on this type; Equals is not overridden, so object equality stays by reference.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [NoEquality]
    [NoComparison]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class ParsedHashDirective
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _ident;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<ParsedHashDirectiveArgument> _args;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Range _range;

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static ParsedHashDirective NewParsedHashDirective(string _ident, FSharpList<ParsedHashDirectiveArgument> _args, Range _range)
        {
            // No argument is checked, so a null ident or args is stored exactly as passed.
            return new ParsedHashDirective(_ident, _args, _range);
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParsedHashDirective))]
        [DebuggerNonUserCode]
        internal ParsedHashDirective(string _ident, FSharpList<ParsedHashDirectiveArgument> _args, Range _range)
        {
            this._ident = _ident;
            this._args = _args;
            this._range = _range;
        }

        /// <summary>
        /// The field indices 0, 1 and 2 follow the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string ident => _ident;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public FSharpList<ParsedHashDirectiveArgument> args => _args;

        [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
        [DebuggerNonUserCode]
        public Range range => _range;

        /// <summary>
        /// Always 0 because the union has exactly one case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag => 0;

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // The debugger view uses the "%+0.8A" format, which differs from the plain "%+A" that
            // ToString uses.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ParsedHashDirective, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ParsedHashDirective, string>, Unit, string, string, ParsedHashDirective>("%+A")).Invoke(this);
        }
    }
}
