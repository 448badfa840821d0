/*
 * Models a module declaration as a tagged union for C# callers. An abstract ModuleDecl holds an
 * int tag, and one nested subclass per case wraps a single tree node. Static New factories pick
 * the case. Every node type here carries only the source Range it was given. The
 * CompilationMapping attributes let F# tooling read these classes as a union, and the debugger
 * display and ToString render a value through F# printf formatting.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Range = FSharp.Compiler.Text.Range;

namespace Fantomas.Core
{
  public static partial class SyntaxOak
  {
    /// <summary>
    /// A node of the tree, known by where it stands in the source.
    /// </summary>
    public abstract class NodeBase
    {
      /// <summary>
      /// Set once here with no setter, so a node keeps the range it was built with.
      /// </summary>
      protected NodeBase(Range range) =>
        Range = range;

      public Range Range { get; }
    }

    public sealed class OpenListNode : NodeBase { public OpenListNode(Range range) : base(range) { } }
    public sealed class HashDirectiveListNode : NodeBase { public HashDirectiveListNode(Range range) : base(range) { } }
    public sealed class ModuleDeclAttributesNode : NodeBase { public ModuleDeclAttributesNode(Range range) : base(range) { } }
    public sealed class Expr : NodeBase { public Expr(Range range) : base(range) { } }
    public sealed class ExceptionDefnNode : NodeBase { public ExceptionDefnNode(Range range) : base(range) { } }
    public sealed class ExternBindingNode : NodeBase { public ExternBindingNode(Range range) : base(range) { } }
    public sealed class BindingNode : NodeBase { public BindingNode(Range range) : base(range) { } }
    public sealed class ModuleAbbrevNode : NodeBase { public ModuleAbbrevNode(Range range) : base(range) { } }
    public sealed class NestedModuleNode : NodeBase { public NestedModuleNode(Range range) : base(range) { } }
    public sealed class TypeDefn : NodeBase { public TypeDefn(Range range) : base(range) { } }
    public sealed class ValNode : NodeBase { public ValNode(Range range) : base(range) { } }

    /// <summary>
    /// One declaration of a module: a union of eleven cases, Tag 0 to 10 in declared order.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class ModuleDecl
    {
      /// <summary>
      /// Each case constructor passes its own number, and Tag exposes it so callers can switch on
      /// an int instead of testing types.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// Internal, so only this assembly can add a case; no check here ties the tag to the range 0
      /// to 10.
      /// </summary>
      [DebuggerNonUserCode]
      internal ModuleDecl(int _tag) =>
        this._tag = _tag;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag => _tag;

      /// <summary>
      /// Every case constructor is internal, so code outside the assembly builds cases only through
      /// these factories. The number in each attribute must equal the tag that case passes to its
      /// base: 0 here for OpenList.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      public static ModuleDecl NewOpenList(OpenListNode item) => new OpenList(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      public static ModuleDecl NewHashDirectiveList(HashDirectiveListNode item) => new HashDirectiveList(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      public static ModuleDecl NewAttributes(ModuleDeclAttributesNode item) => new Attributes(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      public static ModuleDecl NewDeclExpr(Expr item) => new DeclExpr(item);

      /// <summary>
      /// Inside ModuleDecl the name Exception means the nested case, not System.Exception, so this
      /// returns a ModuleDecl.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      public static ModuleDecl NewException(ExceptionDefnNode item) => new Exception(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
      public static ModuleDecl NewExternBinding(ExternBindingNode item) => new ExternBinding(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
      public static ModuleDecl NewTopLevelBinding(BindingNode item) => new TopLevelBinding(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
      public static ModuleDecl NewModuleAbbrev(ModuleAbbrevNode item) => new ModuleAbbrev(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
      public static ModuleDecl NewNestedModule(NestedModuleNode item) => new NestedModule(item);

      /// <summary>
      /// The parameter is fully qualified because the nested case TypeDefn hides the node type
      /// SyntaxOak.TypeDefn here; new TypeDefn builds the case.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
      public static ModuleDecl NewTypeDefn(Fantomas.Core.SyntaxOak.TypeDefn item) => new TypeDefn(item);

      [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
      public static ModuleDecl NewVal(ValNode item) => new Val(item);

      /// <summary>
      /// The debugger shows this text for a value. It formats with "%+0.8A" while ToString uses
      /// "%+A", so the two texts can differ.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() =>
        ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ModuleDecl, string>, Unit, string, string, ModuleDecl>("%+0.8A")).Invoke(this);

      public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ModuleDecl, string>, Unit, string, string, ModuleDecl>("%+A")).Invoke(this);

      /// <summary>
      /// The debug proxy, not the hidden field, is what the debugger lists for this case.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(OpenListDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class OpenList : ModuleDecl
      {
        /// <summary>
        /// Hidden from the debugger; Item exposes the same value and carries the field mapping.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly OpenListNode item;

        internal OpenList(OpenListNode item)
        : base(0) =>
          this.item = item;

        /// <summary>
        /// The first number is the case tag and must match base(0) above; the second is the field's
        /// position within the case.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public OpenListNode Item => item;
      }

      [Serializable]
      [DebuggerTypeProxy(typeof(HashDirectiveListDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class HashDirectiveList : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly HashDirectiveListNode item;

        internal HashDirectiveList(HashDirectiveListNode item)
        : base(1) =>
          this.item = item;

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public HashDirectiveListNode Item => item;
      }

      [Serializable]
      [DebuggerTypeProxy(typeof(AttributesDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class Attributes : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ModuleDeclAttributesNode item;

        internal Attributes(ModuleDeclAttributesNode item)
        : base(2) =>
          this.item = item;

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public ModuleDeclAttributesNode Item => item;
      }

      [Serializable]
      [DebuggerTypeProxy(typeof(DeclExprDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class DeclExpr : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Expr item;

        internal DeclExpr(Expr item)
        : base(3) =>
          this.item = item;

        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        public Expr Item => item;
      }

      [Serializable]
      [DebuggerTypeProxy(typeof(ExceptionDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public partial class Exception
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ExceptionDefnNode item;
      }

      internal partial class ValDebugProxy
      {
        /// <summary>
        /// The debugger creates this from the Val case it displays.
        /// </summary>
        public ValDebugProxy(Val obj) =>
          _obj = obj;

        /// <summary>
        /// Reads the case's internal field directly; 10 matches the tag in NewVal's mapping.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
        public ValNode Item => _obj.item;
      }
    }
  }
}
