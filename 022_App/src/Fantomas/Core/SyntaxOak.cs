/*
 * Models the module-level declaration kinds of the syntax tree as subclasses of the F# union
 * ModuleDecl, each wrapping one node in a read-only field exposed as Item. Each case constructor
 * passes a fixed integer to the base constructor, and the same integer appears as the case number
 * in CompilationMapping on that case's Item, so the two must stay in step (Exception is 4, Val is
 * 10). Beside each case sits a debug proxy class that the debugger can show instead of the case
 * object, exposing only the wrapped node through its own Item.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Fantomas.Core
{
  public static partial class SyntaxOak
  {
    public abstract partial class ModuleDecl
    {
      /// <summary>
      /// Debugger view of an OpenList value: rather than the raw object, the debugger shows a
      /// single Item property that reads the case's item field.
      /// </summary>
      [SpecialName]
      internal class OpenListDebugProxy
      {
        /// <summary>
        /// Hidden from the debugger so the proxy's view holds only Item and not a second copy of
        /// the wrapped object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal OpenList _obj;
        /// <summary>
        /// DynamicDependency asks the trimmer to keep ModuleDecl's public and non-public fields and
        /// properties whenever this constructor is kept, since the debugger reaches them only
        /// through reflection.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public OpenListDebugProxy(OpenList obj) =>
          _obj = obj;

        /// <summary>
        /// CompilationMapping from FSharp.Core marks this as field 0 of union case 0, the same
        /// numbering the OpenList case uses, so F# reflection reads the proxy's Item like the
        /// case's own field.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public OpenListNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// Debugger view of a HashDirectiveList value; like the other proxies, it only forwards the
      /// wrapped node.
      /// </summary>
      [SpecialName]
      internal class HashDirectiveListDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal HashDirectiveList _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public HashDirectiveListDebugProxy(HashDirectiveList obj) =>
          _obj = obj;

        /// <summary>
        /// Case number 1 here must equal the number on HashDirectiveList's own Item and the value
        /// it passes to the base constructor.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public HashDirectiveListNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      [SpecialName]
      internal class AttributesDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Attributes _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public AttributesDebugProxy(Attributes obj) =>
          _obj = obj;

        /// <summary>
        /// Case number 2 pairs this proxy with the Attributes case, whose node type is
        /// ModuleDeclAttributesNode.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public ModuleDeclAttributesNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      [SpecialName]
      internal class DeclExprDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DeclExpr _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public DeclExprDebugProxy(DeclExpr obj) =>
          _obj = obj;

        /// <summary>
        /// Case number 3 pairs this proxy with DeclExpr, which wraps an Expr rather than a node
        /// type of its own.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        [DebuggerNonUserCode]
        public Expr Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      public partial class Exception : ModuleDecl
      {
        /// <summary>
        /// Inside ModuleDecl the name Exception means this case class and not System.Exception,
        /// even with System imported. The constructor is internal, so values are built only within
        /// this assembly, and base(4) records case number 4.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal Exception(ExceptionDefnNode item)
        : base(4) =>
          this.item = item;

        /// <summary>
        /// Field 0 of case 4, matching the 4 passed to the base constructor just above.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        [DebuggerNonUserCode]
        public ExceptionDefnNode Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      [SpecialName]
      internal class ExceptionDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Exception _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public ExceptionDebugProxy(Exception obj) =>
          _obj = obj;

        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        [DebuggerNonUserCode]
        public ExceptionDefnNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// DebuggerTypeProxy makes the debugger show ExternBindingDebugProxy in place of this object,
      /// and DebuggerDisplay shows the string from __DebugDisplay() without quotes ("nq").
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(ExternBindingDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class ExternBinding : ModuleDecl
      {
        /// <summary>
        /// Readonly, so the wrapped node is set once in the constructor and never replaced. Hidden
        /// from the debugger because Item already shows it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ExternBindingNode item;

        /// <summary>
        /// Passes 5 to the ModuleDecl base constructor. Changing it without changing the 5 in the
        /// CompilationMapping attributes below would give the case two different numbers.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal ExternBinding(ExternBindingNode item)
        : base(5) =>
          this.item = item;

        /// <summary>
        /// Item only reads the field, so each read returns the same node given at construction.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
        [DebuggerNonUserCode]
        public ExternBindingNode Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      /// <summary>
      /// Forwards the ExternBinding case's item so the debugger shows one ExternBindingNode entry.
      /// </summary>
      [SpecialName]
      internal class ExternBindingDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ExternBinding _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public ExternBindingDebugProxy(ExternBinding obj) =>
          _obj = obj;

        [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
        [DebuggerNonUserCode]
        public ExternBindingNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// Case 6: a binding at module level, wrapping a BindingNode. Built the same way as
      /// ExternBinding, with a proxy and a display string for the debugger.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(TopLevelBindingDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class TopLevelBinding : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly BindingNode item;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal TopLevelBinding(BindingNode item)
        : base(6) =>
          this.item = item;

        /// <summary>
        /// Case number 6 here and in TopLevelBindingDebugProxy must match base(6) in the
        /// constructor.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
        [DebuggerNonUserCode]
        public BindingNode Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      [SpecialName]
      internal class TopLevelBindingDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TopLevelBinding _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public TopLevelBindingDebugProxy(TopLevelBinding obj) =>
          _obj = obj;

        [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
        [DebuggerNonUserCode]
        public BindingNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// Case 7 wraps a ModuleAbbrevNode; it follows the same single-field pattern as the other
      /// cases.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(ModuleAbbrevDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class ModuleAbbrev : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ModuleAbbrevNode item;

        /// <summary>
        /// Base value 7 is this case's number; each case shown uses a different one, from 0 for
        /// OpenList up to 10 for Val.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal ModuleAbbrev(ModuleAbbrevNode item)
        : base(7) =>
          this.item = item;

        [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
        [DebuggerNonUserCode]
        public ModuleAbbrevNode Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      [SpecialName]
      internal class ModuleAbbrevDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ModuleAbbrev _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public ModuleAbbrevDebugProxy(ModuleAbbrev obj) =>
          _obj = obj;

        [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
        [DebuggerNonUserCode]
        public ModuleAbbrevNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// Case 8 wraps a NestedModuleNode. The node type may itself hold further declarations, but
      /// this wrapper stores only the one reference.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(NestedModuleDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class NestedModule : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NestedModuleNode item;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal NestedModule(NestedModuleNode item)
        : base(8) =>
          this.item = item;

        /// <summary>
        /// Case number 8, matching base(8) and the NestedModuleDebugProxy attribute.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
        [DebuggerNonUserCode]
        public NestedModuleNode Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      [SpecialName]
      internal class NestedModuleDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NestedModule _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public NestedModuleDebugProxy(NestedModule obj) =>
          _obj = obj;

        [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
        [DebuggerNonUserCode]
        public NestedModuleNode Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// Inside ModuleDecl the name TypeDefn means this case class. It therefore hides the outer
      /// SyntaxOak.TypeDefn, which is why the wrapped type is written with its full name below.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(TypeDefnDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class TypeDefn : ModuleDecl
      {
        /// <summary>
        /// Fully qualified: a plain TypeDefn here would name this case class, not the
        /// SyntaxOak.TypeDefn node it wraps.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Fantomas.Core.SyntaxOak.TypeDefn item;

        /// <summary>
        /// The parameter also needs the full name, so that a SyntaxOak.TypeDefn is accepted and not
        /// another case object. Passes case number 9 to the base.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal TypeDefn(Fantomas.Core.SyntaxOak.TypeDefn item)
        : base(9) =>
          this.item = item;

        [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
        [DebuggerNonUserCode]
        public Fantomas.Core.SyntaxOak.TypeDefn Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      [SpecialName]
      internal class TypeDefnDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal TypeDefn _obj;
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        public TypeDefnDebugProxy(TypeDefn obj) =>
          _obj = obj;

        [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
        [DebuggerNonUserCode]
        public Fantomas.Core.SyntaxOak.TypeDefn Item
        {
          [DebuggerNonUserCode] get => _obj.item;
        }
      }
    
      /// <summary>
      /// Case 10 wraps a ValNode, with the same debugger proxy and display setup as the other
      /// cases.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(ValDebugProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [SpecialName]
      public class Val : ModuleDecl
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ValNode item;

        /// <summary>
        /// Passes 10 to the base constructor; the Item attribute below and ValDebugProxy must carry
        /// the same 10.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModuleDecl))]
        internal Val(ValNode item)
        : base(10) =>
          this.item = item;

        [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
        [DebuggerNonUserCode]
        public ValNode Item
        {
          [DebuggerNonUserCode] get => item;
        }
      }
    
      [SpecialName]
      internal partial class ValDebugProxy
      {
        /// <summary>
        /// Hidden so the debugger shows the proxy's view and not the wrapped Val object itself.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Val _obj;
      }
    }
  }
}
