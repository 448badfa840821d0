/*
 * Defines six sealed classes shaped like single-case F# unions, each pairing one string with a
 * source Range. Each is built through its static New factory, because the constructors are
 * internal. Each exposes the two values as read-only properties marked as fields 0 and 1 of case
 * 0, and reports Tag 0. The CompilationMapping attributes from FSharp.Core let F# reflection and
 * printing read these classes as unions.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Range = Fantomas.FCS.Text.Range;

namespace Fantomas.FCS.Syntax
{
    /// <summary>
    /// The syntax nodes the unions above hold, each a one-case union of a name and its range, so the
    /// structured printer shows them like the unions that hold them.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SynTypar
    {
        /// <summary>
        /// Set once by the constructor and never reassigned, so an instance keeps its name and
        /// range for life.
        /// </summary>
        internal readonly string _ident;
        internal readonly Range _range;

        /// <summary>
        /// Stores both values without checks, so a null or empty string is kept as given.
        /// </summary>
        internal SynTypar(string _ident, Range _range)
        {
            this._ident = _ident;
            this._range = _range;
        }

        /// <summary>
        /// Marks the factory as union case 0, the only case, which is why Tag is a constant.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SynTypar NewSynTypar(string _ident, Range _range) => new SynTypar(_ident, _range);

        /// <summary>
        /// Field(0, 0) names this as the first field of case 0; range below is Field(0, 1), the
        /// second.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string ident => _ident;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Range range => _range;

        /// <summary>
        /// Hidden from the debugger; with a single case there is nothing to tell cases apart, so
        /// the value is always 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => 0;
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SynType
    {
        /// <summary>
        /// In this type the long identifier is one string, not a sequence of parts.
        /// </summary>
        internal readonly string _longIdent;
        internal readonly Range _range;

        internal SynType(string _longIdent, Range _range)
        {
            this._longIdent = _longIdent;
            this._range = _range;
        }

        /// <summary>
        /// NewLongIdent is the only way code outside the assembly gets a SynType, so every SynType
        /// is this one case.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SynType NewLongIdent(string _longIdent, Range _range) => new SynType(_longIdent, _range);

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string longIdent => _longIdent;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Range range => _range;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => 0;
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SynMemberSig
    {
        /// <summary>
        /// The member signature is kept as a single string beside its range.
        /// </summary>
        internal readonly string _memberSig;
        internal readonly Range _range;

        internal SynMemberSig(string _memberSig, Range _range)
        {
            this._memberSig = _memberSig;
            this._range = _range;
        }

        /// <summary>
        /// Case 0 is named Member, unlike the other factories here, which take their type's name or
        /// String.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SynMemberSig NewMember(string _memberSig, Range _range) => new SynMemberSig(_memberSig, _range);

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string memberSig => _memberSig;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Range range => _range;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => 0;
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SynExprAnonRecordField
    {
        /// <summary>
        /// The anonymous record field is a name string plus range, following the same two-field
        /// layout as the classes above.
        /// </summary>
        internal readonly string _fieldName;
        internal readonly Range _range;

        internal SynExprAnonRecordField(string _fieldName, Range _range)
        {
            this._fieldName = _fieldName;
            this._range = _range;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SynExprAnonRecordField NewSynExprAnonRecordField(string _fieldName, Range _range) => new SynExprAnonRecordField(_fieldName, _range);

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string fieldName => _fieldName;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Range range => _range;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => 0;
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SynExprSpread
    {
        /// <summary>
        /// The spread expression is held as a string, not as a nested syntax node.
        /// </summary>
        internal readonly string _expr;
        internal readonly Range _range;

        internal SynExprSpread(string _expr, Range _range)
        {
            this._expr = _expr;
            this._range = _range;
        }

        /// <summary>
        /// Builds the only case; both values are stored unchanged.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SynExprSpread NewSynExprSpread(string _expr, Range _range) => new SynExprSpread(_expr, _range);

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string expr => _expr;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Range range => _range;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => 0;
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class ParsedHashDirectiveArgument
    {
        /// <summary>
        /// The directive argument's text is stored as given; nothing here parses or unquotes it.
        /// </summary>
        internal readonly string _value;
        internal readonly Range _range;

        internal ParsedHashDirectiveArgument(string _value, Range _range)
        {
            this._value = _value;
            this._range = _range;
        }

        /// <summary>
        /// NewString is the only case of ParsedHashDirectiveArgument.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static ParsedHashDirectiveArgument NewString(string _value, Range _range) => new ParsedHashDirectiveArgument(_value, _range);

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public string value => _value;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        public Range range => _range;

        /// <summary>
        /// Tag stays 0 here, as in every class of this file.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => 0;
    }
}
