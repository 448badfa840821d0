/*
 * Builds numbered diagnostics and a few plain strings about queries, provided types, parsing,
 * pickling and type checking. Each numbered method returns a tuple whose Item1 is a fixed integer
 * and whose Item2 is a RichText. That RichText comes from FormatMessage, which receives a resource
 * key, a pattern with one placeholder per argument, and the arguments boxed in an object array;
 * RichTextModule.ofTag then tags the result as TextTag.Text. Many methods have a second overload
 * that takes RichText instead of string and passes a CompilerMessages error object to
 * RichMessage.numbered, so those arguments are not formatted through FormatMessage here. The
 * string-returning methods give FormatMessage output with no number or tag, and no method keeps
 * state, so calls may come in any order.
 */
namespace FSComp;
internal partial class CompilerMessages {

    /// <summary>
    /// With no arguments, the method passes an empty object array and a pattern with no
    /// placeholders, so the text depends on the key alone. Item1 is 3147 and Item2 is that text
    /// tagged as TextTag.Text.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcNonSimpleLetBindingInQuery() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3147, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcNonSimpleLetBindingInQuery", @",,,", new object[] {})));}
    /// <summary>
    /// The three ints are boxed into the array in order, so a0 fills {0}, a1 fills {1} and a2 fills
    /// {2}. For example, etTooManyStaticParameters(4, 2, 1) yields Item1 3148 and text built from
    /// 4, 2 and 1 in those slots. Nothing checks which count is which, so swapped arguments give
    /// swapped numbers in the text.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> etTooManyStaticParameters(int a0, int a1, int a2) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3148, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("etTooManyStaticParameters", @",,,{0},,,{1},,,{2},,,", new object[] {a0,a1,a2})));}
    /// <summary>
    /// This is the string form of message 3149, where a0 is placed into {0}. A caller holding a
    /// RichText value binds to the overload below through C# overload resolution on the argument
    /// type.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> infosInvalidProvidedLiteralValue(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3149, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("infosInvalidProvidedLiteralValue", @",,,{0},,,", new object[] {a0})));}

    /// <summary>
    /// In the RichText form, no FormatMessage call and no number appear. The argument is wrapped in
    /// an InvalidProvidedLiteralError and RichMessage.numbered builds the tuple, so Item1 is
    /// whatever that path supplies.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> infosInvalidProvidedLiteralValue(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.InvalidProvidedLiteralError(a0)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> invalidPlatformTarget() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3150, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("invalidPlatformTarget", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcThisValueMayNotBeInlined() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3151, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcThisValueMayNotBeInlined", @",,,", new object[] {})));}
    /// <summary>
    /// Two strings fill {0} and {1} in array order. For example, etErasedTypeUsedInGeneration("A",
    /// "B") gives Item1 3152 with "A" in the first slot and "B" in the second.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> etErasedTypeUsedInGeneration(string a0, string a1) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3152, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("etErasedTypeUsedInGeneration", @",,,{0},,,{1},,,", new object[] {a0, a1})));}

    /// <summary>
    /// Both rich values go to ErasedTypeInGenerationError in the same order as the string
    /// overload's placeholders. When either overload is edited, keep their parameter order in step
    /// so the two paths describe the same roles.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> etErasedTypeUsedInGeneration(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.ErasedTypeInGenerationError(a0, a1)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcUnrecognizedQueryBinaryOperator() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3153, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcUnrecognizedQueryBinaryOperator", @",,,", new object[] {})));}
    /// <summary>
    /// The number 3155 follows 3153 directly, and no method here returns 3154. The numbers rise
    /// through the class, but their order does not show that every value in between is in use.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> crefNoSetOfHole() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3155, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("crefNoSetOfHole", @",,,", new object[] {})));}
    /// <summary>
    /// The FormatMessage string is returned as is, with no number and no TextTag wrapping, so
    /// callers get a string rather than a tuple.
    /// </summary>
    public static string nicePrintOtherOverloads1() {return FormatMessage("nicePrintOtherOverloads1", @",,,", new object[] {});}
    /// <summary>
    /// The count is boxed into {0}; a count of 3 puts 3 in that slot. Nothing here chooses between
    /// this method and nicePrintOtherOverloads1 by count, so that choice belongs to the caller.
    /// </summary>
    public static string nicePrintOtherOverloadsN(int a0) {return ((FormatMessage("nicePrintOtherOverloadsN", @",,,{0},,,", new object[] {a0})));}
    public static string erasedTo() {return FormatMessage("erasedTo", @",,,", new object[] {});}
    /// <summary>
    /// The string a0 fills {0} of message 3156. A RichText argument binds instead to the overload
    /// below, which builds an UnfinishedExpressionError.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsUnfinishedExpression(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3156, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsUnfinishedExpression", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsUnfinishedExpression(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.UnfinishedExpressionError(a0)); }

    /// <summary>
    /// Numbering jumps from 3156 to 3158 here, and no method in this class returns 3157.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsAttributeOnIncompleteCode() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3158, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsAttributeOnIncompleteCode", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsTypeNameCannotBeEmpty() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3159, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsTypeNameCannotBeEmpty", @",,,", new object[] {})));}
    /// <summary>
    /// The two strings fill {0} and {1} in array order. Their order must match the pattern, or the
    /// text swaps them, since both are plain strings and nothing tells them apart.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> buildProblemReadingAssembly(string a0, string a1) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3160, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("buildProblemReadingAssembly", @",,,{0},,,{1},,,", new object[] {a0, a1})));}

    /// <summary>
    /// The rich form builds an AssemblyReadProblemError from both values in the same order and
    /// makes no FormatMessage call.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> buildProblemReadingAssembly(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.AssemblyReadProblemError(a0, a1)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcTPFieldMustBeLiteral() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3161, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTPFieldMustBeLiteral", @",,,", new object[] {})));}
    /// <summary>
    /// Like descriptionUnavailable below, this method returns a bare string whose pattern has no
    /// placeholders and whose array is empty, so FormatMessage has nothing to substitute.
    /// </summary>
    public static string loadingDescription() {return FormatMessage("loadingDescription", @",,,", new object[] {});}
    public static string descriptionUnavailable() {return FormatMessage("descriptionUnavailable", @",,,", new object[] {});}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> chkTyparMultipleClassConstraints() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3162, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("chkTyparMultipleClassConstraints", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcMatchMayNotBeUsedWithQuery() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3163, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcMatchMayNotBeUsedWithQuery", @",,,", new object[] {})));}
    /// <summary>
    /// The arguments are of mixed types: a0 is a string and a1 an int, and both are boxed into the
    /// array, so a0 fills {0} and the int fills {1}. For example, ("op", 2) gives Item1 3164 with
    /// "op" in the first slot and 2 in the second.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> memberOperatorDefinitionWithNonTripleArgument(string a0, int a1) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3164, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("memberOperatorDefinitionWithNonTripleArgument", @",,,{0},,,{1},,,", new object[] {a0, a1})));}

    /// <summary>
    /// Only the first parameter is RichText here; the int stays an int and goes with it to
    /// MemberOperatorArgumentError. A call with a RichText first argument and an int second binds
    /// to this overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> memberOperatorDefinitionWithNonTripleArgument(Fantomas.FCS.Text.RichText a0, int a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.MemberOperatorArgumentError(a0, a1)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> cannotResolveNullableOperators(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3165, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("cannotResolveNullableOperators", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> cannotResolveNullableOperators(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.NullableOperatorResolutionError(a0)); }

    /// <summary>
    /// Message 3167 follows 3165 directly, and no method here returns 3166. The method fills {0}
    /// and {1} from a0 and a1.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcOperatorRequiresIn(string a0, string a1) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3167, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcOperatorRequiresIn", @",,,{0},,,{1},,,", new object[] {a0, a1})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcOperatorRequiresIn(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.OperatorRequiresInError(a0, a1)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsIllegalMemberVarInObjectImplementation() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3168, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsIllegalMemberVarInObjectImplementation", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcEmptyCopyAndUpdateRecordInvalid() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3169, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcEmptyCopyAndUpdateRecordInvalid", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsUnderscoreInvalidFieldName() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3170, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsUnderscoreInvalidFieldName", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcGeneratedTypesShouldBeInternalOrPrivate() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3171, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcGeneratedTypesShouldBeInternalOrPrivate", @",,,", new object[] {})));}
    /// <summary>
    /// Three strings fill {0}, {1} and {2} in order for message 3172. Item1 is fixed, so only the
    /// three values vary between calls.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> chkGetterAndSetterHaveSamePropertyType(string a0, string a1, string a2) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3172, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("chkGetterAndSetterHaveSamePropertyType", @",,,{0},,,{1},,,{2},,,", new object[] {a0, a1, a2})));}

    /// <summary>
    /// GetterSetterTypeMismatchError receives the three rich values in the same order as the string
    /// overload's placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> chkGetterAndSetterHaveSamePropertyType(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1, Fantomas.FCS.Text.RichText a2) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.GetterSetterTypeMismatchError(a0, a1, a2)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRuntimeSuppliedMethodCannotBeUsedInUserCode(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3173, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRuntimeSuppliedMethodCannotBeUsedInUserCode", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRuntimeSuppliedMethodCannotBeUsedInUserCode(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.RuntimeSuppliedMethodError(a0)); }

    /// <summary>
    /// The number 3174 is returned by this method,
    /// tcExceptionConstructorDoesNotHaveFieldWithGivenName, tcActivePatternsDoNotHaveFields and
    /// tcConstructorDoesNotHaveFieldWithGivenName. Item1 alone therefore does not tell these four
    /// apart; the key passed to FormatMessage differs for each.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcUnionCaseConstructorDoesNotHaveFieldWithGivenName(string a0, string a1) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3174, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcUnionCaseConstructorDoesNotHaveFieldWithGivenName", @",,,{0},,,{1},,,", new object[] {a0, a1})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcUnionCaseConstructorDoesNotHaveFieldWithGivenName(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.UnionCaseFieldNameError(a0, a1)); }

    /// <summary>
    /// This method shares 3174 with the union case method above but has its own key; a0 and a1 fill
    /// {0} and {1}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcExceptionConstructorDoesNotHaveFieldWithGivenName(string a0, string a1) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3174, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcExceptionConstructorDoesNotHaveFieldWithGivenName", @",,,{0},,,{1},,,", new object[] {a0, a1})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcExceptionConstructorDoesNotHaveFieldWithGivenName(Fantomas.FCS.Text.RichText a0, Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.ExceptionFieldNameError(a0, a1)); }

    /// <summary>
    /// This is the member of the 3174 group with no arguments: it has an empty array, no
    /// placeholders and no RichText overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcActivePatternsDoNotHaveFields() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3174, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcActivePatternsDoNotHaveFields", @",,,", new object[] {})));}
    /// <summary>
    /// It takes a single string for {0}, unlike the two-argument 3174 methods above, and pairs with
    /// the ConstructorFieldNameError overload below.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcConstructorDoesNotHaveFieldWithGivenName(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3174, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcConstructorDoesNotHaveFieldWithGivenName", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcConstructorDoesNotHaveFieldWithGivenName(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.ConstructorFieldNameError(a0)); }

    /// <summary>
    /// The string a0 fills {0} of message 3175, and the rich overload below builds a
    /// UnionCaseFieldDuplicateError.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcUnionCaseFieldCannotBeUsedMoreThanOnce(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3175, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcUnionCaseFieldCannotBeUsedMoreThanOnce", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcUnionCaseFieldCannotBeUsedMoreThanOnce(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.UnionCaseFieldDuplicateError(a0)); }

    /// <summary>
    /// The number 3176 is shared with tcFieldNameConflictsWithGeneratedNameForAnonymousField below.
    /// Each passes its own key and one string for {0}, so only the text, not Item1, separates them.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcFieldNameIsUsedModeThanOnce(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3176, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcFieldNameIsUsedModeThanOnce", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcFieldNameIsUsedModeThanOnce(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.FieldNameDuplicateError(a0)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcFieldNameConflictsWithGeneratedNameForAnonymousField(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3176, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcFieldNameConflictsWithGeneratedNameForAnonymousField", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcFieldNameConflictsWithGeneratedNameForAnonymousField(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.AnonymousFieldNameConflictError(a0)); }

    /// <summary>
    /// Messages 3177 through 3179 take no arguments and have no RichText overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tastConstantExpressionOverflow() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3177, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tastConstantExpressionOverflow", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcIllegalStructTypeForConstantExpression() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3178, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcIllegalStructTypeForConstantExpression", @",,,", new object[] {})));}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> fscSystemRuntimeInteropServicesIsRequired() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3179, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("fscSystemRuntimeInteropServicesIsRequired", @",,,", new object[] {})));}
    /// <summary>
    /// The string a0 fills {0} of message 3180, and the rich overload below passes its argument to
    /// ImplicitHeapAllocationError.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> abImplicitHeapAllocation(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3180, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("abImplicitHeapAllocation", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> abImplicitHeapAllocation(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.ImplicitHeapAllocationError(a0)); }

    /// <summary>
    /// This method returns an unnumbered string, while etErrorApplyingStaticArgumentsToMethod next
    /// to it wraps its own text as the 3181 tuple. The two methods use different keys.
    /// </summary>
    public static string estApplyStaticArgumentsForMethodNotImplemented() {return FormatMessage("estApplyStaticArgumentsForMethodNotImplemented", @",,,", new object[] {});}
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> etErrorApplyingStaticArgumentsToMethod() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3181, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("etErrorApplyingStaticArgumentsToMethod", @",,,", new object[] {})));}
    /// <summary>
    /// The string a0 is placed in {0}; with "@" as input, Item1 is 3182 and "@" fills that slot.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> pplexUnexpectedChar(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3182, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("pplexUnexpectedChar", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> pplexUnexpectedChar(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.UnexpectedCharError(a0)); }

    /// <summary>
    /// The token text a0 fills {0} of message 3183, and a RichText argument binds instead to the
    /// UnexpectedTokenError overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ppparsUnexpectedToken(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3183, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ppparsUnexpectedToken", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ppparsUnexpectedToken(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.UnexpectedTokenError(a0)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ppparsIncompleteExpression() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3184, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ppparsIncompleteExpression", @",,,", new object[] {})));}
    /// <summary>
    /// The string a0 fills {0} of message 3185, and the rich overload below builds a
    /// MissingTokenError.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ppparsMissingToken(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3185, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ppparsMissingToken", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ppparsMissingToken(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.MissingTokenError(a0)); }

    /// <summary>
    /// An int leads here: a0 is boxed as the first array element for {0}, then the strings a1 and
    /// a2 fill {1} and {2}. For example, (7, "x", "y") gives Item1 3186 with 7, "x" and "y" in that
    /// order.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> pickleMissingDefinition(int a0, string a1, string a2) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3186, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("pickleMissingDefinition", @",,,{0},,,{1},,,{2},,,", new object[] {a0, a1, a2})));}

    /// <summary>
    /// The int a0 passes unchanged ahead of the two rich values to MissingDefinitionError, in the
    /// same order as the string overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> pickleMissingDefinition(int a0, Fantomas.FCS.Text.RichText a1, Fantomas.FCS.Text.RichText a2) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.MissingDefinitionError(a0, a1, a2)); }

    /// <summary>
    /// Message 3187 takes one string for {0}; the next method, 3188, takes none and uses a
    /// different key.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkNotSufficientlyGenericBecauseOfScope(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3187, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("checkNotSufficientlyGenericBecauseOfScope", @",,,{0},,,", new object[] {a0})));}

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkNotSufficientlyGenericBecauseOfScope(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.NotGenericEnoughScopeError(a0)); }

    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkNotSufficientlyGenericBecauseOfScopeAnon() {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3188, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("checkNotSufficientlyGenericBecauseOfScopeAnon", @",,,", new object[] {})));}
    /// <summary>
    /// A string and then two ints fill {0}, {1} and {2}. For ("f", 2, 3), Item1 is 3189 and the
    /// text gets "f", 2 and 3 in that order; nothing checks the two counts against each other.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkRaiseFamilyFunctionArgumentCount(string a0, int a1, int a2) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3189, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("checkRaiseFamilyFunctionArgumentCount", @",,,{0},,,{1},,,{2},,,", new object[] {a0, a1, a2})));}

    /// <summary>
    /// Only a0 is RichText; a1 and a2 stay ints and go to RaiseFamilyArgumentCountError in the same
    /// order as the string overload's placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkRaiseFamilyFunctionArgumentCount(Fantomas.FCS.Text.RichText a0, int a1, int a2) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.RaiseFamilyArgumentCountError(a0, a1, a2)); }

    /// <summary>
    /// This method returns the highest number in the class, 3190, and a0 fills {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkLowercaseLiteralBindingInPattern(string a0) {return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3190, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("checkLowercaseLiteralBindingInPattern", @",,,{0},,,", new object[] {a0})));}

    /// <summary>
    /// The rich form passes a0 to LowercaseLiteralPatternError and returns the tuple that
    /// RichMessage.numbered builds, with no FormatMessage call.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> checkLowercaseLiteralBindingInPattern(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.LowercaseLiteralPatternError(a0)); }
}
