/*
 * Represents one type-parameter constraint in a syntax tree as a closed tagged union: an abstract
 * base holds an integer tag, and thirteen nested case classes each fix that tag in their
 * constructor and carry their own readonly fields plus a source Range. Callers can build values
 * only through the static New* factories, because every constructor is internal. To read fields,
 * callers test the case with an Is* property or Tag and then downcast. The Range property switches
 * on Tag to pull the range out of whichever case the instance is, so the tag and the runtime type
 * must always agree. Each case has an internal proxy class that the debugger shows in place of the
 * hidden fields, and both the debugger display and ToString render the value through F# structured
 * printing.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Runtime.CompilerServices;
using global::Microsoft.FSharp.Core;

namespace Fantomas.FCS.Syntax {
  /// <summary>
  /// NoEquality and NoComparison stop F# code from using structural equality or ordering on these
  /// nodes. No Equals or GetHashCode override appears here, so from C# two constraints with
  /// identical fields still compare by reference. RequireQualifiedAccess makes F# callers write
  /// case names with the type prefix. The SumType mapping lets F# reflection and %A printing treat
  /// this class hierarchy as one union rather than as unrelated classes.
  /// </summary>
  [Serializable, global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto), NoEquality, NoComparison, RequireQualifiedAccess, DebuggerDisplay("{__DebugDisplay(),nq}"), CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public abstract class SynTypeConstraint {
    /// <summary>
    /// Case discriminator, set once by the base constructor and readonly afterwards. For the
    /// thirteen shown cases it runs from 0 to 12, in the order the factories are declared. Every
    /// Is* test and the Range switch depend on this number matching the runtime subclass, so any
    /// new case needs a fresh number that is also handled in Range.
    /// </summary>
    [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    /// <summary>
    /// Tells the IL trimmer to keep the listed fields, properties and nested types of this union
    /// whenever this constructor is kept. Structured printing and F# reflection find case fields by
    /// reflection rather than by static references, so without this hint a trimmed build could
    /// print or reflect over incomplete cases.
    /// </summary>
    [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
    [DebuggerNonUserCode]
    internal SynTypeConstraint(int _tag) {
      this._tag = _tag;
    }
    /// <summary>
    /// The factories are the public way to build a constraint, since the case constructors are
    /// internal. The UnionCase number in the attribute equals the tag the created instance carries
    /// (0 here), and F# reflection uses it to pair this factory with its case. No argument is
    /// checked; both values are stored exactly as passed.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsValueType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range) {
      // The result is typed as the base class, so a caller who wants typar or range back must
      // check Tag or IsWhereTyparIsValueType before downcasting, or use the shared Range property.
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsValueType(_typar, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsValueType</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsValueType {
      [DebuggerNonUserCode]
      get {
        // Tests only the integer tag, never the runtime type. For values built by the factories, a
        // true result means the cast to WhereTyparIsValueType succeeds, because only that class's
        // constructor passes 0.
        return this.Tag == 0;
      }
    }
    /// <summary>
    /// Tag 1 factory. It has the same two-field shape as tag 0, so the factory chosen here is the
    /// only record of which constraint was written. Calling the wrong factory would change the
    /// meaning without any field differing.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsReferenceType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsReferenceType(_typar, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsReferenceType</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsReferenceType {
      [DebuggerNonUserCode]
      get {
        // Like every Is* property, it returns false for the other twelve tags. For any instance
        // made by the factories, exactly one of the thirteen Is* properties is true.
        return this.Tag == 1;
      }
    }
    /// <summary>
    /// Tag 2. It shares the field names typar and range with tags 0, 1, 3, 5 and 6. A consumer can
    /// therefore handle those six cases with the same field access after the cast, changing only
    /// the target class.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsUnmanaged(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsUnmanaged(_typar, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsUnmanaged</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsUnmanaged {
      [DebuggerNonUserCode]
      get {
        // For factory-built values this gives the same answer as a type test against
        // WhereTyparIsUnmanaged, but it costs only an integer comparison.
        return this.Tag == 2;
      }
    }
    /// <summary>
    /// Tag 3, the counterpart of tag 4. This case keeps only a type parameter and a range, whereas
    /// the not-null case also stores a trivia value.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparSupportsNull(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsNull(_typar, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparSupportsNull</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparSupportsNull {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 3;
      }
    }
    /// <summary>
    /// Unlike the other cases that hold a single type parameter, this one takes the parameter under
    /// the name genericName and adds a trivia value. Code that reads a typar from every case must
    /// therefore treat tag 4 separately. All three arguments are stored without checks.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparNotSupportsNull(global::Fantomas.FCS.Syntax.SynTypar _genericName, global::Fantomas.FCS.Text.Range _range, global::Fantomas.FCS.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia _trivia) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparNotSupportsNull(_genericName, _range, _trivia);
    }
    /// <summary>Checks if this is the <c>WhereTyparNotSupportsNull</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparNotSupportsNull {
      [DebuggerNonUserCode]
      get {
        // Check this before reading genericName. Casting a tag-3 value to
        // WhereTyparNotSupportsNull instead would throw InvalidCastException, because the two are
        // unrelated sibling classes.
        return this.Tag == 4;
      }
    }
    /// <summary>
    /// Tag 5. For example, NewWhereTyparIsComparable(t, r) returns an object whose Tag is 5, whose
    /// IsWhereTyparIsComparable is true, and whose Range is r.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsComparable(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsComparable(_typar, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsComparable</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsComparable {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 5;
      }
    }
    /// <summary>
    /// Tag 6. The UnionCase number 6 in this attribute and the base(6) call in
    /// WhereTyparIsEquatable must stay equal, or F# reflection would report a different case from
    /// the one Tag names.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsEquatable(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEquatable(_typar, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsEquatable</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsEquatable {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 6;
      }
    }
    /// <summary>
    /// Tag 7. It stores a type parameter together with a SynType. Tag 8 takes exactly the same
    /// parameter types, so which of the two factories the caller picks is the only thing that tells
    /// a default-type constraint from a subtype constraint.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparDefaultsToType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Syntax.SynType _typeName, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparDefaultsToType(_typar, _typeName, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparDefaultsToType</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparDefaultsToType {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 7;
      }
    }
    /// <summary>
    /// Tag 8. The field order is type parameter, then type, then range, and the CompilationMapping
    /// field indices on WhereTyparSubtypeOfType follow the same order.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparSubtypeOfType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Syntax.SynType _typeName, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSubtypeOfType(_typar, _typeName, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparSubtypeOfType</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparSubtypeOfType {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 8;
      }
    }
    /// <summary>
    /// Tag 9. Here the first argument is a SynType, not a SynTypar, so code expecting a SynTypar as
    /// field 0 of every case will not find one. The member signature and range are stored beside it
    /// unchanged.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparSupportsMember(global::Fantomas.FCS.Syntax.SynType _typars, global::Fantomas.FCS.Syntax.SynMemberSig _memberSig, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsMember(_typars, _memberSig, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparSupportsMember</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparSupportsMember {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 9;
      }
    }
    /// <summary>
    /// Tag 10. Besides the type parameter it takes an F# list of SynType. The code places no length
    /// rule on the list, so an empty list is accepted and stored as is.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsEnum(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> _typeArgs, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEnum(_typar, _typeArgs, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsEnum</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsEnum {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 10;
      }
    }
    /// <summary>
    /// Tag 11, with the same parameter list as tag 10. The list is stored as given, and since F#
    /// lists are immutable, the case cannot be altered through it afterwards.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereTyparIsDelegate(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> _typeArgs, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsDelegate(_typar, _typeArgs, _range);
    }
    /// <summary>Checks if this is the <c>WhereTyparIsDelegate</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereTyparIsDelegate {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 11;
      }
    }
    /// <summary>
    /// Tag 12, the only case with no type-parameter field of any kind. It holds just a SynType and
    /// a range, so consumers that collect type parameters from constraints have nothing to read
    /// here.
    /// </summary>
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 12), DebuggerNonUserCode]
    public static global::Fantomas.FCS.Syntax.SynTypeConstraint NewWhereSelfConstrained(global::Fantomas.FCS.Syntax.SynType _selfConstraint, global::Fantomas.FCS.Text.Range _range) {
      return new global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereSelfConstrained(_selfConstraint, _range);
    }
    /// <summary>Checks if this is the <c>WhereSelfConstrained</c> case.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsWhereSelfConstrained {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 12;
      }
    }
    /// <summary>Returns the tag for this instance.</summary>
    [DebuggerNonUserCode, DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
      [DebuggerNonUserCode]
      get {
        // Values run from 0 to 12 in factory order. Switching on this value is cheaper than
        // testing the Is* properties one by one, and it is what Range does.
        return this._tag;
      }
    }
    /// <summary>
    /// Called by the DebuggerDisplay attribute on the base and on every case; the nq flag drops the
    /// surrounding quotes. SpecialName and internal visibility keep it out of normal member lists
    /// while the debugger can still evaluate it.
    /// </summary>
    [SpecialName, DebuggerNonUserCode]
    internal object __DebugDisplay() {
      // A new format object is built on every call and cast to the PrintfFormat shape that
      // PrintFormatToString expects. Invoking the resulting function with this yields the string,
      // formatted with a differently flagged %A than ToString uses.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Syntax.SynTypeConstraint, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Syntax.SynTypeConstraint, string>, global::Microsoft.FSharp.Core.Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Syntax.SynTypeConstraint, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }
    /// <summary>
    /// Formats the value through F# %A structured printing with the + flag, walking its nested
    /// fields. A new string is built on every call.
    /// </summary>
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Syntax.SynTypeConstraint, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Syntax.SynTypeConstraint, string>, global::Microsoft.FSharp.Core.Unit, string, string>) new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Syntax.SynTypeConstraint, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Fantomas.FCS.Syntax.SynTypeConstraint>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Every case carries a range, so this property gives callers one entry point for the source
    /// location without matching on the case first. It casts this to the subclass that Tag names
    /// and reads that class's _range field directly.
    /// </summary>
    public global::Fantomas.FCS.Text.Range Range {
      get {
        // Relies on tag N being passed only by the constructor of case N. If a case is added, it
        // needs its own branch here, or its tag falls into the default branch.
        switch (this.Tag) {
          // For example, a value from NewWhereTyparSubtypeOfType has Tag 8, takes the case 8
          // branch, and returns the range passed as that factory's third argument.
          case 0:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsValueType) this)._range;
          case 1:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsReferenceType) this)._range;
          case 2:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsUnmanaged) this)._range;
          case 3:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsNull) this)._range;
          // Tag 4 stores its range in a field also called _range, even though its type-parameter
          // field has a different name, so range lookup needs no special handling for it.
          case 4:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparNotSupportsNull) this)._range;
          case 5:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsComparable) this)._range;
          case 6:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEquatable) this)._range;
          case 7:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparDefaultsToType) this)._range;
          case 8:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSubtypeOfType) this)._range;
          // For tag 9 the range is this case's own field. It is separate from any ranges inside
          // the SynType and SynMemberSig it holds, and nothing here relates them.
          case 9:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsMember) this)._range;
          case 10:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEnum) this)._range;
          case 11:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsDelegate) this)._range;
          case 12:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereSelfConstrained) this)._range;
          // Any tag outside 0 to 12 is handled as case 0. The cast then throws
          // InvalidCastException unless the instance really is a WhereTyparIsValueType.
          default:
            return ((global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsValueType) this)._range;
        }
      }
    }
    /// <summary>
    /// DebuggerTypeProxy makes the debugger show the members of WhereTyparIsValueTypeProxy instead
    /// of this object's hidden fields. DebuggerDisplay reuses the base's __DebugDisplay for the
    /// one-line summary.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsValueTypeProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsValueType : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      /// <summary>
      /// Hidden from the debugger because the proxy exposes the same value under its public name.
      /// Being readonly, it is fixed once the constructor runs.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      /// <summary>
      /// The base Range property reads this field directly rather than going through the lowercase
      /// range accessor, so renaming it means changing the case 0 branch of that switch as well.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      /// <summary>
      /// The trimming hint is the same as on the base constructor, minus nested types. The base(0)
      /// call in this constructor fixes tag 0, which must match the UnionCase number on
      /// NewWhereTyparIsValueType and the case 0 branch of Range.
      /// </summary>
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsValueType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range)
        : base(0) {
        // Neither argument is validated; both are stored exactly as passed by the factory.
        this._typar = _typar;
        this._range = _range;
      }
      /// <summary>
      /// Field 0, 0 means field 0 of case 0. F# reflection finds case fields through these numbered
      /// accessors, so the numbering must follow the factory's parameter order if fields are
      /// reordered or added.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      /// <summary>
      /// This lowercase accessor and the base's Range read the same _range field, so for this case
      /// they always return the same value.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 1. It is structurally identical to case 0, down to the field names; the class itself,
    /// not any field, records which constraint this is.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsReferenceTypeProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsReferenceType : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      /// <summary>
      /// The base(1) call in this constructor fixes tag 1, matching the case 1 branch of Range and
      /// the UnionCase 1 attribute on NewWhereTyparIsReferenceType.
      /// </summary>
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsReferenceType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range)
        : base(1) {
        this._typar = _typar;
        this._range = _range;
      }
      /// <summary>
      /// Field 1, 0: the first field of case 1. The proxy below repeats this mapping so the
      /// debugger view and reflection agree on field order.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 2. It is created only through NewWhereTyparIsUnmanaged, which passes its arguments
    /// straight to the internal constructor, and that constructor tags the instance with 2.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsUnmanagedProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsUnmanaged : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsUnmanaged(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range)
        : base(2) {
        this._typar = _typar;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 3. Its fields mirror the two-field cases; only the tag and class distinguish it from
    /// tag 0.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsNullProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparSupportsNull : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparSupportsNull(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range)
        : base(3) {
        this._typar = _typar;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 4, the only case with three fields where the first is a type parameter and the third is
    /// trivia. Its type parameter is stored as _genericName rather than _typar, so field access
    /// written for the other cases does not carry over.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparNotSupportsNullProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparNotSupportsNull : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _genericName;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      /// <summary>
      /// Extra syntax-trivia payload that only this case keeps. The Range switch ignores it, and it
      /// can be reached only after a cast to this class or through the proxy.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia _trivia;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparNotSupportsNull(global::Fantomas.FCS.Syntax.SynTypar _genericName, global::Fantomas.FCS.Text.Range _range, global::Fantomas.FCS.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia _trivia)
        : base(4) {
        // Fields are stored in the factory's parameter order, with no checks on any of the three
        // values.
        this._genericName = _genericName;
        this._range = _range;
        this._trivia = _trivia;
      }
      /// <summary>
      /// Field 4, 0 is the type parameter of case 4 under its own name. Code that looks for a
      /// property called typar on each case finds none here.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar genericName {
        [DebuggerNonUserCode]
        get {
          return this._genericName;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
      /// <summary>
      /// Field 4, 2 is the third field of case 4, so F# reflection lists it after range, matching
      /// the factory's parameter order.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia trivia {
        [DebuggerNonUserCode]
        get {
          return this._trivia;
        }
      }
    }
    /// <summary>
    /// Case 5. Same layout as cases 0 to 3; the tag passed to the base is 5.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsComparableProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsComparable : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsComparable(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range)
        : base(5) {
        this._typar = _typar;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 6. Same layout as case 5, told apart only by class and by the tag 6 passed to the base.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEquatableProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsEquatable : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsEquatable(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Text.Range _range)
        : base(6) {
        this._typar = _typar;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 7. It pairs a type parameter with a full SynType. Its fields have the same names and
    /// types as case 8, so a pattern over one can be copied to the other by changing only the
    /// class.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparDefaultsToTypeProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparDefaultsToType : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      /// <summary>
      /// The SynType argument from NewWhereTyparDefaultsToType. It is never read by the base Range
      /// switch, only through the accessor below or the proxy.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynType _typeName;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparDefaultsToType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Syntax.SynType _typeName, global::Fantomas.FCS.Text.Range _range)
        : base(7) {
        this._typar = _typar;
        this._typeName = _typeName;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      /// <summary>
      /// Field 7, 1 sits between typar and range, so in this case range is field 2 rather than
      /// field 1 as in the two-field cases.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType typeName {
        [DebuggerNonUserCode]
        get {
          return this._typeName;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 8. It is laid out exactly like case 7, with tag 8; Range reaches its _range field
    /// through the case 8 branch.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSubtypeOfTypeProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparSubtypeOfType : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynType _typeName;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparSubtypeOfType(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Fantomas.FCS.Syntax.SynType _typeName, global::Fantomas.FCS.Text.Range _range)
        : base(8) {
        this._typar = _typar;
        this._typeName = _typeName;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType typeName {
        [DebuggerNonUserCode]
        get {
          return this._typeName;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 9. Its first field is a SynType named typars, not a SynTypar, and it adds a member
    /// signature. It is the only case that carries a SynMemberSig.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsMemberProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparSupportsMember : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      /// <summary>
      /// Holds a SynType rather than a single SynTypar, so whatever type parameters it stands for
      /// sit inside that SynType's own structure.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynType _typars;
      /// <summary>
      /// The member signature given to NewWhereTyparSupportsMember, stored unchecked and exposed as
      /// field 9, 1.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynMemberSig _memberSig;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparSupportsMember(global::Fantomas.FCS.Syntax.SynType _typars, global::Fantomas.FCS.Syntax.SynMemberSig _memberSig, global::Fantomas.FCS.Text.Range _range)
        : base(9) {
        this._typars = _typars;
        this._memberSig = _memberSig;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType typars {
        [DebuggerNonUserCode]
        get {
          return this._typars;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynMemberSig memberSig {
        [DebuggerNonUserCode]
        get {
          return this._memberSig;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 10. Its second field is a list of SynType, so a consumer must be ready for a list of
    /// any length, including empty.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEnumProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsEnum : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      /// <summary>
      /// An immutable F# list, so sharing it between instances cannot let one instance change
      /// another's arguments.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> _typeArgs;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsEnum(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> _typeArgs, global::Fantomas.FCS.Text.Range _range)
        : base(10) {
        this._typar = _typar;
        this._typeArgs = _typeArgs;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 1), DebuggerNonUserCode]
      public global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> typeArgs {
        [DebuggerNonUserCode]
        get {
          return this._typeArgs;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 11. It has the same field layout as case 10, told apart only by class and by the tag 11
    /// passed to the base.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsDelegateProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereTyparIsDelegate : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynTypar _typar;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> _typeArgs;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereTyparIsDelegate(global::Fantomas.FCS.Syntax.SynTypar _typar, global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> _typeArgs, global::Fantomas.FCS.Text.Range _range)
        : base(11) {
        this._typar = _typar;
        this._typeArgs = _typeArgs;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 1), DebuggerNonUserCode]
      public global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> typeArgs {
        [DebuggerNonUserCode]
        get {
          return this._typeArgs;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// Case 12. It holds a SynType and a range, with no type-parameter field. It is the last tag
    /// handled by the Range switch before the default branch.
    /// </summary>
    [Serializable, SpecialName, DebuggerTypeProxy(typeof (global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereSelfConstrainedProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class WhereSelfConstrained : global::Fantomas.FCS.Syntax.SynTypeConstraint {
      /// <summary>
      /// The only payload besides the range, exposed as field 12, 0. Range does not read it.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Syntax.SynType _selfConstraint;
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly global::Fantomas.FCS.Text.Range _range;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      internal WhereSelfConstrained(global::Fantomas.FCS.Syntax.SynType _selfConstraint, global::Fantomas.FCS.Text.Range _range)
        : base(12) {
        this._selfConstraint = _selfConstraint;
        this._range = _range;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType selfConstraint {
        [DebuggerNonUserCode]
        get {
          return this._selfConstraint;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._range;
        }
      }
    }
    /// <summary>
    /// A view of case 0 used only by the debugger. The debugger constructs it with the inspected
    /// object and lists its public properties in place of that object's hidden fields. SpecialName
    /// and internal visibility keep it out of ordinary use.
    /// </summary>
    [SpecialName]
    internal class WhereTyparIsValueTypeProxy {
      /// <summary>
      /// Set once by the constructor and read by every property below. Hidden itself so the
      /// debugger shows only the named fields, not the wrapped object a second time.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsValueType _obj;
      /// <summary>
      /// The trimming hint keeps the union's fields and properties alive whenever this proxy is
      /// kept, since the debugger reaches the proxy only through the DebuggerTypeProxy attribute.
      /// </summary>
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsValueTypeProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsValueType obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          // Reads the case's internal field directly rather than through its public accessor. The
          // proxy is nested inside the union, so the internal member is in reach.
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          // Returns the same _range that the base Range property returns for this instance, so the
          // debugger and Range agree.
          return this._obj._range;
        }
      }
    }
    /// <summary>
    /// Debugger view for case 1, wired to it by the DebuggerTypeProxy attribute on
    /// WhereTyparIsReferenceType. Its properties repeat that case's field numbering.
    /// </summary>
    [SpecialName]
    internal class WhereTyparIsReferenceTypeProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsReferenceType _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsReferenceTypeProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsReferenceType obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    [SpecialName]
    internal class WhereTyparIsUnmanagedProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsUnmanaged _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsUnmanagedProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsUnmanaged obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    [SpecialName]
    internal class WhereTyparSupportsNullProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsNull _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparSupportsNullProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsNull obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    /// <summary>
    /// Debugger view for case 4. It exposes three properties, including genericName and trivia,
    /// matching the case's three fields and their indices.
    /// </summary>
    [SpecialName]
    internal class WhereTyparNotSupportsNullProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparNotSupportsNull _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparNotSupportsNullProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparNotSupportsNull obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar genericName {
        [DebuggerNonUserCode]
        get {
          return this._obj._genericName;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia trivia {
        [DebuggerNonUserCode]
        get {
          // Shows the trivia in the debugger even though the case's own _trivia field is hidden
          // from it.
          return this._obj._trivia;
        }
      }
    }
    [SpecialName]
    internal class WhereTyparIsComparableProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsComparable _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsComparableProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsComparable obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    [SpecialName]
    internal class WhereTyparIsEquatableProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEquatable _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsEquatableProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEquatable obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    /// <summary>
    /// Debugger view for case 7. It lists typar, typeName and range in field order 0, 1, 2.
    /// </summary>
    [SpecialName]
    internal class WhereTyparDefaultsToTypeProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparDefaultsToType _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparDefaultsToTypeProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparDefaultsToType obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType typeName {
        [DebuggerNonUserCode]
        get {
          return this._obj._typeName;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    [SpecialName]
    internal class WhereTyparSubtypeOfTypeProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSubtypeOfType _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparSubtypeOfTypeProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSubtypeOfType obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType typeName {
        [DebuggerNonUserCode]
        get {
          return this._obj._typeName;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    /// <summary>
    /// Debugger view for case 9. Its first property is a SynType named typars, matching the case
    /// rather than the SynTypar used by the other proxies.
    /// </summary>
    [SpecialName]
    internal class WhereTyparSupportsMemberProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsMember _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparSupportsMemberProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparSupportsMember obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType typars {
        [DebuggerNonUserCode]
        get {
          return this._obj._typars;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynMemberSig memberSig {
        [DebuggerNonUserCode]
        get {
          return this._obj._memberSig;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    /// <summary>
    /// Debugger view for case 10. It returns the stored list itself, so the debugger expands
    /// whatever elements it holds, including none.
    /// </summary>
    [SpecialName]
    internal class WhereTyparIsEnumProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEnum _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsEnumProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsEnum obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 1), DebuggerNonUserCode]
      public global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> typeArgs {
        [DebuggerNonUserCode]
        get {
          return this._obj._typeArgs;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    [SpecialName]
    internal class WhereTyparIsDelegateProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsDelegate _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereTyparIsDelegateProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereTyparIsDelegate obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynTypar typar {
        [DebuggerNonUserCode]
        get {
          return this._obj._typar;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 1), DebuggerNonUserCode]
      public global::Microsoft.FSharp.Collections.FSharpList<global::Fantomas.FCS.Syntax.SynType> typeArgs {
        [DebuggerNonUserCode]
        get {
          return this._obj._typeArgs;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 2), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          return this._obj._range;
        }
      }
    }
    /// <summary>
    /// Debugger view for case 12, the one proxy with no type-parameter property; it shows only
    /// selfConstraint and range.
    /// </summary>
    [SpecialName]
    internal class WhereSelfConstrainedProxy {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereSelfConstrained _obj;
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Fantomas.FCS.Syntax.SynTypeConstraint))]
      [DebuggerNonUserCode]
      public WhereSelfConstrainedProxy(global::Fantomas.FCS.Syntax.SynTypeConstraint.WhereSelfConstrained obj) {
        this._obj = obj;
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12, 0), DebuggerNonUserCode]
      public global::Fantomas.FCS.Syntax.SynType selfConstraint {
        [DebuggerNonUserCode]
        get {
          return this._obj._selfConstraint;
        }
      }
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12, 1), DebuggerNonUserCode]
      public global::Fantomas.FCS.Text.Range range {
        [DebuggerNonUserCode]
        get {
          // Last accessor of the last proxy. Like every proxy range property, it reads the wrapped
          // case's _range field directly.
          return this._obj._range;
        }
      }
    }
  }
}
