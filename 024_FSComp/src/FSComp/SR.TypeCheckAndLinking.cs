/*
 * Builds message tuples lazily from stored RichText values. Each nested class is an F# function
 * value that reads one to three stored RichText values (FirstArg, SecondArg, ThirdArg) and waits
 * to be applied to a converter from RichText to string. Its Invoke runs that converter over the
 * stored values in field order. It then passes the resulting strings to a static SR method and
 * returns that method's int and RichText pair unchanged. Instances keep their values in their own
 * fields and Invoke caches nothing, so every call re-runs the converter and the SR method.
 */
using System;
using Microsoft.FSharp.Core;

namespace FSComp
{
    internal partial class SR
    {
        internal sealed partial class UndefinedItemRefMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            /// <summary>
            /// Applies the supplied converter three times, to FirstArg, SecondArg and ThirdArg in
            /// that left-to-right order, and passes the three strings to
            /// tastUndefinedItemRefModuleNamespaceType. The tuple that method returns is handed
            /// back as is. A null converter makes the first rich.Invoke throw
            /// NullReferenceException before any string is produced.
            /// </summary>
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return tastUndefinedItemRefModuleNamespaceType(rich.Invoke(FirstArg), rich.Invoke(SecondArg), rich.Invoke(ThirdArg));
            }
        }
        /// <summary>
        /// Holds one RichText and produces the tuple only once a converter is supplied. The same
        /// instance can therefore be rendered with different converters, and each call yields a
        /// fresh result.
        /// </summary>
        [Serializable]
        internal sealed class ParameterInferredByrefMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            /// <summary>
            /// Public and writable, so a value assigned here after construction is the one the next
            /// Invoke converts.
            /// </summary>
            public Fantomas.FCS.Text.RichText FirstArg;
            /// <summary>
            /// Internal, so only code in this assembly can create the closure. The argument is
            /// stored without checks, and a null is handed to the converter exactly as it is.
            /// </summary>
            internal ParameterInferredByrefMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // Example: if rich maps FirstArg to "x", the result is exactly
                // tcParameterInferredByref("x"). The converter's string is neither altered nor
                // kept between calls.
                return tcParameterInferredByref(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Same one-argument shape as ParameterInferredByrefMessage; only the SR method at the end
        /// of Invoke differs.
        /// </summary>
        [Serializable]
        internal sealed class NonUniformMemberUseMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal NonUniformMemberUseMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // The converter output goes straight in. Any exception thrown by rich or by
                // tcNonUniformMemberUse propagates to whoever invoked the closure.
                return tcNonUniformMemberUse(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure whose Invoke ends in tcAttribArgsDiffer. Creating it converts
        /// nothing, so the cost is paid only when the closure is applied.
        /// </summary>
        [Serializable]
        internal sealed class AttribArgsDifferMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal AttribArgsDifferMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return tcAttribArgsDiffer(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Stores a single RichText for tcCannotCallAbstractBaseMember. The constructor only
        /// assigns the field, and conversion waits until Invoke.
        /// </summary>
        [Serializable]
        internal sealed class CannotCallAbstractBaseMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            internal CannotCallAbstractBaseMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return tcCannotCallAbstractBaseMember(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two-argument closure. The constructor's parameter order fixes which value becomes the
        /// first string and which the second in the call Invoke makes.
        /// </summary>
        [Serializable]
        internal sealed class FieldOffsetInvalidMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;

            internal FieldOffsetInvalidMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // C# evaluates these arguments left to right, so rich sees FirstArg before
                // SecondArg. With FirstArg a and SecondArg b mapped to "x" and "y", the call is
                // ilFieldDoesNotHaveValidOffsetForStructureLayout("x", "y"). Swapping the
                // constructor arguments swaps the strings.
                return ilFieldDoesNotHaveValidOffsetForStructureLayout(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// One-argument closure rendered through activePatternIdentIsNotFunctionTyped when applied.
        /// </summary>
        [Serializable]
        internal sealed class ActivePatternNotFunctionMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal ActivePatternNotFunctionMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return activePatternIdentIsNotFunctionTyped(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Keeps one RichText until a converter arrives, then hands the converted string to
        /// activePatternChoiceHasFreeTypars.
        /// </summary>
        [Serializable]
        internal sealed class ActivePatternFreeTyparsMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal ActivePatternFreeTyparsMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return activePatternChoiceHasFreeTypars(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two stored values, converted in field order and passed in the same positions to
        /// tcUnionCaseNameConflictsWithGeneratedType.
        /// </summary>
        [Serializable]
        internal sealed class UnionCaseNameConflictMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;

            internal UnionCaseNameConflictMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // If rich throws on FirstArg, SecondArg is never converted and
                // tcUnionCaseNameConflictsWithGeneratedType is never reached.
                return tcUnionCaseNameConflictsWithGeneratedType(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// One-argument closure whose single converted string is the only input to
        /// buildExpectedSigdataFile.
        /// </summary>
        [Serializable]
        internal sealed class ExpectedSigdataFileMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal ExpectedSigdataFileMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return buildExpectedSigdataFile(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two stored values. FirstArg is converted first and becomes the first argument of
        /// buildExpectedFileAlongSideFSharpCore; SecondArg becomes the second.
        /// </summary>
        [Serializable]
        internal sealed class ExpectedFileAlongsideCoreMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;

            internal ExpectedFileAlongsideCoreMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return buildExpectedFileAlongSideFSharpCore(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// Two-argument closure for buildUnexpectedFileNameCharacter. Neither field is checked for
        /// null here, so what rich does with a null decides the outcome.
        /// </summary>
        [Serializable]
        internal sealed class UnexpectedFileNameCharacterMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;

            internal UnexpectedFileNameCharacterMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // Example: values mapped to "p" and "q" yield
                // buildUnexpectedFileNameCharacter("p", "q"). The converter runs twice per call.
                return buildUnexpectedFileNameCharacter(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// One-argument closure ending in tcEnumTypeCannotBeEnumerated. Its field stays public and
        /// mutable, like those of its siblings.
        /// </summary>
        [Serializable]
        internal sealed class EnumTypeNotEnumerableMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal EnumTypeNotEnumerableMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return tcEnumTypeCannotBeEnumerated(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Stores one RichText and renders it through tcTypeTestLosesMeasures on each Invoke.
        /// </summary>
        [Serializable]
        internal sealed class TypeTestLosesMeasuresMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal TypeTestLosesMeasuresMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return tcTypeTestLosesMeasures(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure whose converted string goes to lexInvalidUnicodeLiteral. Applying
        /// it twice converts the value twice.
        /// </summary>
        [Serializable]
        internal sealed class InvalidUnicodeLiteralMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal InvalidUnicodeLiteralMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return lexInvalidUnicodeLiteral(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Three-argument closure. The constructor parameters map one to one onto FirstArg,
        /// SecondArg and ThirdArg, and each keeps that position in the call to
        /// tcCallerInfoWrongType.
        /// </summary>
        [Serializable]
        internal sealed class CallerInfoWrongTypeMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;

            public Fantomas.FCS.Text.RichText ThirdArg;

            internal CallerInfoWrongTypeMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg, Fantomas.FCS.Text.RichText thirdArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
                this.ThirdArg = thirdArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // rich runs once per field, three times per Invoke. With the values mapped to "a",
                // "b" and "c", the call is tcCallerInfoWrongType("a", "b", "c"). A throw on any of
                // them stops the later conversions.
                return tcCallerInfoWrongType(rich.Invoke(FirstArg), rich.Invoke(SecondArg), rich.Invoke(ThirdArg));
            }
        }
        /// <summary>
        /// One-argument closure rendered through tcCallerInfoNotOptional.
        /// </summary>
        [Serializable]
        internal sealed class CallerInfoNotOptionalMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal CallerInfoNotOptionalMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return tcCallerInfoNotOptional(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two-argument closure for lexInvalidCharLiteralInString, converting FirstArg then
        /// SecondArg.
        /// </summary>
        [Serializable]
        internal sealed class InvalidCharLiteralInStringMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;

            internal InvalidCharLiteralInStringMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return lexInvalidCharLiteralInString(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// Holds one RichText for toolLocationHelperUnsupportedFrameworkVersion; nothing is
        /// converted until the closure is applied.
        /// </summary>
        [Serializable]
        internal sealed class UnsupportedFrameworkVersionMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal UnsupportedFrameworkVersionMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return toolLocationHelperUnsupportedFrameworkVersion(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two stored values passed, after conversion and in field order, to fscBadAssemblyVersion.
        /// </summary>
        [Serializable]
        internal sealed class BadAssemblyVersionMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            public Fantomas.FCS.Text.RichText SecondArg;
            internal BadAssemblyVersionMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscBadAssemblyVersion(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// One-argument closure ending in fscQuotationLiteralsStaticLinking.
        /// </summary>
        [Serializable]
        internal sealed class QuotationLiteralsStaticLinkingMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal QuotationLiteralsStaticLinkingMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscQuotationLiteralsStaticLinking(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure ending in fscIgnoringMixedWhenLinking.
        /// </summary>
        [Serializable]
        internal sealed class IgnoringMixedWhenLinkingMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal IgnoringMixedWhenLinkingMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscIgnoringMixedWhenLinking(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Keeps a single RichText for fscAssumeStaticLinkContainsNoDependencies and converts it on
        /// each Invoke.
        /// </summary>
        [Serializable]
        internal sealed class AssumeStaticLinkNoDependenciesMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal AssumeStaticLinkNoDependenciesMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscAssumeStaticLinkContainsNoDependencies(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure whose converted value is the sole input to
        /// fscAssemblyNotFoundInDependencySet.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyNotFoundInDependencySetMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal AssemblyNotFoundInDependencySetMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscAssemblyNotFoundInDependencySet(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure ending in fscKeyFileCouldNotBeOpened. Changing FirstArg after
        /// creation changes what later calls render.
        /// </summary>
        [Serializable]
        internal sealed class KeyFileCouldNotBeOpenedMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal KeyFileCouldNotBeOpenedMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscKeyFileCouldNotBeOpened(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two-argument closure for fscProblemWritingBinary. The first constructor argument is
        /// converted first and passed first.
        /// </summary>
        [Serializable]
        internal sealed class ProblemWritingBinaryMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            public Fantomas.FCS.Text.RichText SecondArg;
            internal ProblemWritingBinaryMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscProblemWritingBinary(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// One-argument closure rendered through fscReferenceOnCommandLine.
        /// </summary>
        [Serializable]
        internal sealed class ReferenceOnCommandLineMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal ReferenceOnCommandLineMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscReferenceOnCommandLine(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure whose converted string goes to pathIsInvalid.
        /// </summary>
        [Serializable]
        internal sealed class PathIsInvalidMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal PathIsInvalidMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return pathIsInvalid(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure ending in fscResxSourceFileDeprecated.
        /// </summary>
        [Serializable]
        internal sealed class ResxSourceFileDeprecatedMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal ResxSourceFileDeprecatedMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscResxSourceFileDeprecated(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two stored values, converted left to right and passed in that order to
        /// fscAssemblyWildcardAndDeterminism.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyWildcardDeterminismMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            public Fantomas.FCS.Text.RichText SecondArg;
            internal AssemblyWildcardDeterminismMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return fscAssemblyWildcardAndDeterminism(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// Two-argument closure for etIllegalCharactersInNamespaceName. Exchanging the constructor
        /// arguments would exchange the two strings in the call.
        /// </summary>
        [Serializable]
        internal sealed class IllegalNamespaceCharactersMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;

            public Fantomas.FCS.Text.RichText SecondArg;
            internal IllegalNamespaceCharactersMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return etIllegalCharactersInNamespaceName(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// One-argument closure ending in etNullOrEmptyMemberName. An empty or null RichText is
        /// passed to the converter without any check here.
        /// </summary>
        [Serializable]
        internal sealed class NullOrEmptyMemberNameMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal NullOrEmptyMemberNameMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return etNullOrEmptyMemberName(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// One-argument closure rendered through etNullMember.
        /// </summary>
        [Serializable]
        internal sealed class NullMemberMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            internal NullMemberMessage(Fantomas.FCS.Text.RichText firstArg)
            {
                this.FirstArg = firstArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return etNullMember(rich.Invoke(FirstArg));
            }
        }
        /// <summary>
        /// Two stored values converted in field order for etNullMemberDeclaringType.
        /// </summary>
        [Serializable]
        internal sealed class NullMemberDeclaringTypeMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            public Fantomas.FCS.Text.RichText SecondArg;

            internal NullMemberDeclaringTypeMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                return etNullMemberDeclaringType(rich.Invoke(FirstArg), rich.Invoke(SecondArg));
            }
        }
        /// <summary>
        /// Three-argument closure. FirstArg, SecondArg and ThirdArg keep their constructor
        /// positions when passed to etNullMemberDeclaringTypeDifferentFromProvidedType.
        /// </summary>
        [Serializable]
        internal sealed class NullMemberDeclaringTypeMismatchMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText, string>, Tuple<int, Fantomas.FCS.Text.RichText>>
        {
            public Fantomas.FCS.Text.RichText FirstArg;
            public Fantomas.FCS.Text.RichText SecondArg;

            public Fantomas.FCS.Text.RichText ThirdArg;

            internal NullMemberDeclaringTypeMismatchMessage(Fantomas.FCS.Text.RichText firstArg, Fantomas.FCS.Text.RichText secondArg, Fantomas.FCS.Text.RichText thirdArg)
            {
                this.FirstArg = firstArg;
                this.SecondArg = secondArg;
                this.ThirdArg = thirdArg;
            }
            public override Tuple<int, Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText, string> rich)
            {
                // The converter is applied three times, FirstArg first. Values mapped to "m", "t"
                // and "u" give etNullMemberDeclaringTypeDifferentFromProvidedType("m", "t", "u"),
                // whose tuple is returned unchanged.
                return etNullMemberDeclaringTypeDifferentFromProvidedType(rich.Invoke(FirstArg), rich.Invoke(SecondArg), rich.Invoke(ThirdArg));
            }
        }
    }
}
