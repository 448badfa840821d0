/*
 * Builds compiler messages whose rich-text arguments become plain strings only when a renderer is
 * supplied. FormatMessage fills a pattern with its arguments. DeferredMessage wraps a closure as
 * an F# function from a renderer to a result. Each sealed subclass captures its constructor
 * arguments in such a closure, which renders the RichText ones and passes them to one message
 * method, in order and with any int arguments unchanged. Subclasses typed with Tuple<int,
 * RichText> return that method's pair; those typed with string return text alone. SR derives from
 * CompilerMessages, so the static members here can also be reached through that name.
 */
namespace FSComp
{
    using System;
    using System.Globalization;
    using Microsoft.FSharp.Core;
    using Fantomas.FCS.Text;

    internal partial class CompilerMessages
    {
        /// <summary>
        /// Fills the message's pattern with the arguments in order. The pattern is used as it stands
        /// (it is stored coded); the key only names the message.
        /// </summary>
        internal static string FormatMessage(string key, string pattern, object[] args)
        {
            // Uses string.Format with the current culture. The pattern "Expected {0} but got {1}"
            // with args "int" and "string" gives "Expected int but got string". Numbers take the
            // current culture's format, a placeholder past the end of args throws FormatException,
            // and literal braces must be doubled.
            return string.Format(CultureInfo.CurrentCulture, pattern, args);
        }

        /// <summary>
        /// A message kept with its rich arguments until a renderer is given; Invoke renders them and
        /// formats the message through its string overload.
        /// </summary>
        [Serializable]
        internal abstract class DeferredMessage<T> : FSharpFunc<FSharpFunc<RichText, string>, T>
        {
            /// <summary>
            /// Set once in the constructor; it holds the subclass's closure over its constructor
            /// arguments, so those arguments live as long as the message.
            /// </summary>
            private readonly Func<FSharpFunc<RichText, string>, T> myFormat;

            /// <summary>
            /// Protected, so only subclasses supply the closure; nothing is rendered here, only
            /// stored.
            /// </summary>
            protected DeferredMessage(Func<FSharpFunc<RichText, string>, T> format)
            {
                myFormat = format;
            }

            /// <summary>
            /// The only place the renderer is used. Each call runs the closure again, calling rich
            /// once per RichText argument from left to right, so a message invoked twice renders
            /// its arguments twice.
            /// </summary>
            public override T Invoke(FSharpFunc<RichText, string> rich)
            {
                return myFormat(rich);
            }
        }

        /// <summary>
        /// Worked trace: with renderer r, Invoke(r) evaluates r(a0), then r(a1), and returns the
        /// pair tcOperatorRequiresIn gives for those two strings. The RichText values themselves
        /// never reach the message method.
        /// </summary>
        internal sealed class OperatorRequiresInError : DeferredMessage<Tuple<int, RichText>>
        {
            internal OperatorRequiresInError(RichText a0, RichText a1) : base(rich => tcOperatorRequiresIn(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// Three rendered arguments reach chkGetterAndSetterHaveSamePropertyType in constructor
        /// order, so callers must pass them in the order that method takes them.
        /// </summary>
        internal sealed class GetterSetterTypeMismatchError : DeferredMessage<Tuple<int, RichText>>
        {
            internal GetterSetterTypeMismatchError(RichText a0, RichText a1, RichText a2) : base(rich => chkGetterAndSetterHaveSamePropertyType(rich.Invoke(a0), rich.Invoke(a1), rich.Invoke(a2))) { }
        }

        /// <summary>
        /// Nothing is rendered when the message is built; a0 stays a RichText until Invoke.
        /// </summary>
        internal sealed class RuntimeSuppliedMethodError : DeferredMessage<Tuple<int, RichText>>
        {
            internal RuntimeSuppliedMethodError(RichText a0) : base(rich => tcRuntimeSuppliedMethodCannotBeUsedInUserCode(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// a0 and a1 keep their positions in the call, so swapping them at construction swaps them
        /// in the message.
        /// </summary>
        internal sealed class UnionCaseFieldNameError : DeferredMessage<Tuple<int, RichText>>
        {
            internal UnionCaseFieldNameError(RichText a0, RichText a1) : base(rich => tcUnionCaseConstructorDoesNotHaveFieldWithGivenName(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// Same two-argument shape as UnionCaseFieldNameError; only the message method differs, so
        /// the class type alone tells the two apart.
        /// </summary>
        internal sealed class ExceptionFieldNameError : DeferredMessage<Tuple<int, RichText>>
        {
            internal ExceptionFieldNameError(RichText a0, RichText a1) : base(rich => tcExceptionConstructorDoesNotHaveFieldWithGivenName(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// One argument only, so each Invoke calls the renderer once.
        /// </summary>
        internal sealed class ConstructorFieldNameError : DeferredMessage<Tuple<int, RichText>>
        {
            internal ConstructorFieldNameError(RichText a0) : base(rich => tcConstructorDoesNotHaveFieldWithGivenName(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The int half of the result comes from tcUnionCaseFieldCannotBeUsedMoreThanOnce, not from
        /// anything stored in this class.
        /// </summary>
        internal sealed class UnionCaseFieldDuplicateError : DeferredMessage<Tuple<int, RichText>>
        {
            internal UnionCaseFieldDuplicateError(RichText a0) : base(rich => tcUnionCaseFieldCannotBeUsedMoreThanOnce(rich.Invoke(a0))) { }
        }

        internal sealed class FieldNameDuplicateError : DeferredMessage<Tuple<int, RichText>>
        {
            internal FieldNameDuplicateError(RichText a0) : base(rich => tcFieldNameIsUsedModeThanOnce(rich.Invoke(a0))) { }
        }

        internal sealed class AnonymousFieldNameConflictError : DeferredMessage<Tuple<int, RichText>>
        {
            internal AnonymousFieldNameConflictError(RichText a0) : base(rich => tcFieldNameConflictsWithGeneratedNameForAnonymousField(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// A renderer that throws makes Invoke throw before abImplicitHeapAllocation runs.
        /// </summary>
        internal sealed class ImplicitHeapAllocationError : DeferredMessage<Tuple<int, RichText>>
        {
            internal ImplicitHeapAllocationError(RichText a0) : base(rich => abImplicitHeapAllocation(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The rendered text is passed on as the renderer returns it; no null or empty check sits
        /// between the renderer and pplexUnexpectedChar.
        /// </summary>
        internal sealed class UnexpectedCharError : DeferredMessage<Tuple<int, RichText>>
        {
            internal UnexpectedCharError(RichText a0) : base(rich => pplexUnexpectedChar(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The token arrives as rich text, so how it reads in the final message is up to the
        /// renderer.
        /// </summary>
        internal sealed class UnexpectedTokenError : DeferredMessage<Tuple<int, RichText>>
        {
            internal UnexpectedTokenError(RichText a0) : base(rich => ppparsUnexpectedToken(rich.Invoke(a0))) { }
        }

        internal sealed class MissingTokenError : DeferredMessage<Tuple<int, RichText>>
        {
            internal MissingTokenError(RichText a0) : base(rich => ppparsMissingToken(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// a0 is an int and passes unchanged; only a1 and a2 go through the renderer, so
        /// pickleMissingDefinition receives (a0, r(a1), r(a2)).
        /// </summary>
        internal sealed class MissingDefinitionError : DeferredMessage<Tuple<int, RichText>>
        {
            internal MissingDefinitionError(int a0, RichText a1, RichText a2) : base(rich => pickleMissingDefinition(a0, rich.Invoke(a1), rich.Invoke(a2))) { }
        }

        internal sealed class NotGenericEnoughScopeError : DeferredMessage<Tuple<int, RichText>>
        {
            internal NotGenericEnoughScopeError(RichText a0) : base(rich => checkNotSufficientlyGenericBecauseOfScope(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// Only a0 is rendered; the counts a1 and a2 pass straight through.
        /// </summary>
        internal sealed class RaiseFamilyArgumentCountError : DeferredMessage<Tuple<int, RichText>>
        {
            internal RaiseFamilyArgumentCountError(RichText a0, int a1, int a2) : base(rich => checkRaiseFamilyFunctionArgumentCount(rich.Invoke(a0), a1, a2)) { }
        }

        internal sealed class LowercaseLiteralPatternError : DeferredMessage<Tuple<int, RichText>>
        {
            internal LowercaseLiteralPatternError(RichText a0) : base(rich => checkLowercaseLiteralBindingInPattern(rich.Invoke(a0))) { }
        }

        internal sealed class InvalidProvidedLiteralError : DeferredMessage<Tuple<int, RichText>>
        {
            internal InvalidProvidedLiteralError(RichText a0) : base(rich => infosInvalidProvidedLiteralValue(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// a0 is rendered before a1, so a renderer with side effects sees them in that order.
        /// </summary>
        internal sealed class ErasedTypeInGenerationError : DeferredMessage<Tuple<int, RichText>>
        {
            internal ErasedTypeInGenerationError(RichText a0, RichText a1) : base(rich => etErasedTypeUsedInGeneration(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// Rendered again on each Invoke rather than kept from an earlier call.
        /// </summary>
        internal sealed class UnfinishedExpressionError : DeferredMessage<Tuple<int, RichText>>
        {
            internal UnfinishedExpressionError(RichText a0) : base(rich => parsUnfinishedExpression(rich.Invoke(a0))) { }
        }

        internal sealed class AssemblyReadProblemError : DeferredMessage<Tuple<int, RichText>>
        {
            internal AssemblyReadProblemError(RichText a0, RichText a1) : base(rich => buildProblemReadingAssembly(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// The int a1 follows the rendered a0 unchanged.
        /// </summary>
        internal sealed class MemberOperatorArgumentError : DeferredMessage<Tuple<int, RichText>>
        {
            internal MemberOperatorArgumentError(RichText a0, int a1) : base(rich => memberOperatorDefinitionWithNonTripleArgument(rich.Invoke(a0), a1)) { }
        }

        internal sealed class NullableOperatorResolutionError : DeferredMessage<Tuple<int, RichText>>
        {
            internal NullableOperatorResolutionError(RichText a0) : base(rich => cannotResolveNullableOperators(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The int a2 comes last, after two rendered arguments.
        /// </summary>
        internal sealed class IncorrectGenericInstantiationMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal IncorrectGenericInstantiationMessage(RichText a0, RichText a1, int a2) : base(rich => csIncorrectGenericInstantiation(rich.Invoke(a0), rich.Invoke(a1), a2)) { }
        }

        /// <summary>
        /// a0 is rendered, then the two ints follow as given.
        /// </summary>
        internal sealed class MemberOverloadArityMismatchMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal MemberOverloadArityMismatchMessage(RichText a0, int a1, int a2) : base(rich => csMemberOverloadArityMismatch(rich.Invoke(a0), a1, a2)) { }
        }

        /// <summary>
        /// The int a2 is passed as given after the rendered a0 and a1.
        /// </summary>
        internal sealed class NoMemberTakesTheseArgumentsMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal NoMemberTakesTheseArgumentsMessage(RichText a0, RichText a1, int a2) : base(rich => csNoMemberTakesTheseArguments(rich.Invoke(a0), rich.Invoke(a1), a2)) { }
        }

        /// <summary>
        /// a2 and a3 are both ints and pass unchanged after the two rendered arguments.
        /// </summary>
        internal sealed class NoMemberTakesTheseArguments2Message : DeferredMessage<Tuple<int, RichText>>
        {
            internal NoMemberTakesTheseArguments2Message(RichText a0, RichText a1, int a2, int a3) : base(rich => csNoMemberTakesTheseArguments2(rich.Invoke(a0), rich.Invoke(a1), a2, a3)) { }
        }

        /// <summary>
        /// a3 is rendered again after the int a2, so the renderer runs three times per Invoke.
        /// </summary>
        internal sealed class NoMemberTakesTheseArguments3Message : DeferredMessage<Tuple<int, RichText>>
        {
            internal NoMemberTakesTheseArguments3Message(RichText a0, RichText a1, int a2, RichText a3) : base(rich => csNoMemberTakesTheseArguments3(rich.Invoke(a0), rich.Invoke(a1), a2, rich.Invoke(a3))) { }
        }

        internal sealed class MethodNotFoundMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal MethodNotFoundMessage(RichText a0) : base(rich => csMethodNotFound(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// Typed DeferredMessage&lt;string&gt;, so Invoke returns the text of csNoOverloadsFound
        /// with no int paired to it.
        /// </summary>
        internal sealed class NoOverloadsFoundMessage : DeferredMessage<string>
        {
            internal NoOverloadsFoundMessage(RichText a0) : base(rich => csNoOverloadsFound(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The singular and plural forms are separate classes taking the same one argument, so the
        /// caller chooses the form by the class it builds.
        /// </summary>
        internal sealed class NoOverloadsFoundArgumentsPrefixSingularMessage : DeferredMessage<string>
        {
            internal NoOverloadsFoundArgumentsPrefixSingularMessage(RichText a0) : base(rich => csNoOverloadsFoundArgumentsPrefixSingular(rich.Invoke(a0))) { }
        }

        internal sealed class NoOverloadsFoundArgumentsPrefixPluralMessage : DeferredMessage<string>
        {
            internal NoOverloadsFoundArgumentsPrefixPluralMessage(RichText a0) : base(rich => csNoOverloadsFoundArgumentsPrefixPlural(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The same singular and plural split, here for type parameters.
        /// </summary>
        internal sealed class NoOverloadsFoundTypeParametersPrefixSingularMessage : DeferredMessage<string>
        {
            internal NoOverloadsFoundTypeParametersPrefixSingularMessage(RichText a0) : base(rich => csNoOverloadsFoundTypeParametersPrefixSingular(rich.Invoke(a0))) { }
        }

        internal sealed class NoOverloadsFoundTypeParametersPrefixPluralMessage : DeferredMessage<string>
        {
            internal NoOverloadsFoundTypeParametersPrefixPluralMessage(RichText a0) : base(rich => csNoOverloadsFoundTypeParametersPrefixPlural(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// String-typed, like its neighbours, so the result carries no int.
        /// </summary>
        internal sealed class NoOverloadsFoundReturnTypeMessage : DeferredMessage<string>
        {
            internal NoOverloadsFoundReturnTypeMessage(RichText a0) : base(rich => csNoOverloadsFoundReturnType(rich.Invoke(a0))) { }
        }

        internal sealed class MethodIsOverloadedMessage : DeferredMessage<string>
        {
            internal MethodIsOverloadedMessage(RichText a0) : base(rich => csMethodIsOverloaded(rich.Invoke(a0))) { }
        }

        internal sealed class CandidatesMessage : DeferredMessage<string>
        {
            internal CandidatesMessage(RichText a0) : base(rich => csCandidates(rich.Invoke(a0))) { }
        }

        internal sealed class IncomparableConcretenessMessage : DeferredMessage<string>
        {
            internal IncomparableConcretenessMessage(RichText a0) : base(rich => csIncomparableConcreteness(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// Takes two rendered arguments, unlike the one-argument string-typed messages around it.
        /// </summary>
        internal sealed class ConcretenessMoreConcreteAtMessage : DeferredMessage<string>
        {
            internal ConcretenessMoreConcreteAtMessage(RichText a0, RichText a1) : base(rich => csConcretenessMoreConcreteAt(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class ConcretenessPositionsMessage : DeferredMessage<string>
        {
            internal ConcretenessPositionsMessage(RichText a0) : base(rich => csConcretenessPositions(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// One rendered argument; the renderer decides how the overload list reads.
        /// </summary>
        internal sealed class AvailableOverloadsMessage : DeferredMessage<string>
        {
            internal AvailableOverloadsMessage(RichText a0) : base(rich => csAvailableOverloads(rich.Invoke(a0))) { }
        }

        internal sealed class OverloadCandidateNamedArgumentTypeMismatchMessage : DeferredMessage<string>
        {
            internal OverloadCandidateNamedArgumentTypeMismatchMessage(RichText a0) : base(rich => csOverloadCandidateNamedArgumentTypeMismatch(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// The arguments run rendered, int, int, rendered, so each Invoke makes two renderer calls.
        /// </summary>
        internal sealed class MemberSignatureMismatchArityMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal MemberSignatureMismatchArityMessage(RichText a0, int a1, int a2, RichText a3) : base(rich => csMemberSignatureMismatchArity(rich.Invoke(a0), a1, a2, rich.Invoke(a3))) { }
        }

        internal sealed class DoCannotHaveVisibilityDeclarationsMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal DoCannotHaveVisibilityDeclarationsMessage(RichText a0) : base(rich => parsDoCannotHaveVisibilityDeclarations(rich.Invoke(a0))) { }
        }

        internal sealed class UnexpectedVisibilityDeclarationMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal UnexpectedVisibilityDeclarationMessage(RichText a0) : base(rich => parsUnexpectedVisibilityDeclaration(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// Same argument shape as MemberSignatureMismatchArityMessage, sent to the constructor
        /// variant of the message method.
        /// </summary>
        internal sealed class CtorSignatureMismatchArityMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal CtorSignatureMismatchArityMessage(RichText a0, int a1, int a2, RichText a3) : base(rich => csCtorSignatureMismatchArity(rich.Invoke(a0), a1, a2, rich.Invoke(a3))) { }
        }

        internal sealed class IgnoreAttributesOnModuleAbbreviationAlwaysPrivateMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal IgnoreAttributesOnModuleAbbreviationAlwaysPrivateMessage(RichText a0) : base(rich => parsIgnoreAttributesOnModuleAbbreviationAlwaysPrivate(rich.Invoke(a0))) { }
        }

        internal sealed class IgnoreVisibilityOnModuleAbbreviationAlwaysPrivateMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal IgnoreVisibilityOnModuleAbbreviationAlwaysPrivateMessage(RichText a0) : base(rich => parsIgnoreVisibilityOnModuleAbbreviationAlwaysPrivate(rich.Invoke(a0))) { }
        }

        /// <summary>
        /// Same shape again; only the message method differs.
        /// </summary>
        internal sealed class CtorSignatureMismatchArityPropMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal CtorSignatureMismatchArityPropMessage(RichText a0, int a1, int a2, RichText a3) : base(rich => csCtorSignatureMismatchArityProp(rich.Invoke(a0), a1, a2, rich.Invoke(a3))) { }
        }

        internal sealed class MemberSignatureMismatchArityTypeMessage : DeferredMessage<Tuple<int, RichText>>
        {
            internal MemberSignatureMismatchArityTypeMessage(RichText a0, int a1, int a2, RichText a3) : base(rich => csMemberSignatureMismatchArityType(rich.Invoke(a0), a1, a2, rich.Invoke(a3))) { }
        }

        internal sealed class MemberNotAccessibleMessage : DeferredMessage<Tuple<int, RichText>>
        {
            /// <summary>
            /// Rendered and int arguments alternate: r(a0), a1, r(a2), a3.
            /// </summary>
            internal MemberNotAccessibleMessage(RichText a0, int a1, RichText a2, int a3) : base(rich => csMemberNotAccessible(rich.Invoke(a0), a1, rich.Invoke(a2), a3)) { }
        }

        /// <summary>
        /// The parameter is named text instead of a0 but is handled the same way and rendered at
        /// Invoke; the result is the option text alone.
        /// </summary>
        internal sealed class OptsDeterministicFlag : DeferredMessage<string>
        {
            internal OptsDeterministicFlag(RichText text) : base(rich => optsDeterministic(rich.Invoke(text))) { }
        }

        internal sealed class OptsRealsigFlag : DeferredMessage<string>
        {
            internal OptsRealsigFlag(RichText text) : base(rich => optsRealsig(rich.Invoke(text))) { }
        }

        internal sealed class OptsRefOnlyFlag : DeferredMessage<string>
        {
            internal OptsRefOnlyFlag(RichText text) : base(rich => optsRefOnly(rich.Invoke(text))) { }
        }

        internal sealed class OptsCrossoptimizeFlag : DeferredMessage<string>
        {
            internal OptsCrossoptimizeFlag(RichText text) : base(rich => optsCrossoptimize(rich.Invoke(text))) { }
        }

        internal sealed class OptsWarnaserrorPmFlag : DeferredMessage<string>
        {
            internal OptsWarnaserrorPmFlag(RichText text) : base(rich => optsWarnaserrorPM(rich.Invoke(text))) { }
        }

        internal sealed class OptsCheckedFlag : DeferredMessage<string>
        {
            internal OptsCheckedFlag(RichText text) : base(rich => optsChecked(rich.Invoke(text))) { }
        }

        internal sealed class OptsShortFormOfFlag : DeferredMessage<string>
        {
            internal OptsShortFormOfFlag(RichText text) : base(rich => optsShortFormOf(rich.Invoke(text))) { }
        }

        internal sealed class OptsInternalNoDescriptionFlag : DeferredMessage<string>
        {
            internal OptsInternalNoDescriptionFlag(RichText text) : base(rich => optsInternalNoDescription(rich.Invoke(text))) { }
        }

        internal sealed class OptsDcloNoDescriptionFlag : DeferredMessage<string>
        {
            internal OptsDcloNoDescriptionFlag(RichText text) : base(rich => optsDCLONoDescription(rich.Invoke(text))) { }
        }

        internal sealed class OptsDcloDeprecatedSuggestAlternativeFlag : DeferredMessage<string>
        {
            /// <summary>
            /// firstText is rendered before secondText, and they reach the message method in that
            /// order.
            /// </summary>
            internal OptsDcloDeprecatedSuggestAlternativeFlag(RichText firstText, RichText secondText) : base(rich => optsDCLODeprecatedSuggestAlternative(rich.Invoke(firstText), rich.Invoke(secondText))) { }
        }

        internal sealed class OptsDcloHtmlDocFlag : DeferredMessage<string>
        {
            internal OptsDcloHtmlDocFlag(RichText text) : base(rich => optsDCLOHtmlDoc(rich.Invoke(text))) { }
        }

        internal sealed class OptsConsoleColorsFlag : DeferredMessage<string>
        {
            internal OptsConsoleColorsFlag(RichText text) : base(rich => optsConsoleColors(rich.Invoke(text))) { }
        }

        /// <summary>
        /// Last option-text message; like the other Opts classes, its T is string.
        /// </summary>
        internal sealed class OptsUseHighEntropyVaFlag : DeferredMessage<string>
        {
            internal OptsUseHighEntropyVaFlag(RichText text) : base(rich => optsUseHighEntropyVA(rich.Invoke(text))) { }
        }

        /// <summary>
        /// The Deferred-prefixed classes below follow the same pattern, each returning its check
        /// method's pair.
        /// </summary>
        internal sealed class DeferredChkNoAddressOfAtThisPoint : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkNoAddressOfAtThisPoint(RichText a0) : base(rich => chkNoAddressOfAtThisPoint(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkNoAddressStaticFieldAtThisPoint : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkNoAddressStaticFieldAtThisPoint(RichText a0) : base(rich => chkNoAddressStaticFieldAtThisPoint(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkNoAddressFieldAtThisPoint : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkNoAddressFieldAtThisPoint(RichText a0) : base(rich => chkNoAddressFieldAtThisPoint(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkAttrHasAllowMultiFalse : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkAttrHasAllowMultiFalse(RichText a0) : base(rich => chkAttrHasAllowMultiFalse(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkMemberUsedInInvalidWay : DeferredMessage<Tuple<int, RichText>>
        {
            /// <summary>
            /// Three rendered arguments, passed in constructor order.
            /// </summary>
            internal DeferredChkMemberUsedInInvalidWay(RichText a0, RichText a1, RichText a2) : base(rich => chkMemberUsedInInvalidWay(rich.Invoke(a0), rich.Invoke(a1), rich.Invoke(a2))) { }
        }

        internal sealed class DeferredChkPropertySameNameMethod : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkPropertySameNameMethod(RichText a0, RichText a1) : base(rich => chkPropertySameNameMethod(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredChkGetterSetterDoNotMatchAbstract : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkGetterSetterDoNotMatchAbstract(RichText a0, RichText a1) : base(rich => chkGetterSetterDoNotMatchAbstract(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredChkPropertySameNameIndexer : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkPropertySameNameIndexer(RichText a0, RichText a1) : base(rich => chkPropertySameNameIndexer(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// The plain, WithSuffix and Curried duplicate-method classes take the same two rendered
        /// arguments and differ only in the message method.
        /// </summary>
        internal sealed class DeferredChkDuplicateMethod : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicateMethod(RichText a0, RichText a1) : base(rich => chkDuplicateMethod(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredChkDuplicateMethodWithSuffix : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicateMethodWithSuffix(RichText a0, RichText a1) : base(rich => chkDuplicateMethodWithSuffix(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredChkDuplicateMethodCurried : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicateMethodCurried(RichText a0, RichText a1) : base(rich => chkDuplicateMethodCurried(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredChkDuplicateProperty : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicateProperty(RichText a0, RichText a1) : base(rich => chkDuplicateProperty(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredChkDuplicatePropertyWithSuffix : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicatePropertyWithSuffix(RichText a0, RichText a1) : base(rich => chkDuplicatePropertyWithSuffix(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        /// <summary>
        /// Takes one argument, unlike the two-argument duplicate-method classes above.
        /// </summary>
        internal sealed class DeferredChkDuplicateMethodInheritedType : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicateMethodInheritedType(RichText a0) : base(rich => chkDuplicateMethodInheritedType(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkDuplicateMethodInheritedTypeWithSuffix : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkDuplicateMethodInheritedTypeWithSuffix(RichText a0) : base(rich => chkDuplicateMethodInheritedTypeWithSuffix(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkMultipleGenericInterfaceInstantiations : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredChkMultipleGenericInterfaceInstantiations(RichText a0, RichText a1) : base(rich => chkMultipleGenericInterfaceInstantiations(rich.Invoke(a0), rich.Invoke(a1))) { }
        }

        internal sealed class DeferredCrefBoundVarUsedInSplice : DeferredMessage<Tuple<int, RichText>>
        {
            internal DeferredCrefBoundVarUsedInSplice(RichText a0) : base(rich => crefBoundVarUsedInSplice(rich.Invoke(a0))) { }
        }

        internal sealed class DeferredChkNoByrefAtThisPoint : DeferredMessage<Tuple<int, RichText>>
        {
            /// <summary>
            /// Building this message renders nothing; its single argument is rendered at each
            /// Invoke.
            /// </summary>
            internal DeferredChkNoByrefAtThisPoint(RichText a0) : base(rich => chkNoByrefAtThisPoint(rich.Invoke(a0))) { }
        }
    }

    /// <summary>
    /// The same class under the name the message closures call it by.
    /// </summary>
    internal class SR : CompilerMessages
    {
    }
}
