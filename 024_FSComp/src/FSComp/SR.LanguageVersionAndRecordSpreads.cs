using System;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using Microsoft.FSharp.Collections;
namespace FSComp
{
  internal partial class CompilerMessages
  {
#if LEFT_OUT // these messages call SR methods that exist nowhere, and no message method builds them
        /// <summary>
        /// Deferred form of the language-version-out-of-support diagnostic: the two arguments are
        /// kept as rich text and are turned into plain strings only when a renderer is supplied, so
        /// the message is built only if something asks for it.
        /// </summary>
        [Serializable]
        internal sealed class OptsLangVersionOutOfSupportThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            /// <summary>
            /// Fields are public and mutable, so anything holding the object can replace an
            /// argument before Invoke; the message reflects the values at Invoke time, not at
            /// construction.
            /// </summary>
            public Fantomas.FCS.Text.RichText FirstText;
            public Fantomas.FCS.Text.RichText SecondText;

            /// <summary>
            /// The constructor only stores its arguments; no rendering or formatting happens until
            /// Invoke.
            /// </summary>
            [DebuggerNonUserCode]
            internal OptsLangVersionOutOfSupportThunk(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
            }

            /// <summary>
            /// The renderer is applied to each stored argument in field order, first then second,
            /// and the rendered strings are passed positionally to the SR formatter; swapping the
            /// two would swap them in the message text.
            /// </summary>
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // The result pairs the diagnostic number with the formatted message; both come
                // from the SR formatter, not from this class.
                return global::FSComp.SR.optsLangVersionOutOfSupport(rich.Invoke(this.FirstText), rich.Invoke(this.SecondText));
            }
        }
        /// <summary>
        /// Single-argument thunks like this one follow the same pattern: store one rich-text
        /// argument now, render it and format the numbered message later.
        /// </summary>
        [Serializable]
        internal sealed class OptsUnrecognizedLanguageFeatureThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal OptsUnrecognizedLanguageFeatureThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            /// <summary>
            /// The renderer is invoked once per stored argument on every call, so invoking the
            /// thunk twice renders the arguments twice and builds a fresh tuple each time.
            /// </summary>
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.optsUnrecognizedLanguageFeature(rich.Invoke(this.Text));
            }
        }
        [Serializable]
        internal sealed class ParsLetBangCannotBeLastInCEThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal ParsLetBangCannotBeLastInCEThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.parsLetBangCannotBeLastInCE(rich.Invoke(this.Text));
            }
        }
        [Serializable]
        internal sealed class IlCustomAttrInvalidArrayElemTypeThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal IlCustomAttrInvalidArrayElemTypeThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.ilCustomAttrInvalidArrayElemType(rich.Invoke(this.Text));
            }
        }
        /// <summary>
        /// Two-argument thunk for an attribute present in an implementation but absent from its
        /// signature; the first and second fields map, in that order, to the first and second
        /// parameters of the SR formatter.
        /// </summary>
        [Serializable]
        internal sealed class ImplAttributeMissingFromSignatureThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstText;
            public Fantomas.FCS.Text.RichText SecondText;

            [DebuggerNonUserCode]
            internal ImplAttributeMissingFromSignatureThunk(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.implAttributeMissingFromSignature(rich.Invoke(this.FirstText), rich.Invoke(this.SecondText));
            }
        }
        /// <summary>
        /// Two-argument thunk for a namespace and a type sharing one name inside an assembly;
        /// argument order is kept from construction through formatting.
        /// </summary>
        [Serializable]
        internal sealed class TastNamespaceAndTypeWithSameNameInAssemblyThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstText;
            public Fantomas.FCS.Text.RichText SecondText;

            [DebuggerNonUserCode]
            internal TastNamespaceAndTypeWithSameNameInAssemblyThunk(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tastNamespaceAndTypeWithSameNameInAssembly(rich.Invoke(this.FirstText), rich.Invoke(this.SecondText));
            }
        }
        [Serializable]
        internal sealed class TcRecursiveInlineNotAllowedThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal TcRecursiveInlineNotAllowedThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcRecursiveInlineNotAllowed(rich.Invoke(this.Text));
            }
        }
        [Serializable]
        internal sealed class TcGenericAttributesNotSupportedThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal TcGenericAttributesNotSupportedThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcGenericAttributesNotSupported(rich.Invoke(this.Text));
            }
        }
#endif
        /// <summary>
        /// Record type definition case where a spread field shadows an explicitly declared field;
        /// it takes two arguments, whereas the record expression variant below takes one.
        /// </summary>
        [Serializable]
        internal sealed class TcRecordTypeDefinitionSpreadFieldShadowsExplicitFieldThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstText;
            public Fantomas.FCS.Text.RichText SecondText;

            [DebuggerNonUserCode]
            internal TcRecordTypeDefinitionSpreadFieldShadowsExplicitFieldThunk(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcRecordTypeDefinitionSpreadFieldShadowsExplicitField(rich.Invoke(this.FirstText), rich.Invoke(this.SecondText));
            }
        }
        /// <summary>
        /// Record expression counterpart of the shadowing diagnostic above, built from a single
        /// argument.
        /// </summary>
        [Serializable]
        internal sealed class TcRecordExprSpreadFieldShadowsExplicitFieldThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal TcRecordExprSpreadFieldShadowsExplicitFieldThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcRecordExprSpreadFieldShadowsExplicitField(rich.Invoke(this.Text));
            }
        }
        /// <summary>
        /// Two-argument thunk for one spread field in a record type definition shadowing another
        /// spread field.
        /// </summary>
        [Serializable]
        internal sealed class TcRecordTypeDefinitionSpreadFieldShadowsSpreadFieldThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstText;
            public Fantomas.FCS.Text.RichText SecondText;

            [DebuggerNonUserCode]
            internal TcRecordTypeDefinitionSpreadFieldShadowsSpreadFieldThunk(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcRecordTypeDefinitionSpreadFieldShadowsSpreadField(rich.Invoke(this.FirstText), rich.Invoke(this.SecondText));
            }
        }
        [Serializable]
        internal sealed class TcRecordExplicitFieldShadowsSpreadFieldThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal TcRecordExplicitFieldShadowsSpreadFieldThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcRecordExplicitFieldShadowsSpreadField(rich.Invoke(this.Text));
            }
        }
        /// <summary>
        /// Record expression variant of spread-over-spread shadowing, with one argument.
        /// </summary>
        [Serializable]
        internal sealed class TcRecordExprSpreadFieldShadowsSpreadFieldThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal TcRecordExprSpreadFieldShadowsSpreadFieldThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcRecordExprSpreadFieldShadowsSpreadField(rich.Invoke(this.Text));
            }
        }
        [Serializable]
        internal sealed class XmlDocIncludeErrorThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal XmlDocIncludeErrorThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.xmlDocIncludeError(rich.Invoke(this.Text));
            }
        }
        /// <summary>
        /// The only three-argument thunk here; the renderer is applied to first, second and third
        /// in that order, and each rendered string goes to the matching parameter of the second XML
        /// doc include formatter.
        /// </summary>
        [Serializable]
        internal sealed class XmlDocIncludeError2Thunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstText;
            public Fantomas.FCS.Text.RichText SecondText;
            public Fantomas.FCS.Text.RichText ThirdText;

            [DebuggerNonUserCode]
            internal XmlDocIncludeError2Thunk(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText, Fantomas.FCS.Text.RichText thirdText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
                this.ThirdText = thirdText;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // Arguments are evaluated left to right, so the renderer sees the three texts in
                // field order; a renderer with side effects observes that order.
                return global::FSComp.SR.xmlDocIncludeError2(rich.Invoke(this.FirstText), rich.Invoke(this.SecondText), rich.Invoke(this.ThirdText));
            }
        }
        /// <summary>
        /// Runtime async diagnostic for a suspension point reached outside a runtime-async context;
        /// it carries one argument.
        /// </summary>
        [Serializable]
        internal sealed class IlRuntimeAsyncSuspensionOutsideRuntimeAsyncThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal IlRuntimeAsyncSuspensionOutsideRuntimeAsyncThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.ilRuntimeAsyncSuspensionOutsideRuntimeAsync(rich.Invoke(this.Text));
            }
        }
        /// <summary>
        /// Runtime async diagnostic for a local read after a suspension point; it carries one
        /// argument.
        /// </summary>
        [Serializable]
        internal sealed class IlRuntimeAsyncLocalUsedAfterSuspensionThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal IlRuntimeAsyncLocalUsedAfterSuspensionThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.ilRuntimeAsyncLocalUsedAfterSuspension(rich.Invoke(this.Text));
            }
        }
        /// <summary>
        /// Thunk for a method call that needs named arguments; the single stored text is rendered
        /// and passed to the formatter.
        /// </summary>
        [Serializable]
        internal sealed class TcMethodRequiresNamedArgumentsThunk : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText Text;

            [DebuggerNonUserCode]
            internal TcMethodRequiresNamedArgumentsThunk(Fantomas.FCS.Text.RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return global::FSComp.SR.tcMethodRequiresNamedArguments(rich.Invoke(this.Text));
            }
        }
    }
}
