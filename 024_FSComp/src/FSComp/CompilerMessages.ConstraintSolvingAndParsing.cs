/*
 * Builds the text of compiler diagnostics for member and overload resolution failures and for
 * parsing problems, each as a static method on the partial CompilerMessages class. Most messages
 * come as an overload pair. The string overload passes a key, a placeholder pattern and the boxed
 * arguments to FormatMessage; for numbered diagnostics it also pairs that text with a fixed
 * integer code. The RichText overload hands the same arguments, in the same order, to a message
 * object, and RichMessage.numbered or RichMessage.text builds the result from it. The methods keep
 * no state and never call one another, so they can be called in any order.
 */
namespace FSComp
{
    using System;
    using Fantomas.FCS.Text;

    internal partial class CompilerMessages
    {
        /// <summary>
        /// String overload of a numbered diagnostic. The four arguments are boxed in order into an
        /// object array, so a1 and a2 become boxed ints, and placeholder {n} in the pattern lines
        /// up with arguments[n]. The result pairs code 0x1f5 (501) with a RichText built from the
        /// formatted string.
        /// </summary>
        public static Tuple<int, RichText> csMemberSignatureMismatchArity(string a0, int a1, int a2, string a3)
        {
            // Code 0x1f5 is also used by the string forms of csCtorSignatureMismatchArity and
            // csCtorSignatureMismatchArityProp. A consumer that goes by number alone cannot tell
            // these three messages apart; only the text chosen by the key differs.
            int item = 0x1f5;
            // The whole formatted string becomes one run tagged TextTag.Text, with no separate
            // tags for the names inside it. The RichText overload is the path that passes
            // caller-built RichText values on to a message object instead.
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            // The key selects the message text and the pattern carries the placeholders. Both are
            // literals, so renaming a method does not change which text it looks up.
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csMemberSignatureMismatchArity", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        /// <summary>
        /// C# picks this overload when a0 and a3 are RichText and the string one when they are
        /// strings. No code literal appears here: RichMessage.numbered produces the whole (code,
        /// text) pair from the message object alone.
        /// </summary>
        public static Tuple<int, RichText> csMemberSignatureMismatchArity(RichText a0, int a1, int a2, RichText a3)
        {
            return RichMessage.numbered(new MemberSignatureMismatchArityMessage(a0, a1, a2, a3));
        }

        /// <summary>
        /// Same shape as csMemberSignatureMismatchArity and the same code 0x1f5. In the string path
        /// the only difference is the key passed to FormatMessage.
        /// </summary>
        public static Tuple<int, RichText> csCtorSignatureMismatchArity(string a0, int a1, int a2, string a3)
        {
            int item = 0x1f5;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csCtorSignatureMismatchArity", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        /// <summary>
        /// Passes a0 to a3 to the constructor-specific message type unchanged. Swapping the two int
        /// arguments at a call site still compiles but changes the text.
        /// </summary>
        public static Tuple<int, RichText> csCtorSignatureMismatchArity(RichText a0, int a1, int a2, RichText a3)
        {
            return RichMessage.numbered(new CtorSignatureMismatchArityMessage(a0, a1, a2, a3));
        }

        /// <summary>
        /// Third method with code 0x1f5, with the same string, int, int, string layout as the two
        /// above it.
        /// </summary>
        public static Tuple<int, RichText> csCtorSignatureMismatchArityProp(string a0, int a1, int a2, string a3)
        {
            int item = 0x1f5;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csCtorSignatureMismatchArityProp", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        /// <summary>
        /// Like its siblings, this overload relies on RichMessage.numbered for the code, so it has
        /// no literal to keep in step with the 0x1f5 in the string overload above.
        /// </summary>
        public static Tuple<int, RichText> csCtorSignatureMismatchArityProp(RichText a0, int a1, int a2, RichText a3)
        {
            return RichMessage.numbered(new CtorSignatureMismatchArityPropMessage(a0, a1, a2, a3));
        }

        /// <summary>
        /// Code 0x1f6 (502), one above the three arity messages that share 0x1f5, with the same
        /// four-argument layout.
        /// </summary>
        public static Tuple<int, RichText> csMemberSignatureMismatchArityType(string a0, int a1, int a2, string a3)
        {
            int item = 0x1f6;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csMemberSignatureMismatchArityType", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        public static Tuple<int, RichText> csMemberSignatureMismatchArityType(RichText a0, int a1, int a2, RichText a3)
        {
            return RichMessage.numbered(new MemberSignatureMismatchArityTypeMessage(a0, a1, a2, a3));
        }

        /// <summary>
        /// The argument types alternate here (string, int, string, int) instead of the arity
        /// messages' string, int, int, string. The RichText overload below keeps the ints at
        /// positions 1 and 3, so both forms box the same positions. The code is 0x1f7 (503).
        /// </summary>
        public static Tuple<int, RichText> csMemberNotAccessible(string a0, int a1, string a2, int a3)
        {
            int item = 0x1f7;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csMemberNotAccessible", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        public static Tuple<int, RichText> csMemberNotAccessible(RichText a0, int a1, RichText a2, int a3)
        {
            return RichMessage.numbered(new MemberNotAccessibleMessage(a0, a1, a2, a3));
        }

        /// <summary>
        /// With three arguments, the pattern holds placeholders {0} to {2} and the array has three
        /// entries. If a placeholder were added without a matching array entry, the two would no
        /// longer line up. The code is 0x1f8 (504).
        /// </summary>
        public static Tuple<int, RichText> csIncorrectGenericInstantiation(string a0, string a1, int a2)
        {
            int item = 0x1f8;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csIncorrectGenericInstantiation", ",,,{0},,,{1},,,{2},,,", arguments)));
        }

        public static Tuple<int, RichText> csIncorrectGenericInstantiation(RichText a0, RichText a1, int a2)
        {
            return RichMessage.numbered(new IncorrectGenericInstantiationMessage(a0, a1, a2));
        }

        /// <summary>
        /// Code 0x1f9 (505). a1 and a2 are both ints, so passing them in the wrong order at a call
        /// site compiles silently.
        /// </summary>
        public static Tuple<int, RichText> csMemberOverloadArityMismatch(string a0, int a1, int a2)
        {
            int item = 0x1f9;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csMemberOverloadArityMismatch", ",,,{0},,,{1},,,{2},,,", arguments)));
        }

        public static Tuple<int, RichText> csMemberOverloadArityMismatch(RichText a0, int a1, int a2)
        {
            return RichMessage.numbered(new MemberOverloadArityMismatchMessage(a0, a1, a2));
        }

        /// <summary>
        /// The three NoMemberTakesTheseArguments variants get consecutive codes 0x1fa, 0x1fb and
        /// 0x1fc (506 to 508). The base form takes two strings and an int; variant 2 adds a second
        /// int; variant 3 adds a trailing string instead.
        /// </summary>
        public static Tuple<int, RichText> csNoMemberTakesTheseArguments(string a0, string a1, int a2)
        {
            int item = 0x1fa;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csNoMemberTakesTheseArguments", ",,,{0},,,{1},,,{2},,,", arguments)));
        }

        public static Tuple<int, RichText> csNoMemberTakesTheseArguments(RichText a0, RichText a1, int a2)
        {
            return RichMessage.numbered(new NoMemberTakesTheseArgumentsMessage(a0, a1, a2));
        }

        /// <summary>
        /// Here a3 is an int, while in variant 3 it is a string. The RichText overloads follow
        /// this: this one keeps int a3, and the next one takes RichText a3.
        /// </summary>
        public static Tuple<int, RichText> csNoMemberTakesTheseArguments2(string a0, string a1, int a2, int a3)
        {
            int item = 0x1fb;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csNoMemberTakesTheseArguments2", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        public static Tuple<int, RichText> csNoMemberTakesTheseArguments2(RichText a0, RichText a1, int a2, int a3)
        {
            return RichMessage.numbered(new NoMemberTakesTheseArguments2Message(a0, a1, a2, a3));
        }

        /// <summary>
        /// Only the string-typed argument a3 becomes RichText in the overload below; a2 stays an
        /// int in both forms.
        /// </summary>
        public static Tuple<int, RichText> csNoMemberTakesTheseArguments3(string a0, string a1, int a2, string a3)
        {
            int item = 0x1fc;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0, a1, a2, a3 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csNoMemberTakesTheseArguments3", ",,,{0},,,{1},,,{2},,,{3},,,", arguments)));
        }

        public static Tuple<int, RichText> csNoMemberTakesTheseArguments3(RichText a0, RichText a1, int a2, RichText a3)
        {
            return RichMessage.numbered(new NoMemberTakesTheseArguments3Message(a0, a1, a2, a3));
        }

        /// <summary>
        /// Single-argument numbered message with code 0x1fd (509); its pattern has one placeholder,
        /// {0}, for a0.
        /// </summary>
        public static Tuple<int, RichText> csMethodNotFound(string a0)
        {
            int item = 0x1fd;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("csMethodNotFound", ",,,{0},,,", arguments)));
        }

        public static Tuple<int, RichText> csMethodNotFound(RichText a0)
        {
            return RichMessage.numbered(new MethodNotFoundMessage(a0));
        }

        /// <summary>
        /// Unnumbered string form: it returns the formatted string itself, with no code and no
        /// RichText wrapping. The same holds for every string overload from here down to
        /// csOverloadCandidateIndexedArgumentTypeMismatch.
        /// </summary>
        public static string csNoOverloadsFound(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csNoOverloadsFound", ",,,{0},,,", arguments);
        }

        /// <summary>
        /// RichMessage.text returns only RichText, to match the string overload above, which
        /// returns only a string and no code.
        /// </summary>
        public static RichText csNoOverloadsFound(RichText a0)
        {
            return RichMessage.text(new NoOverloadsFoundMessage(a0));
        }

        /// <summary>
        /// Singular and plural forms use separate keys with identical signatures. Neither method
        /// looks at a0 to choose, so the caller must pick the right one.
        /// </summary>
        public static string csNoOverloadsFoundArgumentsPrefixSingular(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csNoOverloadsFoundArgumentsPrefixSingular", ",,,{0},,,", arguments);
        }

        public static RichText csNoOverloadsFoundArgumentsPrefixSingular(RichText a0)
        {
            return RichMessage.text(new NoOverloadsFoundArgumentsPrefixSingularMessage(a0));
        }

        /// <summary>
        /// Plural counterpart of the method above; it uses the same one-placeholder pattern and
        /// differs only in key.
        /// </summary>
        public static string csNoOverloadsFoundArgumentsPrefixPlural(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csNoOverloadsFoundArgumentsPrefixPlural", ",,,{0},,,", arguments);
        }

        public static RichText csNoOverloadsFoundArgumentsPrefixPlural(RichText a0)
        {
            return RichMessage.text(new NoOverloadsFoundArgumentsPrefixPluralMessage(a0));
        }

        /// <summary>
        /// The type-parameter prefixes repeat the singular/plural split of the argument prefixes
        /// above; again the caller chooses between the two keys.
        /// </summary>
        public static string csNoOverloadsFoundTypeParametersPrefixSingular(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csNoOverloadsFoundTypeParametersPrefixSingular", ",,,{0},,,", arguments);
        }

        public static RichText csNoOverloadsFoundTypeParametersPrefixSingular(RichText a0)
        {
            return RichMessage.text(new NoOverloadsFoundTypeParametersPrefixSingularMessage(a0));
        }

        public static string csNoOverloadsFoundTypeParametersPrefixPlural(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csNoOverloadsFoundTypeParametersPrefixPlural", ",,,{0},,,", arguments);
        }

        public static RichText csNoOverloadsFoundTypeParametersPrefixPlural(RichText a0)
        {
            return RichMessage.text(new NoOverloadsFoundTypeParametersPrefixPluralMessage(a0));
        }

        /// <summary>
        /// One-placeholder unnumbered message; its RichText twin below goes through
        /// RichMessage.text, not numbered.
        /// </summary>
        public static string csNoOverloadsFoundReturnType(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csNoOverloadsFoundReturnType", ",,,{0},,,", arguments);
        }

        public static RichText csNoOverloadsFoundReturnType(RichText a0)
        {
            return RichMessage.text(new NoOverloadsFoundReturnTypeMessage(a0));
        }

        /// <summary>
        /// Unnumbered, so the string form yields plain text that carries no diagnostic code.
        /// </summary>
        public static string csMethodIsOverloaded(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csMethodIsOverloaded", ",,,{0},,,", arguments);
        }

        public static RichText csMethodIsOverloaded(RichText a0)
        {
            return RichMessage.text(new MethodIsOverloadedMessage(a0));
        }

        /// <summary>
        /// Same single-argument unnumbered shape as the surrounding methods; only the key differs.
        /// </summary>
        public static string csCandidates(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csCandidates", ",,,{0},,,", arguments);
        }

        public static RichText csCandidates(RichText a0)
        {
            return RichMessage.text(new CandidatesMessage(a0));
        }

        /// <summary>
        /// Takes one string, formatted through placeholder {0}; the RichText form below wraps a0 in
        /// its own message type.
        /// </summary>
        public static string csIncomparableConcreteness(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csIncomparableConcreteness", ",,,{0},,,", arguments);
        }

        public static RichText csIncomparableConcreteness(RichText a0)
        {
            return RichMessage.text(new IncomparableConcretenessMessage(a0));
        }

        /// <summary>
        /// Two arguments fill placeholders {0} and {1} in order, and the RichText overload below
        /// keeps the same order.
        /// </summary>
        public static string csConcretenessMoreConcreteAt(string a0, string a1)
        {
            object[] arguments = new object[] { a0, a1 };
            return FormatMessage("csConcretenessMoreConcreteAt", ",,,{0},,,{1},,,", arguments);
        }

        public static RichText csConcretenessMoreConcreteAt(RichText a0, RichText a1)
        {
            return RichMessage.text(new ConcretenessMoreConcreteAtMessage(a0, a1));
        }

        /// <summary>
        /// Takes an int, which is boxed into the array before formatting. No RichText overload is
        /// defined, unlike csConcretenessPositions below, which takes a string.
        /// </summary>
        public static string csConcretenessPosition(int a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csConcretenessPosition", ",,,{0},,,", arguments);
        }

        /// <summary>
        /// Takes a single string in a0, not a collection, so any joining of several values happens
        /// before this call.
        /// </summary>
        public static string csConcretenessPositions(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csConcretenessPositions", ",,,{0},,,", arguments);
        }

        public static RichText csConcretenessPositions(RichText a0)
        {
            return RichMessage.text(new ConcretenessPositionsMessage(a0));
        }

        /// <summary>
        /// Single-argument unnumbered message; its RichText twin follows the same RichMessage.text
        /// route as its neighbours.
        /// </summary>
        public static string csAvailableOverloads(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csAvailableOverloads", ",,,{0},,,", arguments);
        }

        public static RichText csAvailableOverloads(RichText a0)
        {
            return RichMessage.text(new AvailableOverloadsMessage(a0));
        }

        /// <summary>
        /// The named-argument form takes a string a0 and has a RichText overload. Its indexed
        /// counterpart below takes an int and has none.
        /// </summary>
        public static string csOverloadCandidateNamedArgumentTypeMismatch(string a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csOverloadCandidateNamedArgumentTypeMismatch", ",,,{0},,,", arguments);
        }

        public static RichText csOverloadCandidateNamedArgumentTypeMismatch(RichText a0)
        {
            return RichMessage.text(new OverloadCandidateNamedArgumentTypeMismatchMessage(a0));
        }

        /// <summary>
        /// The int a0 is boxed into the array. Like csConcretenessPosition, this method has only a
        /// string-returning overload.
        /// </summary>
        public static string csOverloadCandidateIndexedArgumentTypeMismatch(int a0)
        {
            object[] arguments = new object[] { a0 };
            return FormatMessage("csOverloadCandidateIndexedArgumentTypeMismatch", ",,,{0},,,", arguments);
        }

        /// <summary>
        /// The parser messages start here with code 0x200 (512). They are numbered, with the same
        /// (code, RichText) shape as the resolution messages above.
        /// </summary>
        public static Tuple<int, RichText> parsDoCannotHaveVisibilityDeclarations(string a0)
        {
            int item = 0x200;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsDoCannotHaveVisibilityDeclarations", ",,,{0},,,", arguments)));
        }

        public static Tuple<int, RichText> parsDoCannotHaveVisibilityDeclarations(RichText a0)
        {
            return RichMessage.numbered(new DoCannotHaveVisibilityDeclarationsMessage(a0));
        }

        /// <summary>
        /// No-argument messages pass an empty object array and a pattern with no placeholders. Each
        /// has only this one form, with no RichText overload, since there is nothing to format.
        /// This one uses code 0x201 (513).
        /// </summary>
        public static Tuple<int, RichText> parsEofInHashIf()
        {
            int item = 0x201;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInHashIf", ",,,", arguments)));
        }

        /// <summary>
        /// The end-of-input messages from here to parsEofInVerbatimStringInComment take consecutive
        /// codes 0x202 to 0x206 (514 to 518).
        /// </summary>
        public static Tuple<int, RichText> parsEofInString()
        {
            int item = 0x202;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInString", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsEofInVerbatimString()
        {
            int item = 0x203;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInVerbatimString", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsEofInComment()
        {
            int item = 0x204;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInComment", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsEofInStringInComment()
        {
            int item = 0x205;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInStringInComment", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsEofInVerbatimStringInComment()
        {
            int item = 0x206;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInVerbatimStringInComment", ",,,", arguments)));
        }

        /// <summary>
        /// Code 0x208 (520), which breaks the run of consecutive end-of-input codes above.
        /// </summary>
        public static Tuple<int, RichText> parsEofInDirective()
        {
            int item = 0x208;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsEofInDirective", ",,,", arguments)));
        }

        /// <summary>
        /// Code 0x209 (521); same zero-argument numbered shape as above.
        /// </summary>
        public static Tuple<int, RichText> parsNoHashEndIfFound()
        {
            int item = 0x209;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsNoHashEndIfFound", ",,,", arguments)));
        }

        /// <summary>
        /// From here the parser codes climb by one per method, 0x20a to 0x211.
        /// </summary>
        public static Tuple<int, RichText> parsAttributesIgnored()
        {
            int item = 0x20a;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsAttributesIgnored", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsUseBindingsIllegalInImplicitClassConstructors()
        {
            int item = 0x20b;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUseBindingsIllegalInImplicitClassConstructors", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsUseBindingsIllegalInModules()
        {
            int item = 0x20c;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUseBindingsIllegalInModules", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsIntegerForLoopRequiresSimpleIdentifier()
        {
            int item = 0x20d;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsIntegerForLoopRequiresSimpleIdentifier", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsOnlyOneWithAugmentationAllowed()
        {
            int item = 0x20e;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsOnlyOneWithAugmentationAllowed", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsUnexpectedSemicolon()
        {
            int item = 0x20f;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUnexpectedSemicolon", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsUnexpectedEndOfFile()
        {
            int item = 0x210;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUnexpectedEndOfFile", ",,,", arguments)));
        }

        /// <summary>
        /// One of the few parser messages that take an argument, so it also gets a RichText
        /// overload routed through RichMessage.numbered.
        /// </summary>
        public static Tuple<int, RichText> parsUnexpectedVisibilityDeclaration(string a0)
        {
            int item = 0x211;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUnexpectedVisibilityDeclaration", ",,,{0},,,", arguments)));
        }

        public static Tuple<int, RichText> parsUnexpectedVisibilityDeclaration(RichText a0)
        {
            return RichMessage.numbered(new UnexpectedVisibilityDeclarationMessage(a0));
        }

        public static Tuple<int, RichText> parsOnlyHashDirectivesAllowed()
        {
            // This code is written in decimal. 530 equals 0x212, so it sits between 0x211 above
            // and 0x213 below, like its hex-written neighbours.
            int item = 530;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsOnlyHashDirectivesAllowed", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsVisibilityDeclarationsShouldComePriorToIdentifier()
        {
            int item = 0x213;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsVisibilityDeclarationsShouldComePriorToIdentifier", ",,,", arguments)));
        }

        /// <summary>
        /// Code 0x214 (532).
        /// </summary>
        public static Tuple<int, RichText> parsNamespaceOrModuleNotBoth()
        {
            int item = 0x214;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsNamespaceOrModuleNotBoth", ",,,", arguments)));
        }

        /// <summary>
        /// Code 0x216 (534).
        /// </summary>
        public static Tuple<int, RichText> parsModuleAbbreviationMustBeSimpleName()
        {
            int item = 0x216;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsModuleAbbreviationMustBeSimpleName", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsIgnoreAttributesOnModuleAbbreviation()
        {
            int item = 0x217;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsIgnoreAttributesOnModuleAbbreviation", ",,,", arguments)));
        }

        /// <summary>
        /// The two module-abbreviation "always private" messages take consecutive codes 0x218 and
        /// 0x219. Each takes one string argument and has a RichText overload.
        /// </summary>
        public static Tuple<int, RichText> parsIgnoreAttributesOnModuleAbbreviationAlwaysPrivate(string a0)
        {
            int item = 0x218;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsIgnoreAttributesOnModuleAbbreviationAlwaysPrivate", ",,,{0},,,", arguments)));
        }

        public static Tuple<int, RichText> parsIgnoreAttributesOnModuleAbbreviationAlwaysPrivate(RichText a0)
        {
            return RichMessage.numbered(new IgnoreAttributesOnModuleAbbreviationAlwaysPrivateMessage(a0));
        }

        /// <summary>
        /// Differs from the message above only in key and code; the argument layout is identical.
        /// </summary>
        public static Tuple<int, RichText> parsIgnoreVisibilityOnModuleAbbreviationAlwaysPrivate(string a0)
        {
            int item = 0x219;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[] { a0 };
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsIgnoreVisibilityOnModuleAbbreviationAlwaysPrivate", ",,,{0},,,", arguments)));
        }

        public static Tuple<int, RichText> parsIgnoreVisibilityOnModuleAbbreviationAlwaysPrivate(RichText a0)
        {
            return RichMessage.numbered(new IgnoreVisibilityOnModuleAbbreviationAlwaysPrivateMessage(a0));
        }

        /// <summary>
        /// Code 0x21a (538); zero-argument form.
        /// </summary>
        public static Tuple<int, RichText> parsUnClosedBlockInHashLight()
        {
            int item = 0x21a;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUnClosedBlockInHashLight", ",,,", arguments)));
        }

        public static Tuple<int, RichText> parsUnmatchedBeginOrStruct()
        {
            int item = 0x21b;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsUnmatchedBeginOrStruct", ",,,", arguments)));
        }

        /// <summary>
        /// Last method in this part, with code 0x21d (541), built the same way as the other
        /// zero-argument parser messages.
        /// </summary>
        public static Tuple<int, RichText> parsModuleDefnMustBeSimpleName()
        {
            int item = 0x21d;
            TextTag textTag = TextTag.Text;
            object[] arguments = new object[0];
            return new Tuple<int, RichText>(item, RichTextModule.ofTag(textTag, FormatMessage("parsModuleDefnMustBeSimpleName", ",,,", arguments)));
        }
    }
}
