using Fantomas.FCS.Text;
using Microsoft.FSharp.Core;

namespace FSComp
{
    using System;

    internal partial class CompilerMessages
    {
        /// <summary>
        /// Each nested class here is a closure over rich-text arguments: nothing is rendered until
        /// Invoke receives the renderer, so the same captured text can be turned into plain text
        /// with whatever renderer the caller supplies at that moment.
        /// </summary>
        [Serializable]
        internal sealed class InitOnlyPropertySetError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            /// <summary>
            /// Kept as rich text rather than a string so that rendering stays under the caller's
            /// control; the constructor stores it as given without any check, so a null here
            /// reaches the renderer unchanged.
            /// </summary>
            public RichText Text;
            internal InitOnlyPropertySetError(RichText text)
            {
                this.Text = text;
            }
            /// <summary>
            /// The renderer is applied to the captured text on every call and nothing is cached, so
            /// invoking twice renders twice and yields a freshly built result each time.
            /// </summary>
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // The rendered plain text becomes the only argument of the message; the returned
                // pair carries the error number with the finished text.
                return FSComp.SR.tcInitOnlyPropertyCannotBeSet1(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class SetterForInitOnlyPropertyError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal SetterForInitOnlyPropertyError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcSetterForInitOnlyPropertyCannotBeCalled1(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class EventStaticError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal EventStaticError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcEventIsStatic(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class EventNotStaticError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal EventNotStaticError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcEventIsNotStatic(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class NamedArgumentMismatchError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal NamedArgumentMismatchError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcNamedArgumentDidNotMatch(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class InvalidActivePatternNameError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal InvalidActivePatternNameError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcInvalidActivePatternName(rich.Invoke(Text));
            }
        }

#if LEFT_OUT // these messages call SR methods that exist nowhere, and no message method builds them
        [Serializable]
        internal sealed class OverrideArityMismatchError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal OverrideArityMismatchError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcOverrideArityMismatch(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class AbstractPropertyMissingAccessorError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal AbstractPropertyMissingAccessorError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcAbstractPropertyMissingGetOrSet(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class NewMemberHidesAbstractError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal NewMemberHidesAbstractError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcNewMemberHidesAbstractMember(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class NewMemberHidesAbstractSuffixError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal NewMemberHidesAbstractSuffixError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcNewMemberHidesAbstractMemberWithSuffix(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class TypeIsNotInterfaceError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal TypeIsNotInterfaceError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcTypeIsNotInterfaceType1(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class ModuleRequiresQualifiedAccessError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal ModuleRequiresQualifiedAccessError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcModuleRequiresQualifiedAccess(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OpenPartiallyQualifiedPathError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal OpenPartiallyQualifiedPathError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcOpenUsedWithPartiallyQualifiedPath(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class MemberLocalClassNameClashError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal MemberLocalClassNameClashError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcMemberAndLocalClassBindingHaveSameName(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class ExplicitStructuralEquatableError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal ExplicitStructuralEquatableError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcImplementsIStructuralEquatableExplicitly(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class ExplicitEquatableError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal ExplicitEquatableError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcImplementsIEquatableExplicitly(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class ExtensionTypeParametersMismatchError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal ExtensionTypeParametersMismatchError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcDeclaredTypeParametersForExtensionDoNotMatchOriginal(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class ModuleAbbreviationNamespaceError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal ModuleAbbreviationNamespaceError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcModuleAbbreviationForNamespace(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// The three fields map positionally onto the three arguments of the message: swapping any
        /// two constructor arguments still compiles, because all are RichText, but fills the wrong
        /// slots of the finished text.
        /// </summary>
        [Serializable]
        internal sealed class TypeUsedInInvalidWayError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText FirstText;
            /// <summary>
            /// Second argument of the message; see the ordering rule on the class.
            /// </summary>
            public RichText SecondText;
            public RichText ThirdText;

            internal TypeUsedInInvalidWayError(RichText firstText, RichText secondText, RichText thirdText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
                this.ThirdText = thirdText;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // All three arguments are rendered with the same renderer, left to right, before
                // the message function runs; a renderer that throws stops the build at that
                // argument and no message is produced.
                return FSComp.SR.tcTypeUsedInInvalidWay(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
            }
        }

        [Serializable]
        internal sealed class MemberUsedInInvalidWayError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText FirstText;
            public RichText SecondText;
            public RichText ThirdText;

            internal MemberUsedInInvalidWayError(RichText firstText, RichText secondText, RichText thirdText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
                this.ThirdText = thirdText;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // Same positional rule as the type case: first, second and third rendered text go
                // to the first, second and third parameter of the member message in that order.
                return FSComp.SR.tcMemberUsedInInvalidWay(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
            }
        }

        /// <summary>
        /// Two captured texts map positionally onto the two arguments of the ignored auto-open
        /// message.
        /// </summary>
        [Serializable]
        internal sealed class AttributeAutoOpenIgnoredError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText FirstText;
            public RichText SecondText;

            internal AttributeAutoOpenIgnoredError(RichText firstText, RichText secondText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.tcAttributeAutoOpenWasIgnored(rich.Invoke(FirstText), rich.Invoke(SecondText));
            }
        }

        [Serializable]
        internal sealed class IlUndefinedValueError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal IlUndefinedValueError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.ilUndefinedValue(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class IlLabelNotFoundError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal IlLabelNotFoundError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.ilLabelNotFound(rich.Invoke(Text));
            }
        }
#endif

        /// <summary>
        /// Unlike most builders in this file, this one produces a bare string rather than a
        /// numbered error pair, so its result cannot be reported through a path that expects the
        /// error number.
        /// </summary>
        [Serializable]
        internal sealed class IlDynamicInvocationError : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal IlDynamicInvocationError(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.ilDynamicInvocationNotSupported(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class IlAddressOfValueInvalidError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal IlAddressOfValueInvalidError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.ilAddressOfValueHereIsInvalid(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class IlStaticMethodNotLambdaError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal IlStaticMethodNotLambdaError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.ilStaticMethodIsNotLambda(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Three rich-text arguments are kept in order and handed positionally to the unknown
        /// package manager message.
        /// </summary>
        [Serializable]
        internal sealed class PackageManagerUnknownError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText FirstText;
            public RichText SecondText;
            public RichText ThirdText;

            internal PackageManagerUnknownError(RichText firstText, RichText secondText, RichText thirdText)
            {
                this.FirstText = firstText;
                this.SecondText = secondText;
                this.ThirdText = thirdText;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.packageManagerUnknown(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
            }
        }

        [Serializable]
        internal sealed class PackageManagerError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;
            internal PackageManagerError(RichText text)
            {
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.packageManagerError(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// The code page is stored as a plain int and passed through unrendered; only the text
        /// argument goes through the renderer, so a code page of zero or a negative value reaches
        /// the message as given.
        /// </summary>
        [Serializable]
        internal sealed class OptsCodePageProblemError : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public int CodePage;
            public RichText Text;
            internal OptsCodePageProblemError(int codePage, RichText text)
            {
                this.CodePage = codePage;
                this.Text = text;
            }
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // Argument order is code page first, then rendered text, matching the message
                // function's parameter order.
                return FSComp.SR.optsProblemWithCodepage(CodePage, rich.Invoke(Text));
            }
        }

        /// <summary>
        /// The option-help builders from here on return plain strings rather than numbered pairs,
        /// since they produce help text for a flag, not a diagnostic.
        /// </summary>
        [Serializable]
        internal sealed class OptsDelaySignFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsDelaySignFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsDelaySign(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OptsPublicSignFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsPublicSignFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsPublicSign(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OptsCompressMetadataFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsCompressMetadataFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsCompressMetadata(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OptsEmbedAllSourceFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsEmbedAllSourceFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsEmbedAllSource(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OptsDebugPmFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsDebugPmFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsDebugPM(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OptsDebugFormatFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsDebugFormatFlag(RichText text)
            {
                this.Text = text;
            }
            /// <summary>
            /// This builder formats directly instead of delegating to a named message function: the
            /// rendered text becomes the single argument {0} of the "optsDebug" entry, and the
            /// literal pattern is the text used with that resource name.
            /// </summary>
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                // Rendered before the argument array is built, so a throwing renderer leaves
                // FormatMessage uncalled.
                string message = rich.Invoke(Text);
                // The array holds exactly one element because the pattern refers only to {0};
                // adding a placeholder to the pattern without adding an element here would make
                // formatting fail for the missing argument.
                object[] arguments = new Object[]{message};
                return FSComp.SR.FormatMessage("optsDebug", ",,,{0},,,", arguments);
            }
        }

        [Serializable]
        internal sealed class OptsOptimizeFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsOptimizeFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsOptimize(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class OptsTailcallsFlag : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;
            internal OptsTailcallsFlag(RichText text)
            {
                this.Text = text;
            }
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return FSComp.SR.optsTailcalls(rich.Invoke(Text));
            }
        }

    }
}
