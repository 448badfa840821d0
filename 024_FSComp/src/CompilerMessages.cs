/*
 * Builds numbered compiler diagnostics. Each method pairs a fixed integer with message text from
 * FormatMessage, looked up by a key string that matches the method's own name. Methods with no
 * argument pass an empty object array and return a Tuple of the number and a RichText made by
 * tagging the formatted string as plain text. Methods taking one string fill a pattern with a
 * single {0} slot, and each of those also has a RichText overload that hands a message object to
 * RichMessage.numbered. No state is shared, so calls can come in any order and each call builds
 * its own Tuple.
 */
using System;
namespace FSComp;

internal partial class CompilerMessages
{
    /// <summary>
    /// Returns (794, text). The key is a string literal, not taken from the method name at run
    /// time, so renaming the method leaves the lookup unchanged, while editing the literal changes
    /// which text is fetched.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcDoBangIllegalInSequenceExpression() {
        // System.Array.Empty<object>() hands back a shared zero-length array, so argument-free
        // messages allocate no array per call. The Tuple is still created anew each time.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(794, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcDoBangIllegalInSequenceExpression", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcUseForInSequenceExpression() {
        // Callers read Item1 for the number, here 795, and Item2 for the text. Both items are
        // fixed by this line alone; there is no table to keep in step.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(795, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcUseForInSequenceExpression", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcUseYieldBangForMultipleResults() {
        // The numbers rise down the file but skip values (796 does not appear), so a method's
        // place in the file does not tell its number. Read the literal.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(797, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcUseYieldBangForMultipleResults", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidAssignment() {
        // 799 is the number for this argument-free message. The key and pattern follow the same
        // layout as the methods above.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(799, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidAssignment", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidUseOfTypeName() {
        // 800. Like every zero-argument method here, the result depends on nothing but what
        // FormatMessage returns for this key, so two calls give equal numbers and text built from
        // the same lookup.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(800, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidUseOfTypeName", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcTypeHasNoAccessibleConstructor() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(801, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcTypeHasNoAccessibleConstructor", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidUseOfInterfaceType() {
        // 804 comes after 801 with 802 and 803 absent, another gap in the sequence.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(804, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidUseOfInterfaceType", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidUseOfDelegate() {
        // The last zero-argument method before the first parameterised pair; number 805.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(805, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidUseOfDelegate", ",,,", System.Array.Empty<object>())));
    }

    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyIsNotStatic(string a0) {
        // Traced example: tcPropertyIsNotStatic("Length") passes the key "tcPropertyIsNotStatic",
        // the pattern ",,,{0},,," and the one-element array { "Length" } to FormatMessage, then
        // returns (806, that text tagged Text). A null a0 is still placed in the array; how it is
        // rendered is left to FormatMessage.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(806, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcPropertyIsNotStatic", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// This overload is chosen only when the argument's static type is RichText. It returns
    /// whatever RichMessage.numbered gives for a PropertyIsNotStaticMessage built from a0. The
    /// number 806 is not written here, so the two overloads agree on a number only if that message
    /// type supplies the same one.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyIsNotStatic(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new PropertyIsNotStaticMessage(a0));
    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyIsNotReadable(string a0) {
        // One-slot message numbered 807. It uses the same ",,,{0},,," pattern as the other string
        // overloads, with a0 as the only format argument.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(807, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcPropertyIsNotReadable", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// The rich counterpart wraps a0 in a PropertyIsNotReadableMessage instead of formatting it to
    /// a string, so any tags already inside a0 reach RichMessage.numbered rather than being
    /// flattened into one Text run.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyIsNotReadable(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new PropertyIsNotReadableMessage(a0));
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcLookupMayNotBeUsedHere() {
        // Zero-argument message numbered 808.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(808, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcLookupMayNotBeUsedHere", ",,,", System.Array.Empty<object>())));
    }

    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyIsStatic(string a0) {
        // 809. The string overload formats a0 into plain text, so any structure a caller had in
        // mind for the name is lost. Use the RichText overload below to keep it.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(809, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcPropertyIsStatic", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Builds a PropertyIsStaticMessage; only the message object's constructor argument differs
    /// from the string path.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyIsStatic(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new PropertyIsStaticMessage(a0));
    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyCannotBeSet1(string a0) {
        // 810 is shared by this method, tcInitOnlyPropertyCannotBeSet1 and
        // tcSetterForInitOnlyPropertyCannotBeCalled1. A caller cannot tell the three apart by
        // Item1 alone; only the key, and so the text, differs.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(810, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcPropertyCannotBeSet1", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Rich variant backed by a PropertyCannotBeSet1Message.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyCannotBeSet1(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new PropertyCannotBeSet1Message(a0));
    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInitOnlyPropertyCannotBeSet1(string a0) {
        // Same number, 810, as tcPropertyCannotBeSet1, but a different key, so FormatMessage looks
        // up different text for the same inserted name.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(810, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInitOnlyPropertyCannotBeSet1", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Wraps a0 in an InitOnlyPropertySetError for RichMessage.numbered. Whether that also yields
    /// 810 is fixed by the message type, not by this line.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInitOnlyPropertyCannotBeSet1(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new InitOnlyPropertySetError(a0));
    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcSetterForInitOnlyPropertyCannotBeCalled1(string a0) {
        // Third method sharing 810. Its key is the full method name, including the trailing 1.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(810, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcSetterForInitOnlyPropertyCannotBeCalled1", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Builds a SetterForInitOnlyPropertyError around a0.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcSetterForInitOnlyPropertyCannotBeCalled1(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new SetterForInitOnlyPropertyError(a0));
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcConstructorsCannotBeFirstClassValues() {
        // Argument-free, numbered 811.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(811, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcConstructorsCannotBeFirstClassValues", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcSyntaxFormUsedOnlyWithRecordLabelsPropertiesAndFields() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(812, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcSyntaxFormUsedOnlyWithRecordLabelsPropertiesAndFields", ",,,", System.Array.Empty<object>())));
    }

    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcEventIsStatic(string a0) {
        // 813 with one slot. For example, tcEventIsStatic("Click") returns (813, text) looked up
        // by "tcEventIsStatic" with "Click" as the sole argument.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(813, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcEventIsStatic", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Rich path through an EventStaticError.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcEventIsStatic(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new EventStaticError(a0));
    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcEventIsNotStatic(string a0) {
        // 814. It mirrors tcEventIsStatic with a different key and number, so a caller swapping
        // the two gets a different number as well as different text.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(814, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcEventIsNotStatic", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Rich path through an EventNotStaticError.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcEventIsNotStatic(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new EventNotStaticError(a0));
    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcNamedArgumentDidNotMatch(string a0) {
        // 815. a0 is the only inserted value; a pattern with more slots would need a larger array
        // here.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(815, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcNamedArgumentDidNotMatch", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Builds a NamedArgumentMismatchError around a0.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcNamedArgumentDidNotMatch(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new NamedArgumentMismatchError(a0));
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcOverloadsCannotHaveCurriedArguments() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(816, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcOverloadsCannotHaveCurriedArguments", ",,,", System.Array.Empty<object>())));
    }

    public static string tcUnnamedArgumentsDoNotFormPrefix() {
        // Unlike its neighbours, returns only the formatted string, with no number and no RichText
        // wrapping. Its result cannot stand where the Tuple is expected.
        return FormatMessage("tcUnnamedArgumentsDoNotFormPrefix", ",,,", System.Array.Empty<object>());
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcStaticOptimizationConditionalsOnlyForFSharpLibrary() {
        // Numbered 817, resuming after 816 above; the string-returning method between them takes
        // no number.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(817, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcStaticOptimizationConditionalsOnlyForFSharpLibrary", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcFormalArgumentIsNotOptional() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(818, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcFormalArgumentIsNotOptional", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidOptionalAssignmentToPropertyOrField() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(819, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidOptionalAssignmentToPropertyOrField", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcDelegateConstructorMustBePassed() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(820, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcDelegateConstructorMustBePassed", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcBindingCannotBeUseAndRec() {
        // 821. Its neighbour jumps to 823, leaving 822 unused in this file.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(821, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcBindingCannotBeUseAndRec", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcVolatileOnlyOnClassLetBindings() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(823, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcVolatileOnlyOnClassLetBindings", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcAttributesAreNotPermittedOnLetBindings() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(824, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcAttributesAreNotPermittedOnLetBindings", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcDefaultValueAttributeRequiresVal() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(825, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcDefaultValueAttributeRequiresVal", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcConditionalAttributeRequiresMembers() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(826, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcConditionalAttributeRequiresMembers", ",,,", System.Array.Empty<object>())));
    }

    /// <param name="a0">Item 0</param>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidActivePatternName(string a0) {
        // 827. Example: tcInvalidActivePatternName("|A|") places "|A|" in the only slot and
        // returns (827, text).
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(827, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidActivePatternName", ",,,{0},,,", new object[] { a0 })));
    }

    /// <summary>
    /// Rich variant through an InvalidActivePatternNameError.
    /// </summary>
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidActivePatternName(Fantomas.FCS.Text.RichText a0) => Fantomas.FCS.Text.RichMessage.numbered(new InvalidActivePatternNameError(a0));
    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcEntryPointAttributeRequiresFunctionInModule() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(828, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcEntryPointAttributeRequiresFunctionInModule", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcMutableValuesCannotBeInline() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(829, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcMutableValuesCannotBeInline", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcMutableValuesMayNotHaveGenericParameters() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(830, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcMutableValuesMayNotHaveGenericParameters", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcMutableValuesSyntax() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(831, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcMutableValuesSyntax", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcOnlyFunctionsCanBeInline() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(832, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcOnlyFunctionsCanBeInline", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcIllegalAttributesForLiteral() {
        // The literal-related messages run from 833 to 836 in consecutive numbers, each with its
        // own key.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(833, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcIllegalAttributesForLiteral", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcLiteralCannotBeMutable() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(834, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcLiteralCannotBeMutable", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcLiteralCannotBeInline() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(835, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcLiteralCannotBeInline", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcLiteralCannotHaveGenericParameters() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(836, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcLiteralCannotHaveGenericParameters", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidConstantExpression() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(837, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidConstantExpression", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcTypeIsInaccessible() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(838, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcTypeIsInaccessible", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcUnexpectedConditionInImportedAssembly() {
        // 839. Like the rest, it formats with an empty argument array, so nothing about the
        // specific assembly is inserted into this text.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(839, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcUnexpectedConditionInImportedAssembly", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcUnrecognizedAttributeTarget() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(840, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcUnrecognizedAttributeTarget", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcAttributeIsNotValidForLanguageElementUseDo() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(841, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcAttributeIsNotValidForLanguageElementUseDo", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcOptionalArgumentsCannotBeUsedInCustomAttribute() {
        // 843 follows 841, so 842 does not appear here.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(843, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcOptionalArgumentsCannotBeUsedInCustomAttribute", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyCannotBeSet0() {
        // Takes no argument and returns 844. The trailing 0 and 1 on the two tcPropertyCannotBeSet
        // methods do not put them under one number: the one-argument form returns 810.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(844, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcPropertyCannotBeSet0", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcPropertyOrFieldNotFoundInAttribute() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(845, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcPropertyOrFieldNotFoundInAttribute", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcCustomAttributeMustBeReferenceType() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(846, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcCustomAttributeMustBeReferenceType", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcCustomAttributeArgumentMismatch() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(847, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcCustomAttributeArgumentMismatch", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcCustomAttributeMustInvokeConstructor() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(848, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcCustomAttributeMustInvokeConstructor", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcAttributeExpressionsMustBeConstructorCalls() {
        // 849, argument-free.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(849, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcAttributeExpressionsMustBeConstructorCalls", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcUnsupportedAttribute() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(850, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcUnsupportedAttribute", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidInlineSpecification() {
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(851, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidInlineSpecification", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcInvalidUseBinding() {
        // 852, argument-free.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(852, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcInvalidUseBinding", ",,,", System.Array.Empty<object>())));
    }

    public static System.Tuple<int, Fantomas.FCS.Text.RichText> tcAbstractMembersIllegalInAugmentation() {
        // The highest number in this class, 853. A new method placed after it needs its own
        // literal number and a key that FormatMessage can look up.
        return new System.Tuple<int, Fantomas.FCS.Text.RichText>(853, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text, FormatMessage("tcAbstractMembersIllegalInAugmentation", ",,,", System.Array.Empty<object>())));
    }
}
