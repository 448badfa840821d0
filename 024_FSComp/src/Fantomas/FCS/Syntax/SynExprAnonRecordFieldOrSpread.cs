/*
 * Models one item of an anonymous record expression as a two-case union: a named field or a
 * spread, each paired with an optional block separator made of a range and an optional position.
 * The constructors are internal, so outside code builds values only through NewField and
 * NewSpread. Readers tell the cases apart with IsField, IsSpread or Tag, then cast to read the
 * case's data. Range returns the wrapped item's own range, and debugger views and text output go
 * through F# %A formatting.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Fantomas.FCS.Text;
using Microsoft.FSharp.Core;
using Range = Fantomas.FCS.Text.Range;

namespace Fantomas.FCS.Syntax
{
    /// <summary>
    /// No Equals or GetHashCode override is present, so two instances with identical contents still
    /// compare by reference.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [NoEquality]
    [NoComparison]
    [RequireQualifiedAccess]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class SynExprAnonRecordFieldOrSpread
    {
        /// <summary>
        /// The internal constructor keeps new subclasses inside this assembly. Tag and Range assume
        /// Field and Spread are the only cases.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SynExprAnonRecordFieldOrSpread))]
        internal SynExprAnonRecordFieldOrSpread()
        {

        }

        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(FieldDebugView))]
        public class Field : SynExprAnonRecordFieldOrSpread
        {
            /// <summary>
            /// Holds the field item itself. Range reads its _range when this case is the Field
            /// case.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly SynExprAnonRecordField _field;

            /// <summary>
            /// None when no separator was recorded. Some holds the separator's range and an
            /// optional position.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<Tuple<Range, FSharpOption<Position>>> _blockSeparator;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SynExprAnonRecordFieldOrSpread))]
            internal Field(SynExprAnonRecordField _field, FSharpOption<Tuple<Range, FSharpOption<Position>>> _blockSeparator)
            {
                // Both values are stored exactly as given, with no null or validity check.
                this._field = _field;
                this._blockSeparator = _blockSeparator;
            }

            /// <summary>
            /// The mapping marks this property as case 0, field 0 of the union, which F# tooling
            /// uses to read the case back.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public SynExprAnonRecordField @field => _field;

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<Tuple<Range, FSharpOption<Position>>> blockSeparator => _blockSeparator;
        }

        /// <summary>
        /// The debugger shows this object in place of a Field, as set by DebuggerTypeProxy on that
        /// class. It reads the internal fields directly, so it shows the same values as the public
        /// properties.
        /// </summary>
        [SpecialName]
        internal class FieldDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Field _obj;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SynExprAnonRecordFieldOrSpread))]
            public FieldDebugView(Field obj)
            {
                _obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public SynExprAnonRecordField @field => _obj._field;

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            public FSharpOption<Tuple<Range, FSharpOption<Position>>> blockSeparator => _obj._blockSeparator;
        }

        /// <summary>
        /// Factory for case 0. Its result is typed as the base class, so callers must test IsField
        /// or Tag before casting to Field.
        /// </summary>
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SynExprAnonRecordFieldOrSpread NewField(SynExprAnonRecordField _field, FSharpOption<Tuple<Range, FSharpOption<Position>>> _blockSeparator)
        {
            return new Field(_field, _blockSeparator);
        }

        /// <summary>
        /// A plain type test, hidden from the debugger's member list so that the proxy's fields are
        /// what is shown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsField => this is Field;

        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(SpreadDebugView))]
        public class Spread : SynExprAnonRecordFieldOrSpread
        {
            /// <summary>
            /// Holds the spread item. Range reads its _range when this case is the Spread case.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly SynExprSpread _spread;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<Tuple<Range, FSharpOption<Position>>> _blockSeparator;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SynExprAnonRecordFieldOrSpread))]
            internal Spread(SynExprSpread _spread, FSharpOption<Tuple<Range, FSharpOption<Position>>> _blockSeparator)
            {
                this._spread = _spread;
                this._blockSeparator = _blockSeparator;
            }

            /// <summary>
            /// The case index here is 1, matching the value Tag returns for a Spread.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public SynExprSpread spread => _spread;

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public FSharpOption<Tuple<Range, FSharpOption<Position>>> blockSeparator => _blockSeparator;
        }

        /// <summary>
        /// Debugger proxy for Spread. It mirrors FieldDebugView, but exposes the spread in place of
        /// the field.
        /// </summary>
        [SpecialName]
        internal class SpreadDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Spread _obj;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SynExprAnonRecordFieldOrSpread))]
            public SpreadDebugView(Spread obj)
            {
                _obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public SynExprSpread spread => _obj._spread;

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public FSharpOption<Tuple<Range, FSharpOption<Position>>> blockSeparator => _obj._blockSeparator;
        }

        /// <summary>
        /// Factory for case 1. Like NewField, it does no checks and returns the base type.
        /// </summary>
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static SynExprAnonRecordFieldOrSpread NewSpread(SynExprSpread _spread, FSharpOption<Tuple<Range, FSharpOption<Position>>> _blockSeparator)
        {
            return new Spread(_spread, _blockSeparator);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsSpread => this is Spread;

        /// <summary>
        /// Any instance that is not a Field gives 1. For example, NewSpread(s, None).Tag is 1 and
        /// NewField(f, None).Tag is 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag => !(this is Field) ? 1 : 0;

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // The DebuggerDisplay attributes call this to build the debugger's summary text. It
            // formats with the "%+0.8A" specifier, unlike ToString.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SynExprAnonRecordFieldOrSpread, string>, Unit, string, string, SynExprAnonRecordFieldOrSpread>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Formats the whole union value with F# structural printing ("%+A"), including the
            // nested field or spread and the separator option.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SynExprAnonRecordFieldOrSpread, string>, Unit, string, string, SynExprAnonRecordFieldOrSpread>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Picks the range by case: a Field gives its inner field's _range, and anything else is
        /// cast to Spread and gives the spread's _range. The block separator's range is never
        /// included, so the result covers only the item itself.
        /// </summary>
        public Range Range => (!(this is Field)) ? ((Spread) this)._spread._range : ((Field) this)._field._range;
    }
}
