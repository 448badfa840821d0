/*
 * Builds compiler diagnostic messages as static factory methods on a partial class, grouped around
 * implicit conversions, XML documentation, resumable code and state machines, and trait
 * constraints. Each string-argument method packs its arguments into an object array and formats
 * them through FormatMessage with a key and a placeholder pattern. It then tags the result as
 * plain Text and pairs it with a fixed integer in a Tuple. Each RichText overload instead hands a
 * nested message object to RichMessage.numbered or RichMessage.text. The repr methods without a
 * number return the formatted text itself. The methods keep no state of their own, so they can be
 * called independently and in any order.
 */
namespace FSComp {
    using System;
    
    
    internal partial class CompilerMessages {
        
        /// <summary>
        /// Formats one string argument into the {0} slot. For a0 = "x", the array is { "x" } and
        /// FormatMessage fills the single placeholder. The text is wrapped by ofTag as Text and
        /// returned as the pair (3384, text).
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> scriptSdkNotDeterminedUnexpected(string a0) {
            object[] a = new object[] { a0 };
            // The key literal is the same as the method name but is a separate string, so renaming
            // the method leaves the key unchanged. The pattern has exactly one placeholder,
            // matching the one element in the array.
            return Tuple.Create(3384,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("scriptSdkNotDeterminedUnexpected", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Overload for callers that already hold rich text. The argument is wrapped in a
        /// ScriptSdkNotDeterminedUnexpectedMessage, and RichMessage.numbered produces the whole
        /// pair, so no integer appears in this method.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> scriptSdkNotDeterminedUnexpected(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.ScriptSdkNotDeterminedUnexpectedMessage(a0));
        }
        
        /// <summary>
        /// Shares the integer 3384 with scriptSdkNotDeterminedUnexpected, so the number alone does
        /// not tell the two messages apart. Only the key and the text differ.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> scriptSdkNotDeterminedNoHost() {
            // The empty array is still passed, so messages without placeholders use the same
            // FormatMessage call shape as those with arguments.
            object[] a = new object[] { };
            return Tuple.Create(3384,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("scriptSdkNotDeterminedNoHost", ",,,", a)));
        }
        
        /// <summary>
        /// Fixed message with no arguments and its own number, 3385. Nothing from the caller
        /// reaches the text.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcInvalidStructReturn() {
            object[] a = new object[] { };
            return Tuple.Create(3385,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcInvalidStructReturn", ",,,", a)));
        }
        
        /// <summary>
        /// Three arguments fill {0}, {1} and {2} by array position. For ("A", "B", "C"), "A" goes
        /// to {0}, "B" to {1} and "C" to {2}, and the result is (3387, tagged text). Reordering the
        /// array elements would reorder the message parts.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcAmbiguousImplicitConversion(string a0, string a1, string a2) {
            object[] a = new object[] { a0, a1, a2 };
            return Tuple.Create(3387,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcAmbiguousImplicitConversion", ",,,{0},,,{1},,,{2},,,", a)));
        }
        
        /// <summary>
        /// The rich-text form keeps the same a0, a1, a2 order when it builds
        /// TcAmbiguousImplicitConversionMessage, so both overloads line up their arguments
        /// identically.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcAmbiguousImplicitConversion(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1, Fantomas.FCS.Text.RichText a2) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcAmbiguousImplicitConversionMessage(a0, a1, a2));
        }
        
        /// <summary>
        /// Two arguments map to {0} and {1}, and the pair is numbered 3388. The next method has the
        /// same shape and is numbered 3389, so the two keys must not be swapped.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcSubsumptionImplicitConversionUsed(string a0, string a1) {
            object[] a = new object[] { a0, a1 };
            return Tuple.Create(3388,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcSubsumptionImplicitConversionUsed", ",,,{0},,,{1},,,", a)));
        }
        
        /// <summary>
        /// Passes both rich-text arguments, in order, to TcSubsumptionImplicitConversionUsedMessage
        /// for numbering.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcSubsumptionImplicitConversionUsed(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcSubsumptionImplicitConversionUsedMessage(a0, a1));
        }
        
        /// <summary>
        /// Same two-placeholder layout as tcSubsumptionImplicitConversionUsed, but it uses its own
        /// key and the number 3389.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcBuiltInImplicitConversionUsed(string a0, string a1) {
            object[] a = new object[] { a0, a1 };
            return Tuple.Create(3389,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcBuiltInImplicitConversionUsed", ",,,{0},,,{1},,,", a)));
        }
        
        /// <summary>
        /// Rich-text twin of tcBuiltInImplicitConversionUsed, which defers numbering to
        /// RichMessage.numbered.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcBuiltInImplicitConversionUsed(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcBuiltInImplicitConversionUsedMessage(a0, a1));
        }
        
        /// <summary>
        /// Starts a run of seven string-based methods that all return 3390. Some take no argument
        /// and some take one, so callers that group diagnostics by number will see them as one
        /// code.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocBadlyFormed(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocBadlyFormed", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Wraps the rich argument in XmlDocBadlyFormedMessage. The number comes from
        /// RichMessage.numbered rather than from a literal here.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocBadlyFormed(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocBadlyFormedMessage(a0));
        }
        
        /// <summary>
        /// Fixed-text member of the 3390 group. It has no rich-text overload because it takes no
        /// arguments.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocMissingParameterName() {
            object[] a = new object[] { };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocMissingParameterName", ",,,", a)));
        }
        
        /// <summary>
        /// Another fixed-text 3390 message with no rich-text overload, for the same reason.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocMissingCrossReference() {
            object[] a = new object[] { };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocMissingCrossReference", ",,,", a)));
        }
        
        /// <summary>
        /// One-argument 3390 message. For a0 = "p", the array { "p" } fills {0}, and the pair
        /// returned is (3390, text).
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocInvalidParameterName(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocInvalidParameterName", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Builds an XmlDocInvalidParameterNameMessage from the rich argument and lets
        /// RichMessage.numbered number it.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocInvalidParameterName(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocInvalidParameterNameMessage(a0));
        }
        
        /// <summary>
        /// Same one-placeholder shape as xmlDocInvalidParameterName, distinguished only by its key.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocDuplicateParameter(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocDuplicateParameter", ",,,{0},,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocDuplicateParameter(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocDuplicateParameterMessage(a0));
        }
        
        /// <summary>
        /// One-argument 3390 message whose string is inserted at {0}.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocUnresolvedCrossReference(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocUnresolvedCrossReference", ",,,{0},,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocUnresolvedCrossReference(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocUnresolvedCrossReferenceMessage(a0));
        }
        
        /// <summary>
        /// Last of the seven 3390 methods; its single argument fills {0}.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocMissingParameter(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3390,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocMissingParameter", ",,,{0},,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> xmlDocMissingParameter(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocMissingParameterMessage(a0));
        }
        
        /// <summary>
        /// Three arguments in {0}..{2} with number 3391. The method-argument variant further down
        /// has the same layout under 3395, so the two differ only by key and number.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcImplicitConversionUsedForNonMethodArg(string a0, string a1, string a2) {
            object[] a = new object[] { a0, a1, a2 };
            return Tuple.Create(3391,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcImplicitConversionUsedForNonMethodArg", ",,,{0},,,{1},,,{2},,,", a)));
        }
        
        /// <summary>
        /// Hands a0, a1, a2 in order to TcImplicitConversionUsedForNonMethodArgMessage.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcImplicitConversionUsedForNonMethodArg(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1, Fantomas.FCS.Text.RichText a2) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcImplicitConversionUsedForNonMethodArgMessage(a0, a1, a2));
        }
        
        /// <summary>
        /// Three consecutive no-argument messages follow, numbered 3392, 3393 and 3394, each with
        /// fixed text.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> containerDeprecated() {
            object[] a = new object[] { };
            return Tuple.Create(3392,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("containerDeprecated", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> containerSigningUnsupportedOnThisPlatform() {
            object[] a = new object[] { };
            return Tuple.Create(3393,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("containerSigningUnsupportedOnThisPlatform", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> parsNewExprMemberAccess() {
            object[] a = new object[] { };
            return Tuple.Create(3394,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsNewExprMemberAccess", ",,,", a)));
        }
        
        /// <summary>
        /// Counterpart of tcImplicitConversionUsedForNonMethodArg, with the same three-placeholder
        /// pattern but the number 3395.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcImplicitConversionUsedForMethodArg(string a0, string a1, string a2) {
            object[] a = new object[] { a0, a1, a2 };
            return Tuple.Create(3395,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcImplicitConversionUsedForMethodArg", ",,,{0},,,{1},,,{2},,,", a)));
        }
        
        /// <summary>
        /// Rich-text form that passes the three arguments in order to
        /// TcImplicitConversionUsedForMethodArgMessage.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcImplicitConversionUsedForMethodArg(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1, Fantomas.FCS.Text.RichText a2) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcImplicitConversionUsedForMethodArgMessage(a0, a1, a2));
        }
        
        /// <summary>
        /// No-argument message numbered 3396. It is followed by 3397, after which the numbering
        /// jumps to 3401.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcLiteralAttributeCannotUseActivePattern() {
            object[] a = new object[] { };
            return Tuple.Create(3396,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcLiteralAttributeCannotUseActivePattern", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcUnitToObjSubsumption() {
            object[] a = new object[] { };
            return Tuple.Create(3397,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcUnitToObjSubsumption", ",,,", a)));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3401.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> ilxgenInvalidConstructInStateMachineDuringCodegen(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3401,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilxgenInvalidConstructInStateMachineDuringCodegen", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Wraps the rich argument in IlxgenInvalidConstructInStateMachineDuringCodegenMessage for
        /// RichMessage.numbered.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> ilxgenInvalidConstructInStateMachineDuringCodegen(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.IlxgenInvalidConstructInStateMachineDuringCodegenMessage(a0));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3402.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcInvalidResumableConstruct(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3402,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcInvalidResumableConstruct", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Rich-text form that builds TcInvalidResumableConstructMessage.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcInvalidResumableConstruct(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcInvalidResumableConstructMessage(a0));
        }
        
        /// <summary>
        /// First of four no-argument messages that all return 3501. Only their keys and texts
        /// separate them.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcResumableCodeFunctionMustBeInline() {
            object[] a = new object[] { };
            return Tuple.Create(3501,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcResumableCodeFunctionMustBeInline", ",,,", a)));
        }
        
        /// <summary>
        /// Shares 3501 with the neighbouring resumable-code messages.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcResumableCodeArgMustHaveRightName() {
            object[] a = new object[] { };
            return Tuple.Create(3501,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcResumableCodeArgMustHaveRightName", ",,,", a)));
        }
        
        /// <summary>
        /// Also numbered 3501, with fixed text and no arguments.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcResumableCodeArgMustHaveRightKind() {
            object[] a = new object[] { };
            return Tuple.Create(3501,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcResumableCodeArgMustHaveRightKind", ",,,", a)));
        }
        
        /// <summary>
        /// Fourth 3501 message. Its key is close to reprResumableCodeContainsLetRec below, but that
        /// method returns a bare string with no number.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcResumableCodeContainsLetRec() {
            object[] a = new object[] { };
            return Tuple.Create(3501,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcResumableCodeContainsLetRec", ",,,", a)));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3511.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> reprStateMachineNotCompilable(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3511,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("reprStateMachineNotCompilable", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// The nested class used here is StateMachineNotCompilableMessage, whose name drops the
        /// repr prefix of the method.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> reprStateMachineNotCompilable(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.StateMachineNotCompilableMessage(a0));
        }
        
        /// <summary>
        /// Same one-placeholder layout as reprStateMachineNotCompilable, numbered 3512.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> reprStateMachineNotCompilableNoAlternative(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3512,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("reprStateMachineNotCompilableNoAlternative", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Uses StateMachineNotCompilableNoAlternativeMessage, again without the repr prefix.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> reprStateMachineNotCompilableNoAlternative(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.StateMachineNotCompilableNoAlternativeMessage(a0));
        }
        
        /// <summary>
        /// No-argument message numbered 3513.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcResumableCodeInvocation() {
            object[] a = new object[] { };
            return Tuple.Create(3513,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcResumableCodeInvocation", ",,,", a)));
        }
        
        /// <summary>
        /// Two arguments fill {0} and {1}, numbered 3514. For ("a", "b"), "a" precedes "b" in the
        /// array and so fills the first placeholder.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> ilxGenUnknownDebugPoint(string a0, string a1) {
            object[] a = new object[] { a0, a1 };
            return Tuple.Create(3514,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilxGenUnknownDebugPoint", ",,,{0},,,{1},,,", a)));
        }
        
        /// <summary>
        /// Builds UnknownDebugPointMessage, whose name differs from the method's, from both rich
        /// arguments in order.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> ilxGenUnknownDebugPoint(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.UnknownDebugPointMessage(a0, a1));
        }
        
        /// <summary>
        /// Unlike the numbered methods, it returns the FormatMessage result directly, with no
        /// integer and no Text tag. For a0 = "f", it yields only the filled-in string.
        /// </summary>
        public static string reprResumableCodeInvokeNotReduced(string a0) {
            object[] a = new object[] { a0 };
            return FormatMessage("reprResumableCodeInvokeNotReduced", ",,,{0},,,", a);
        }
        
        /// <summary>
        /// Uses RichMessage.text instead of numbered, so the return type is a RichText alone rather
        /// than a tuple.
        /// </summary>
        public static Fantomas.FCS.Text.RichText reprResumableCodeInvokeNotReduced(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.text(new CompilerMessages.ResumableCodeInvokeNotReducedMessage(a0));
        }
        
        /// <summary>
        /// Begins a set of no-argument methods that each return a plain formatted string with no
        /// number. Only reprResumableCodeValueHasNoDefinition in this set takes an argument.
        /// </summary>
        public static string reprResumableCodeContainsLetRec() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeContainsLetRec", ",,,", a);
        }
        
        /// <summary>
        /// Plain string message; the empty array keeps the FormatMessage call uniform.
        /// </summary>
        public static string reprResumableCodeContainsConstrainedGenericLet() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeContainsConstrainedGenericLet", ",,,", a);
        }
        
        /// <summary>
        /// Plain string message with no placeholders.
        /// </summary>
        public static string reprResumableCodeContainsDynamicResumeAtInBody() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeContainsDynamicResumeAtInBody", ",,,", a);
        }
        
        /// <summary>
        /// Plain string message with no placeholders.
        /// </summary>
        public static string reprResumableCodeContainsResumptionInTryFinally() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeContainsResumptionInTryFinally", ",,,", a);
        }
        
        /// <summary>
        /// Plain string message with no placeholders.
        /// </summary>
        public static string reprResumableCodeContainsResumptionInHandlerOrFilter() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeContainsResumptionInHandlerOrFilter", ",,,", a);
        }
        
        /// <summary>
        /// Plain string message with no placeholders.
        /// </summary>
        public static string reprResumableCodeContainsFastIntegerForLoop() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeContainsFastIntegerForLoop", ",,,", a);
        }
        
        /// <summary>
        /// One argument in {0}, returned as a plain string without a number.
        /// </summary>
        public static string reprResumableCodeValueHasNoDefinition(string a0) {
            object[] a = new object[] { a0 };
            return FormatMessage("reprResumableCodeValueHasNoDefinition", ",,,{0},,,", a);
        }
        
        /// <summary>
        /// Rich-text counterpart, built from ResumableCodeValueNoDefinitionMessage through
        /// RichMessage.text, so it also carries no tuple.
        /// </summary>
        public static Fantomas.FCS.Text.RichText reprResumableCodeValueHasNoDefinition(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.text(new CompilerMessages.ResumableCodeValueNoDefinitionMessage(a0));
        }
        
        /// <summary>
        /// Plain string message with no placeholders.
        /// </summary>
        public static string reprResumableCodeDefinitionWasGeneric() {
            object[] a = new object[] { };
            return FormatMessage("reprResumableCodeDefinitionWasGeneric", ",,,", a);
        }
        
        /// <summary>
        /// Plain string message with no placeholders; it is the last of the unnumbered set.
        /// </summary>
        public static string reprStateMachineInvalidForm() {
            object[] a = new object[] { };
            return FormatMessage("reprStateMachineInvalidForm", ",,,", a);
        }
        
        /// <summary>
        /// Returns to the numbered tuple form: one argument in {0}, numbered 3517.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> optFailedToInlineSuggestedValue(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3517,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("optFailedToInlineSuggestedValue", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Wraps the argument in FailedToInlineSuggestedValueMessage for RichMessage.numbered.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> optFailedToInlineSuggestedValue(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.FailedToInlineSuggestedValueMessage(a0));
        }
        
        /// <summary>
        /// Four sequential no-argument messages, numbered 3518 to 3521, each with fixed text.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> implMissingInlineIfLambda() {
            object[] a = new object[] { };
            return Tuple.Create(3518,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("implMissingInlineIfLambda", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcInlineIfLambdaUsedOnNonInlineFunctionOrMethod() {
            object[] a = new object[] { };
            return Tuple.Create(3519,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcInlineIfLambdaUsedOnNonInlineFunctionOrMethod", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> invalidXmlDocPosition() {
            object[] a = new object[] { };
            return Tuple.Create(3520,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("invalidXmlDocPosition", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcInvalidMemberDeclNameMissingOrHasParen() {
            object[] a = new object[] { };
            return Tuple.Create(3521,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcInvalidMemberDeclNameMissingOrHasParen", ",,,", a)));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3522. The next method has a very similar key but is
        /// numbered 3523, so the two keys are not interchangeable.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcAnonRecdDuplicateFieldId(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3522,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcAnonRecdDuplicateFieldId", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Builds AnonRecdDuplicateFieldMessage, whose name omits Tc and Id.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcAnonRecdDuplicateFieldId(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.AnonRecdDuplicateFieldMessage(a0));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3523.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcAnonRecdTypeDuplicateFieldId(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3523,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcAnonRecdTypeDuplicateFieldId", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Builds AnonRecdTypeDuplicateFieldMessage from the rich argument.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcAnonRecdTypeDuplicateFieldId(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.AnonRecdTypeDuplicateFieldMessage(a0));
        }
        
        /// <summary>
        /// No-argument message numbered 3524. After it the numbering jumps to 3530.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> parsExpectingExpression() {
            object[] a = new object[] { };
            return Tuple.Create(3524,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsExpectingExpression", ",,,", a)));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3530. Its counterpart tcTraitIsNotStatic uses 3531.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcTraitIsStatic(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3530,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTraitIsStatic", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Wraps the argument in TraitIsStaticMessage for numbering.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcTraitIsStatic(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TraitIsStaticMessage(a0));
        }
        
        /// <summary>
        /// One argument in {0}, numbered 3531.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcTraitIsNotStatic(string a0) {
            object[] a = new object[] { a0 };
            return Tuple.Create(3531,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTraitIsNotStatic", ",,,{0},,,", a)));
        }
        
        /// <summary>
        /// Wraps the argument in TraitIsNotStaticMessage for numbering.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcTraitIsNotStatic(Fantomas.FCS.Text.RichText a0) {
            return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TraitIsNotStaticMessage(a0));
        }
        
        /// <summary>
        /// Four sequential no-argument messages end the class, numbered 3532 to 3535.
        /// </summary>
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcTraitMayNotUseComplexThings() {
            object[] a = new object[] { };
            return Tuple.Create(3532,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTraitMayNotUseComplexThings", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcInvalidSelfConstraint() {
            object[] a = new object[] { };
            return Tuple.Create(3533,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcInvalidSelfConstraint", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcTraitInvocationShouldUseTick() {
            object[] a = new object[] { };
            return Tuple.Create(3534,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTraitInvocationShouldUseTick", ",,,", a)));
        }
        
        public static Tuple<int,Fantomas.FCS.Text.RichText> tcUsingInterfacesWithStaticAbstractMethods() {
            object[] a = new object[] { };
            return Tuple.Create(3535,Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcUsingInterfacesWithStaticAbstractMethods", ",,,", a)));
        }
    }
}
