/*
 * Builds numbered compiler diagnostics for construction expressions, records, object expressions,
 * interfaces, indexers and computation or sequence expressions, each returned as a pair of an
 * integer message number and RichText. Most messages have a string form: it passes a resource key,
 * a placeholder pattern and an argument array to FormatMessage, then tags the formatted text as
 * plain Text. Messages that take arguments also get a RichText overload, which wraps its arguments
 * in a message object and hands it to RichMessage.numbered. No method keeps state, so they can be
 * called in any order, and the literal numbers rise from 741 to 793 in declaration order, with 767
 * used twice.
 */
namespace FSComp {
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.FSharp.Core;
    using Fantomas.FCS.Text;

    internal partial class CompilerMessages {
    /// <summary>
    /// Puts the text into the single {0} placeholder of the tcUnableToParseFormatString pattern and
    /// pairs the tagged result with number 741; the key passed to FormatMessage matches the method
    /// name, as it does in every string overload here.
    /// </summary>
    public static Tuple<int, RichText> tcUnableToParseFormatString(string text) {
   return new Tuple<int, RichText>(741, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcUnableToParseFormatString", ",,,{0},,,", new object[] { text })));}
 
    /// <summary>
    /// This overload has no literal 741. Its number and text come from RichMessage.numbered and
    /// UnableToParseFormatStringMessage, so a change to the number or key above must be matched
    /// there.
    /// </summary>
    public static Tuple<int, RichText> tcUnableToParseFormatString(RichText text) {
   return RichMessage.numbered(new UnableToParseFormatStringMessage(text));}
 
    /// <summary>
    /// Messages without arguments pass Array.Empty&lt;object&gt;(), which returns one shared empty
    /// array instead of allocating a new one per call. The pattern has no placeholders, so the text
    /// depends only on the key, and the result is (743, that text).
    /// </summary>
    public static Tuple<int, RichText> tcExpressionFormRequiresObjectConstructor() {
   return new Tuple<int, RichText>(743, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcExpressionFormRequiresObjectConstructor", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text under key tcNamedArgumentsCannotBeUsedInMemberTraits, paired with 744.
    /// </summary>
    public static Tuple<int, RichText> tcNamedArgumentsCannotBeUsedInMemberTraits() {
   return new Tuple<int, RichText>(744, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNamedArgumentsCannotBeUsedInMemberTraits", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 745; it takes no argument, so the rejected case name does not appear
    /// in the message.
    /// </summary>
    public static Tuple<int, RichText> tcNotValidEnumCaseName() {
   return new Tuple<int, RichText>(745, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNotValidEnumCaseName", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 746; the field name is not passed in, so it does not appear in the
    /// message.
    /// </summary>
    public static Tuple<int, RichText> tcFieldIsNotMutable() {
   return new Tuple<int, RichText>(746, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcFieldIsNotMutable", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// The next four messages, 747 to 750, differ only in key and number, so keep each key beside
    /// the right number when editing.
    /// </summary>
    public static Tuple<int, RichText> tcConstructRequiresListArrayOrSequence() {
   return new Tuple<int, RichText>(747, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructRequiresListArrayOrSequence", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcConstructRequiresComputationExpressions() {
   return new Tuple<int, RichText>(748, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructRequiresComputationExpressions", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcConstructRequiresSequenceOrComputations() {
   return new Tuple<int, RichText>(749, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructRequiresSequenceOrComputations", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcConstructRequiresComputationExpression() {
   return new Tuple<int, RichText>(750, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructRequiresComputationExpression", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 751 under key tcInvalidIndexerExpression.
    /// </summary>
    public static Tuple<int, RichText> tcInvalidIndexerExpression() {
   return new Tuple<int, RichText>(751, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcInvalidIndexerExpression", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 752; no type information is passed, so the message cannot name the
    /// indeterminate type.
    /// </summary>
    public static Tuple<int, RichText> tcObjectOfIndeterminateTypeUsedRequireTypeConstraint() {
   return new Tuple<int, RichText>(752, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcObjectOfIndeterminateTypeUsedRequireTypeConstraint", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcCannotInheritFromVariableType() {
   return new Tuple<int, RichText>(753, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcCannotInheritFromVariableType", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 754 under key
    /// tcObjectConstructorsOnTypeParametersCannotTakeArguments.
    /// </summary>
    public static Tuple<int, RichText> tcObjectConstructorsOnTypeParametersCannotTakeArguments() {
   return new Tuple<int, RichText>(754, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcObjectConstructorsOnTypeParametersCannotTakeArguments", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcCompiledNameAttributeMisused() {
   return new Tuple<int, RichText>(755, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcCompiledNameAttributeMisused", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// The text fills the single {0} placeholder, giving (756, formatted text). A null text goes
    /// into the argument array as a null element, and FormatMessage decides how it is rendered.
    /// </summary>
    public static Tuple<int, RichText> tcNamedTypeRequired(string text) {
   return new Tuple<int, RichText>(756, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNamedTypeRequired", ",,,{0},,,", new object[] { text })));}
 
    /// <summary>
    /// RichText form of 756, built through NamedTypeRequiredMessage and RichMessage.numbered.
    /// </summary>
    public static Tuple<int, RichText> tcNamedTypeRequired(RichText text) {
   return RichMessage.numbered(new NamedTypeRequiredMessage(text));}
 
    public static Tuple<int, RichText> tcInheritCannotBeUsedOnInterfaceType() {
   return new Tuple<int, RichText>(757, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcInheritCannotBeUsedOnInterfaceType", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcNewCannotBeUsedOnInterfaceType() {
   return new Tuple<int, RichText>(758, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNewCannotBeUsedOnInterfaceType", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 759 under key tcAbstractTypeCannotBeInstantiated.
    /// </summary>
    public static Tuple<int, RichText> tcAbstractTypeCannotBeInstantiated() {
   return new Tuple<int, RichText>(759, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcAbstractTypeCannotBeInstantiated", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcIDisposableTypeShouldUseNew() {
   return new Tuple<int, RichText>(760, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcIDisposableTypeShouldUseNew", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// The text fills {0} of the tcSyntaxCanOnlyBeUsedToCreateObjectTypes pattern, and the result
    /// is paired with 761.
    /// </summary>
    public static Tuple<int, RichText> tcSyntaxCanOnlyBeUsedToCreateObjectTypes(string text) {
   return new Tuple<int, RichText>(761, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcSyntaxCanOnlyBeUsedToCreateObjectTypes", ",,,{0},,,", new object[] { text })));}
 
    public static Tuple<int, RichText> tcSyntaxCanOnlyBeUsedToCreateObjectTypes(RichText text) {
   return RichMessage.numbered(new SyntaxCanOnlyBeUsedToCreateObjectTypesMessage(text));}
 
    /// <summary>
    /// The text fills {0} and the result is paired with 762; the RichText overload below builds the
    /// same message through ConstructorRequiresCallMessage.
    /// </summary>
    public static Tuple<int, RichText> tcConstructorRequiresCall(string text) {
   return new Tuple<int, RichText>(762, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructorRequiresCall", ",,,{0},,,", new object[] { text })));}
 
    public static Tuple<int, RichText> tcConstructorRequiresCall(RichText text) {
   return RichMessage.numbered(new ConstructorRequiresCallMessage(text));}
 
    /// <summary>
    /// Positional: first fills {0} and second fills {1}. Called as ("a", "b"), "a" lands in the
    /// first slot of the message, so swapped arguments appear in swapped places in the text.
    /// </summary>
    public static Tuple<int, RichText> tcUndefinedField(string first, string second) {
   return new Tuple<int, RichText>(763, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcUndefinedField", ",,,{0},,,{1},,,", new object[] { first, second })));}
 
    /// <summary>
    /// Keeps both arguments as RichText and passes them, in the same order, to
    /// UndefinedFieldMessage.
    /// </summary>
    public static Tuple<int, RichText> tcUndefinedField(RichText first, RichText second) {
   return RichMessage.numbered(new UndefinedFieldMessage(first, second));}
 
    /// <summary>
    /// Same two-slot layout as tcUndefinedField, paired with 764: first fills {0} and second fills
    /// {1}.
    /// </summary>
    public static Tuple<int, RichText> tcFieldRequiresAssignment(string first, string second) {
   return new Tuple<int, RichText>(764, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcFieldRequiresAssignment", ",,,{0},,,{1},,,", new object[] { first, second })));}
 
    public static Tuple<int, RichText> tcFieldRequiresAssignment(RichText first, RichText second) {
   return RichMessage.numbered(new FieldRequiresAssignmentMessage(first, second));}
 
    public static Tuple<int, RichText> tcExtraneousFieldsGivenValues() {
   return new Tuple<int, RichText>(765, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcExtraneousFieldsGivenValues", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcObjectExpressionsCanOnlyOverrideAbstractOrVirtual() {
   return new Tuple<int, RichText>(766, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcObjectExpressionsCanOnlyOverrideAbstractOrVirtual", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Paired with 767; the text fills {0}.
    /// </summary>
    public static Tuple<int, RichText> tcNoAbstractOrVirtualMemberFound(string text) {
   return new Tuple<int, RichText>(767, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNoAbstractOrVirtualMemberFound", ",,,{0},,,", new object[] { text })));}
 
    public static Tuple<int, RichText> tcNoAbstractOrVirtualMemberFound(RichText text) {
   return RichMessage.numbered(new NoAbstractOrVirtualMemberFoundMessage(text));}
 
    /// <summary>
    /// Also uses 767, the number of the message above, so the number alone does not tell these two
    /// messages apart; only the key and text differ. first fills {0} and second fills {1}.
    /// </summary>
    public static Tuple<int, RichText> tcMemberFoundIsNotAbstractOrVirtual(string first, string second) {
   return new Tuple<int, RichText>(767, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcMemberFoundIsNotAbstractOrVirtual", ",,,{0},,,{1},,,", new object[] { first, second })));}
 
    public static Tuple<int, RichText> tcMemberFoundIsNotAbstractOrVirtual(RichText first, RichText second) {
   return RichMessage.numbered(new MemberFoundIsNotAbstractOrVirtualMessage(first, second));}
 
    /// <summary>
    /// The two ints are boxed into the object array as {1} and {2}, between the header at {0} and
    /// the strings at {3} and {4}. For ("h", 2, 3, "x", "y") the array is { "h", 2, 3, "x", "y" },
    /// so the order of the parameters must match the order of the placeholders in the pattern.
    /// </summary>
    public static Tuple<int, RichText> tcArgumentArityMismatch(string header, int expected, int actual, string first, string second) {
   return new Tuple<int, RichText>(768, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcArgumentArityMismatch", ",,,{0},,,{1},,,{2},,,{3},,,{4},,,", new object[] { header, expected, actual, first, second })));}
 
    /// <summary>
    /// The ints stay typed as int here and go, with the three RichText values, to
    /// ArgumentArityMismatchMessage in the same order as the string overload.
    /// </summary>
    public static Tuple<int, RichText> tcArgumentArityMismatch(RichText header, int expected, int actual, RichText first, RichText second) {
   return RichMessage.numbered(new ArgumentArityMismatchMessage(header, expected, actual, first, second));}
 
    /// <summary>
    /// Same five-argument layout as tcArgumentArityMismatch, but with its own key and number, 769.
    /// </summary>
    public static Tuple<int, RichText> tcArgumentArityMismatchOneOverload(string header, int expected, int actual, string first, string second) {
   return new Tuple<int, RichText>(769, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcArgumentArityMismatchOneOverload", ",,,{0},,,{1},,,{2},,,{3},,,{4},,,", new object[] { header, expected, actual, first, second })));}
 
    /// <summary>
    /// RichText form of 769, built through ArgumentArityMismatchOneOverloadMessage.
    /// </summary>
    public static Tuple<int, RichText> tcArgumentArityMismatchOneOverload(RichText header, int expected, int actual, RichText first, RichText second) {
   return RichMessage.numbered(new ArgumentArityMismatchOneOverloadMessage(header, expected, actual, first, second));}
 
    public static Tuple<int, RichText> tcSimpleMethodNameRequired() {
   return new Tuple<int, RichText>(770, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcSimpleMethodNameRequired", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 771 under key tcPredefinedTypeCannotBeUsedAsSuperType.
    /// </summary>
    public static Tuple<int, RichText> tcPredefinedTypeCannotBeUsedAsSuperType() {
   return new Tuple<int, RichText>(771, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcPredefinedTypeCannotBeUsedAsSuperType", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcNewMustBeUsedWithNamedType() {
   return new Tuple<int, RichText>(772, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNewMustBeUsedWithNamedType", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcCannotCreateExtensionOfSealedType() {
   return new Tuple<int, RichText>(773, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcCannotCreateExtensionOfSealedType", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcNoArgumentsForRecordValue() {
   return new Tuple<int, RichText>(774, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNoArgumentsForRecordValue", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 775 under key tcNoInterfaceImplementationForConstructionExpression.
    /// </summary>
    public static Tuple<int, RichText> tcNoInterfaceImplementationForConstructionExpression() {
   return new Tuple<int, RichText>(775, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNoInterfaceImplementationForConstructionExpression", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcObjectConstructionCanOnlyBeUsedInClassTypes() {
   return new Tuple<int, RichText>(776, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcObjectConstructionCanOnlyBeUsedInClassTypes", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcOnlySimpleBindingsCanBeUsedInConstructionExpressions() {
   return new Tuple<int, RichText>(777, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcOnlySimpleBindingsCanBeUsedInConstructionExpressions", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcObjectsMustBeInitializedWithObjectExpression() {
   return new Tuple<int, RichText>(778, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcObjectsMustBeInitializedWithObjectExpression", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcExpectedInterfaceType() {
   return new Tuple<int, RichText>(779, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcExpectedInterfaceType", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 780; the message takes no arguments, so the rejected arguments do not
    /// appear in the text.
    /// </summary>
    public static Tuple<int, RichText> tcConstructorForInterfacesDoNotTakeArguments() {
   return new Tuple<int, RichText>(780, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructorForInterfacesDoNotTakeArguments", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcConstructorRequiresArguments() {
   return new Tuple<int, RichText>(781, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructorRequiresArguments", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcNewRequiresObjectConstructor() {
   return new Tuple<int, RichText>(782, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNewRequiresObjectConstructor", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 783; the message takes no arguments, so it does not name which
    /// override is invalid.
    /// </summary>
    public static Tuple<int, RichText> tcAtLeastOneOverrideIsInvalid() {
   return new Tuple<int, RichText>(783, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcAtLeastOneOverrideIsInvalid", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// The text fills {0} and the result is paired with 784.
    /// </summary>
    public static Tuple<int, RichText> tcNumericLiteralRequiresModule(string text) {
   return new Tuple<int, RichText>(784, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcNumericLiteralRequiresModule", ",,,{0},,,", new object[] { text })));}
 
    /// <summary>
    /// RichText form of 784, built through NumericLiteralRequiresModuleMessage.
    /// </summary>
    public static Tuple<int, RichText> tcNumericLiteralRequiresModule(RichText text) {
   return RichMessage.numbered(new NumericLiteralRequiresModuleMessage(text));}
 
    /// <summary>
    /// Fixed text paired with 785 under key tcInvalidRecordConstruction.
    /// </summary>
    public static Tuple<int, RichText> tcInvalidRecordConstruction() {
   return new Tuple<int, RichText>(785, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcInvalidRecordConstruction", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcExpressionFormRequiresRecordTypes() {
   return new Tuple<int, RichText>(786, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcExpressionFormRequiresRecordTypes", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcInheritedTypeIsNotObjectModelType() {
   return new Tuple<int, RichText>(787, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcInheritedTypeIsNotObjectModelType", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcObjectConstructionExpressionCanOnlyImplementConstructorsInObjectModelTypes() {
   return new Tuple<int, RichText>(788, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcObjectConstructionExpressionCanOnlyImplementConstructorsInObjectModelTypes", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// Fixed text paired with 789 under key tcEmptyRecordInvalid.
    /// </summary>
    public static Tuple<int, RichText> tcEmptyRecordInvalid() {
   return new Tuple<int, RichText>(789, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcEmptyRecordInvalid", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// 790 and 791 are two separate fixed messages; only 790 uses the key
    /// tcTypeIsNotARecordTypeNeedConstructor.
    /// </summary>
    public static Tuple<int, RichText> tcTypeIsNotARecordTypeNeedConstructor() {
   return new Tuple<int, RichText>(790, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcTypeIsNotARecordTypeNeedConstructor", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcTypeIsNotARecordType() {
   return new Tuple<int, RichText>(791, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcTypeIsNotARecordType", ",,,", Array.Empty<object>())));}
 
    /// <summary>
    /// The last two messages, 792 for computation expressions and 793 for sequence expressions, are
    /// fixed texts told apart by key and number alone.
    /// </summary>
    public static Tuple<int, RichText> tcConstructIsAmbiguousInComputationExpression() {
   return new Tuple<int, RichText>(792, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructIsAmbiguousInComputationExpression", ",,,", Array.Empty<object>())));}
 
    public static Tuple<int, RichText> tcConstructIsAmbiguousInSequenceExpression() {
   return new Tuple<int, RichText>(793, RichTextModule.ofTag(TextTag.Text, FormatMessage("tcConstructIsAmbiguousInSequenceExpression", ",,,", Array.Empty<object>())));}
    }
}
