/*
 * Builds the diagnostic messages a compiler reports for record spreads, XML doc includes, extended
 * struct layout, closure-optimisation attributes, runtime-async IL checks, named-argument rules
 * and a native-pointer stackalloc check, plus three feature names. Most methods look up a message
 * by a string key through FormatMessage, tag the result as plain text and pair it with a fixed
 * diagnostic number in a Tuple. Methods that take arguments come in two overloads: a string one
 * that formats at once, and a RichText one that hands its arguments to a thunk object and returns
 * what RichMessage.numbered produces from it. The shown methods hold no fields of their own and
 * need no particular order of calls.
 */
namespace FSComp
{
#pragma warning disable 1591
    
    internal partial class CompilerMessages {
            /// <summary>
            /// Parameterless message: the args array is empty and the pattern has no placeholder,
            /// so the text depends only on the key. A caller reads the number 3895 from Item1 and
            /// the text from Item2.
            /// </summary>
            public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcAnonRecordExprSpreadSourceMustBeRecord() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3895, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcAnonRecordExprSpreadSourceMustBeRecord",",,,",new object[]{})) ); }

    /// <summary>
    /// Same shape as the method above; only the key and the number 3896 differ, so a caller can
    /// tell the two spread-source errors apart by number alone.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcAnonRecordExprSpreadSourceCannotBeNullable() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3896, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcAnonRecordExprSpreadSourceCannotBeNullable",",,,",new object[]{})) ); }

    /// <summary>
    /// Takes two strings. The pattern carries {0} and {1}, and the array holds a0 then a1 in that
    /// order, so swapping the arguments at a call site swaps where they appear in the text.
    /// Numbered 3897.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordTypeDefinitionSpreadFieldShadowsExplicitField(string a0,string a1) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3897, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRecordTypeDefinitionSpreadFieldShadowsExplicitField",",,,{0},,,{1},,,",new object[]{a0,a1})) ); }
    /// <summary>
    /// RichText overload of the same message. It neither calls FormatMessage nor writes 3897 here;
    /// it wraps a0 and a1 in a thunk, so the tuple it returns comes from that thunk and
    /// RichMessage.numbered rather than from this line.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordTypeDefinitionSpreadFieldShadowsExplicitField(Fantomas.FCS.Text.RichText a0,Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcRecordTypeDefinitionSpreadFieldShadowsExplicitFieldThunk(a0,a1)); }
    /// <summary>
    /// One-placeholder variant numbered 3898, with a0 filling {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExprSpreadFieldShadowsExplicitField(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3898, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRecordExprSpreadFieldShadowsExplicitField",",,,{0},,,",new object[]{a0})) ); }
    /// <summary>
    /// Single-argument counterpart of the RichText overload above; the thunk receives a0 alone.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExprSpreadFieldShadowsExplicitField(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcRecordExprSpreadFieldShadowsExplicitFieldThunk(a0)); }

    /// <summary>
    /// Message whose key is prefixed pars, numbered 3899, with no arguments.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsMissingSpreadSrcExpr() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3899, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsMissingSpreadSrcExpr",",,,",new object[]{})) ); }

    /// <summary>
    /// Next number after the one above, 3900, and likewise takes no arguments.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsMissingSpreadSrcTy() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3900, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsMissingSpreadSrcTy",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3901 with an empty argument array, so every call yields the same text for the key.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcTypeDefinitionIsCyclicThroughSpreads() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3901, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTypeDefinitionIsCyclicThroughSpreads",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3902; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsSpreadNotSupported() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3902, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsSpreadNotSupported",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3903; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> parsSpreadNotSupportedBeforeWith() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3903, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("parsSpreadNotSupportedBeforeWith",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3904; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExprSpreadWithCannotBeUsedWithSpreads() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3904, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRecordExprSpreadWithCannotBeUsedWithSpreads",",,,",new object[]{})) ); }

    /// <summary>
    /// Two-argument message numbered 3905. As with 3897, the array order a0, a1 decides which
    /// string fills {0} and which fills {1}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordTypeDefinitionSpreadFieldShadowsSpreadField(string a0,string a1) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3905, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRecordTypeDefinitionSpreadFieldShadowsSpreadField",",,,{0},,,{1},,,",new object[]{a0,a1})) ); }
    /// <summary>
    /// Passes both RichText arguments to its thunk in the same order as the string overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordTypeDefinitionSpreadFieldShadowsSpreadField(Fantomas.FCS.Text.RichText a0,Fantomas.FCS.Text.RichText a1) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcRecordTypeDefinitionSpreadFieldShadowsSpreadFieldThunk(a0,a1)); }
    /// <summary>
    /// Numbered 3906, with one string filling {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExplicitFieldShadowsSpreadField(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3906, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRecordExplicitFieldShadowsSpreadField",",,,{0},,,",new object[]{a0})) ); }
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExplicitFieldShadowsSpreadField(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcRecordExplicitFieldShadowsSpreadFieldThunk(a0)); }
    /// <summary>
    /// Numbered 3907, with one string filling {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExprSpreadFieldShadowsSpreadField(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3907, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcRecordExprSpreadFieldShadowsSpreadField",",,,{0},,,",new object[]{a0})) ); }
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcRecordExprSpreadFieldShadowsSpreadField(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcRecordExprSpreadFieldShadowsSpreadFieldThunk(a0)); }

    /// <summary>
    /// Returns a bare string rather than a numbered tuple. The result carries no diagnostic number,
    /// only the formatted text for the key, so it cannot stand where the tuple-returning methods
    /// are expected.
    /// </summary>
    public static string featureRecordSpreads() { return FormatMessage("featureRecordSpreads",",,,",new object[]{}); }

    /// <summary>
    /// Another bare feature-name string with no number and no arguments.
    /// </summary>
    public static string featureTypeArgumentDependencyOrdering() { return FormatMessage("featureTypeArgumentDependencyOrdering",",,,",new object[]{}); }

    /// <summary>
    /// Numbered 3908 with one string argument.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> xmlDocIncludeError(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3908, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocIncludeError",",,,{0},,,",new object[]{a0})) ); }
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> xmlDocIncludeError(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocIncludeErrorThunk(a0)); }

    /// <summary>
    /// Uses the same number 3908 as xmlDocIncludeError but a different key and three placeholders
    /// filled from a0, a1 and a2 in order, so the number alone does not show which of the two texts
    /// a caller got.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> xmlDocIncludeError2(string a0,string a1,string a2) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3908, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("xmlDocIncludeError2",",,,{0},,,{1},,,{2},,,",new object[]{a0,a1,a2})) ); }
    /// <summary>
    /// Three-argument RichText overload; the thunk receives a0, a1 and a2 in the same order as the
    /// string overload.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> xmlDocIncludeError2(Fantomas.FCS.Text.RichText a0,Fantomas.FCS.Text.RichText a1,Fantomas.FCS.Text.RichText a2) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.XmlDocIncludeError2Thunk(a0,a1,a2)); }

    /// <summary>
    /// Message whose key is prefixed lex, numbered 3909, with no arguments.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> lexColonDirectiveMustBeFirst() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3909, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("lexColonDirectiveMustBeFirst",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3910 and takes no arguments; it starts a run of layout messages that goes up to
    /// 3914.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcStructLayoutAndExtendedLayout() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3910, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcStructLayoutAndExtendedLayout",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3911; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcOnlyStructsCanHaveExtendedLayout() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3911, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcOnlyStructsCanHaveExtendedLayout",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3912; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcInvalidStructLayoutExtendedKind() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3912, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcInvalidStructLayoutExtendedKind",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3913; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcExtendedLayoutCannotBeUsedOnUnions() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3913, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcExtendedLayoutCannotBeUsedOnUnions",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3914; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcExtendedLayoutStructMustHaveInstanceField() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3914, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcExtendedLayoutStructMustHaveInstanceField",",,,",new object[]{})) ); }

    /// <summary>
    /// Its only argument is an int, not a string. It is boxed into the object array to fill {0},
    /// and no RichText overload is declared for it. Numbered 3915.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcTupleTypeExtensionTooManyElements(int a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3915, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcTupleTypeExtensionTooManyElements",",,,{0},,,",new object[]{a0})) ); }

    /// <summary>
    /// Numbered 3916; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcOptimizeClosureIfNotInlinedRequiresInlineIfLambdaAndMultiArg() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3916, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcOptimizeClosureIfNotInlinedRequiresInlineIfLambdaAndMultiArg",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3917; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> implMissingOptimizeClosureIfNotInlined() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3917, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("implMissingOptimizeClosureIfNotInlined",",,,",new object[]{})) ); }

    /// <summary>
    /// Message whose key is prefixed il, numbered 3918, with one string filling {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncSuspensionOutsideRuntimeAsync(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3918, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilRuntimeAsyncSuspensionOutsideRuntimeAsync",",,,{0},,,",new object[]{a0})) ); }
    /// <summary>
    /// RichText counterpart that gives its single argument to the matching thunk.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncSuspensionOutsideRuntimeAsync(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.IlRuntimeAsyncSuspensionOutsideRuntimeAsyncThunk(a0)); }
    /// <summary>
    /// Numbered 3919, with one string filling {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncLocalUsedAfterSuspension(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3919, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilRuntimeAsyncLocalUsedAfterSuspension",",,,{0},,,",new object[]{a0})) ); }
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncLocalUsedAfterSuspension(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.IlRuntimeAsyncLocalUsedAfterSuspensionThunk(a0)); }

    /// <summary>
    /// Numbered 3920; no placeholders, as are the next two messages.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncStackAllocation() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3920, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilRuntimeAsyncStackAllocation",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3921; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncSynchronizedMethod() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3921, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilRuntimeAsyncSynchronizedMethod",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3922; no placeholders.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> ilRuntimeAsyncSequenceNotStaticallyKnown() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3922, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("ilRuntimeAsyncSequenceNotStaticallyKnown",",,,",new object[]{})) ); }

    /// <summary>
    /// Numbered 3923, with one string filling {0}.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcMethodRequiresNamedArguments(string a0) { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3923, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("tcMethodRequiresNamedArguments",",,,{0},,,",new object[]{a0})) ); }
    /// <summary>
    /// RichText overload; the thunk receives a0 alone.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> tcMethodRequiresNamedArguments(Fantomas.FCS.Text.RichText a0) { return Fantomas.FCS.Text.RichMessage.numbered(new CompilerMessages.TcMethodRequiresNamedArgumentsThunk(a0)); }

    /// <summary>
    /// Numbered 3924, the highest number in this class part.
    /// </summary>
    public static global::System.Tuple<int,Fantomas.FCS.Text.RichText> chkNativePtrStackallocInHandler() { return new global::System.Tuple<int,Fantomas.FCS.Text.RichText>(3924, Fantomas.FCS.Text.RichTextModule.ofTag(Fantomas.FCS.Text.TextTag.Text,FormatMessage("chkNativePtrStackallocInHandler",",,,",new object[]{})) ); }

    /// <summary>
    /// Bare feature-name string like the two above: no number, no arguments.
    /// </summary>
    public static string featureReraiseInComputationExpressions() { return FormatMessage("featureReraiseInComputationExpressions",",,,",new object[]{}); }
    }

#pragma warning restore 1591
}
