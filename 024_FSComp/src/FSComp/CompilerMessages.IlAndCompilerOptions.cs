namespace FSComp
{
    using System;
    using Microsoft.FSharp.Core;
    using Fantomas.FCS.Text;

    internal partial class CompilerMessages
    {
#if LEFT_OUT // the string overload this message formats through (its number and pattern) exists nowhere
        /// <summary>
        /// The error number for this rich-text diagnostic is not a literal here.
        /// RichMessage.numbered returns the (number, text) pair built from the IlLabelNotFoundError
        /// value, so the argument stays RichText and never passes through FormatMessage as a
        /// string.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilLabelNotFound(Fantomas.FCS.Text.RichText text) => RichMessage.numbered(new IlLabelNotFoundError(text));        
#endif
        /// <summary>
        /// A numbered diagnostic pairs a fixed error number (973 here) with the formatted message,
        /// wrapped as a single TextTag.Text run. The array is written as new object[]{} because an
        /// empty new[]{} has no element type to infer and would not compile. The format ",,," has
        /// no placeholder, which matches the empty argument list.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilIncorrectNumberOfTypeArguments() => new Tuple<int, Fantomas.FCS.Text.RichText>(973, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilIncorrectNumberOfTypeArguments", ",,,",new object[]{})));
        /// <summary>
        /// This message has no error number in either overload. The string form returns bare text,
        /// and the RichText overload returns RichText rather than a tuple. The format has one
        /// placeholder, {0}, and text fills it.
        /// </summary>
        public static string ilDynamicInvocationNotSupported(string text) => FormatMessage("ilDynamicInvocationNotSupported", ",,,{0},,,",new[] { text });
        
        /// <summary>
        /// This unnumbered rich counterpart goes through RichMessage.text rather than
        /// RichMessage.numbered, so no number is attached.
        /// </summary>
        public static Fantomas.FCS.Text.RichText ilDynamicInvocationNotSupported(Fantomas.FCS.Text.RichText text) => RichMessage.text(new IlDynamicInvocationError(text));        
        /// <summary>
        /// Each method writes its error number as a literal, and the key passed to FormatMessage is
        /// spelled like the method name. Renaming the method or the key leaves the number
        /// unchanged, and the key has to stay equal to the message it looks up.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilAddressOfLiteralFieldIsInvalid() => new Tuple<int, Fantomas.FCS.Text.RichText>(975, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilAddressOfLiteralFieldIsInvalid", ",,,",new object[]{})));
        /// <summary>
        /// The string and RichText overloads share a name and differ only in argument type, so the
        /// compiler picks one by the static type of text. The string form hard-codes 976, while the
        /// RichText form gets its number through RichMessage.numbered. The two numbers are not tied
        /// to a shared constant, so changing one does not change the other.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilAddressOfValueHereIsInvalid(string text) => new Tuple<int, Fantomas.FCS.Text.RichText>(976, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilAddressOfValueHereIsInvalid", ",,,{0},,,",new[] { text })));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilAddressOfValueHereIsInvalid(Fantomas.FCS.Text.RichText text) => RichMessage.numbered(new IlAddressOfValueInvalidError(text));        
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilCustomMarshallersCannotBeUsedInFSharp() => new Tuple<int, Fantomas.FCS.Text.RichText>(980, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilCustomMarshallersCannotBeUsedInFSharp", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilMarshalAsAttributeCannotBeDecoded() => new Tuple<int, Fantomas.FCS.Text.RichText>(981, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilMarshalAsAttributeCannotBeDecoded", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilSignatureForExternalFunctionContainsTypeParameters() => new Tuple<int, Fantomas.FCS.Text.RichText>(982, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilSignatureForExternalFunctionContainsTypeParameters", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilDllImportAttributeCouldNotBeDecoded() => new Tuple<int, Fantomas.FCS.Text.RichText>(983, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilDllImportAttributeCouldNotBeDecoded", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilLiteralFieldsCannotBeSet() => new Tuple<int, Fantomas.FCS.Text.RichText>(984, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilLiteralFieldsCannotBeSet", ",,,",new object[]{})));
        /// <summary>
        /// As with the other paired overloads, the literal 985 here is independent of the number
        /// the RichText overload below produces.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilStaticMethodIsNotLambda(string text) => new Tuple<int, Fantomas.FCS.Text.RichText>(985, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilStaticMethodIsNotLambda", ",,,{0},,,",new[] { text })));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilStaticMethodIsNotLambda(Fantomas.FCS.Text.RichText text) => RichMessage.numbered(new IlStaticMethodNotLambdaError(text));        
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilMutableVariablesCannotEscapeMethod() => new Tuple<int, Fantomas.FCS.Text.RichText>(986, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilMutableVariablesCannotEscapeMethod", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilUnexpectedUnrealizedValue() => new Tuple<int, Fantomas.FCS.Text.RichText>(987, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilUnexpectedUnrealizedValue", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilMainModuleEmpty() => new Tuple<int, Fantomas.FCS.Text.RichText>(988, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilMainModuleEmpty", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilTypeCannotBeUsedForLiteralField() => new Tuple<int, Fantomas.FCS.Text.RichText>(989, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilTypeCannotBeUsedForLiteralField", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilUnexpectedGetSetAnnotation() => new Tuple<int, Fantomas.FCS.Text.RichText>(990, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilUnexpectedGetSetAnnotation", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilFieldOffsetAttributeCouldNotBeDecoded() => new Tuple<int, Fantomas.FCS.Text.RichText>(991, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilFieldOffsetAttributeCouldNotBeDecoded", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilStructLayoutAttributeCouldNotBeDecoded() => new Tuple<int, Fantomas.FCS.Text.RichText>(992, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilStructLayoutAttributeCouldNotBeDecoded", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilDefaultAugmentationAttributeCouldNotBeDecoded() => new Tuple<int, Fantomas.FCS.Text.RichText>(993, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilDefaultAugmentationAttributeCouldNotBeDecoded", ",,,",new object[]{})));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> ilReflectedDefinitionsCannotUseSliceOperator() => new Tuple<int, Fantomas.FCS.Text.RichText>(994, RichTextModule.ofTag(TextTag.Text, FormatMessage("ilReflectedDefinitionsCannotUseSliceOperator", ",,,",new object[]{})));
        /// <summary>
        /// Three arguments fill {0}, {1} and {2} in the order given. For example, ("a", "b", "c")
        /// puts "a" in {0} and "c" in {2}. Reordering the parameters or the array changes which
        /// text lands in which slot. Adding a parameter needs both a new placeholder in the format
        /// and a new array element.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> packageManagerUnknown(string firstText, string secondText, string thirdText) => new Tuple<int, Fantomas.FCS.Text.RichText>(998, RichTextModule.ofTag(TextTag.Text, FormatMessage("packageManagerUnknown", ",,,{0},,,{1},,,{2},,,",new[] { firstText, secondText, thirdText })));
        /// <summary>
        /// This rich form takes the same three arguments in the same order as the string form
        /// above.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> packageManagerUnknown(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText, Fantomas.FCS.Text.RichText thirdText) => RichMessage.numbered(new PackageManagerUnknownError(firstText, secondText, thirdText));       
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> packageManagerError(string text) => new Tuple<int, Fantomas.FCS.Text.RichText>(999, RichTextModule.ofTag(TextTag.Text, FormatMessage("packageManagerError", ",,,{0},,,",new[] { text })));
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> packageManagerError(Fantomas.FCS.Text.RichText text) => RichMessage.numbered(new PackageManagerError(text));
        /// <summary>
        /// The code page is an int and text is a string, so new[] would find no common element type
        /// for them. The array is therefore typed object[], and the int is boxed. The code page
        /// fills {0} and text fills {1}, under number 1000.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> optsProblemWithCodepage(int codePage, string text) => new Tuple<int, Fantomas.FCS.Text.RichText>(1000, RichTextModule.ofTag(TextTag.Text, FormatMessage("optsProblemWithCodepage", ",,,{0},,,{1},,,",new object[] { codePage, text })));
        /// <summary>
        /// In the rich overload only text is RichText; codePage stays an int.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> optsProblemWithCodepage(int codePage, Fantomas.FCS.Text.RichText text) => RichMessage.numbered(new OptsCodePageProblemError(codePage, text));
        /// <summary>
        /// From here, most entries are command-line option help: plain strings with no error number
        /// and no tuple. Entries with no argument pass an empty object[] to match the
        /// placeholder-free ",,," format. The spaces before the comma are layout only.
        /// </summary>
        public static string optsCopyright() => FormatMessage("optsCopyright", ",,,"     ,new object[]{});
        public static string optsCopyrightCommunity() => FormatMessage("optsCopyrightCommunity", ",,,"     ,new object[]{});
        public static string optsNameOfOutputFile() => FormatMessage("optsNameOfOutputFile", ",,,"     ,new object[]{});
        public static string optsBuildConsole() => FormatMessage("optsBuildConsole", ",,,"     ,new object[]{});
        public static string optsBuildWindows() => FormatMessage("optsBuildWindows", ",,,"     ,new object[]{});
        public static string optsBuildLibrary() => FormatMessage("optsBuildLibrary", ",,,"     ,new object[]{});
        public static string optsBuildModule() => FormatMessage("optsBuildModule", ",,,"     ,new object[]{});
        /// <summary>
        /// This help text takes one argument in {0}. Its RichText overload below is unnumbered and
        /// goes through RichMessage.text.
        /// </summary>
        public static string optsDelaySign(string text) => FormatMessage("optsDelaySign", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsDelaySign(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsDelaySignFlag(text));
        public static string optsPublicSign(string text) => FormatMessage("optsPublicSign", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsPublicSign(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsPublicSignFlag(text));
        public static string optsWriteXml() => FormatMessage("optsWriteXml", ",,,"     ,new object[]{});
        public static string optsStrongKeyFile() => FormatMessage("optsStrongKeyFile", ",,,"     ,new object[]{});
        public static string optsStrongKeyContainer() => FormatMessage("optsStrongKeyContainer", ",,,"     ,new object[]{});
        public static string optsCompressMetadata(string text) => FormatMessage("optsCompressMetadata", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsCompressMetadata(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsCompressMetadataFlag(text));
        public static string optsPlatform() => FormatMessage("optsPlatform", ",,,"     ,new object[]{});
        public static string optsNoOpt() => FormatMessage("optsNoOpt", ",,,"     ,new object[]{});
        public static string optsNoInterface() => FormatMessage("optsNoInterface", ",,,"     ,new object[]{});
        public static string optsSig() => FormatMessage("optsSig", ",,,"     ,new object[]{});
        public static string optsAllSigs() => FormatMessage("optsAllSigs", ",,,"     ,new object[]{});
        public static string optsReference() => FormatMessage("optsReference", ",,,"     ,new object[]{});
        public static string optsCompilerTool() => FormatMessage("optsCompilerTool", ",,,"     ,new object[]{});
        public static string optsWin32icon() => FormatMessage("optsWin32icon", ",,,"     ,new object[]{});
        public static string optsWin32res() => FormatMessage("optsWin32res", ",,,"     ,new object[]{});
        public static string optsWin32manifest() => FormatMessage("optsWin32manifest", ",,,"     ,new object[]{});
        public static string optsNowin32manifest() => FormatMessage("optsNowin32manifest", ",,,"     ,new object[]{});
        public static string optsEmbedAllSource(string text) => FormatMessage("optsEmbedAllSource", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsEmbedAllSource(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsEmbedAllSourceFlag(text));
        public static string optsEmbedSource() => FormatMessage("optsEmbedSource", ",,,"     ,new object[]{});
        public static string optsSourceLink() => FormatMessage("optsSourceLink", ",,,"     ,new object[]{});
        /// <summary>
        /// Unlike the option help strings around it, this entry is a numbered diagnostic (1001) and
        /// returns a tuple.
        /// </summary>
        public static System.Tuple<int, Fantomas.FCS.Text.RichText> optsPdbMatchesOutputFileName() => new Tuple<int, Fantomas.FCS.Text.RichText>(1001, RichTextModule.ofTag(TextTag.Text, FormatMessage("optsPdbMatchesOutputFileName", ",,,",new object[]{})));
        /// <summary>
        /// Although its key is not an option name, this entry has the same shape as the help
        /// strings: a plain string with no number and no argument.
        /// </summary>
        public static string srcFileTooLarge() => FormatMessage("srcFileTooLarge", ",,,"     ,new object[]{});
        public static string optsResource() => FormatMessage("optsResource", ",,,"     ,new object[]{});
        public static string optsLinkresource() => FormatMessage("optsLinkresource", ",,,"     ,new object[]{});
        public static string optsDebugPM(string text) => FormatMessage("optsDebugPM", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsDebugPM(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsDebugPmFlag(text));
        public static string optsDebug(string text) => FormatMessage("optsDebug", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsDebug(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsDebugFormatFlag(text));
        public static string optsOptimize(string text) => FormatMessage("optsOptimize", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsOptimize(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsOptimizeFlag(text));
        public static string optsTailcalls(string text) => FormatMessage("optsTailcalls", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsTailcalls(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsTailcallsFlag(text));
        public static string optsDeterministic(string text) => FormatMessage("optsDeterministic", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsDeterministic(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsDeterministicFlag(text));
        public static string optsRealsig(string text) => FormatMessage("optsRealsig", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsRealsig(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsRealsigFlag(text));
        public static string optsRefOnly(string text) => FormatMessage("optsRefOnly", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsRefOnly(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsRefOnlyFlag(text));
        public static string optsRefOut() => FormatMessage("optsRefOut", ",,,"     ,new object[]{});
        public static string optsPathMap() => FormatMessage("optsPathMap", ",,,"     ,new object[]{});
        public static string optsCrossoptimize(string text) => FormatMessage("optsCrossoptimize", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsCrossoptimize(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsCrossoptimizeFlag(text));
        public static string optsReflectionFree() => FormatMessage("optsReflectionFree", ",,,"     ,new object[]{});
        public static string optsWarnaserrorPM(string text) => FormatMessage("optsWarnaserrorPM", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsWarnaserrorPM(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsWarnaserrorPmFlag(text));
        public static string optsWarnaserror() => FormatMessage("optsWarnaserror", ",,,"     ,new object[]{});
        public static string optsWarn() => FormatMessage("optsWarn", ",,,"     ,new object[]{});
        public static string optsNowarn() => FormatMessage("optsNowarn", ",,,"     ,new object[]{});
        public static string optsWarnOn() => FormatMessage("optsWarnOn", ",,,"     ,new object[]{});
        public static string optsChecked(string text) => FormatMessage("optsChecked", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsChecked(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsCheckedFlag(text));
        public static string optsDefine() => FormatMessage("optsDefine", ",,,"     ,new object[]{});
        public static string optsNologo() => FormatMessage("optsNologo", ",,,"     ,new object[]{});
        public static string optsHelp() => FormatMessage("optsHelp", ",,,"     ,new object[]{});
        public static string optsVersion() => FormatMessage("optsVersion", ",,,"     ,new object[]{});
        public static string optsResponseFile() => FormatMessage("optsResponseFile", ",,,"     ,new object[]{});
        public static string optsCodepage() => FormatMessage("optsCodepage", ",,,"     ,new object[]{});
        public static string optsClearResultsCache() => FormatMessage("optsClearResultsCache", ",,,"     ,new object[]{});
        public static string optsTypecheckOnly() => FormatMessage("optsTypecheckOnly", ",,,"     ,new object[]{});
        public static string optsUtf8output() => FormatMessage("optsUtf8output", ",,,"     ,new object[]{});
        public static string optsFullpaths() => FormatMessage("optsFullpaths", ",,,"     ,new object[]{});
        public static string optsLib() => FormatMessage("optsLib", ",,,"     ,new object[]{});
        public static string optsBaseaddress() => FormatMessage("optsBaseaddress", ",,,"     ,new object[]{});
        public static string optsChecksumAlgorithm() => FormatMessage("optsChecksumAlgorithm", ",,,"     ,new object[]{});
        public static string optsNoframework() => FormatMessage("optsNoframework", ",,,"     ,new object[]{});
        public static string optsStandalone() => FormatMessage("optsStandalone", ",,,"     ,new object[]{});
        public static string optsStaticlink() => FormatMessage("optsStaticlink", ",,,"     ,new object[]{});
        public static string optsResident() => FormatMessage("optsResident", ",,,"     ,new object[]{});
        public static string optsPdb() => FormatMessage("optsPdb", ",,,"     ,new object[]{});
        public static string optsSimpleresolution() => FormatMessage("optsSimpleresolution", ",,,"     ,new object[]{});
        /// <summary>
        /// The option name passed in fills the single {0} slot of the short-form text.
        /// </summary>
        public static string optsShortFormOf(string text) => FormatMessage("optsShortFormOf", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsShortFormOf(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsShortFormOfFlag(text));
        /// <summary>
        /// The same option has two separate keys, one for the deprecation message and one for its
        /// help description.
        /// </summary>
        public static string optsClirootDeprecatedMsg() => FormatMessage("optsClirootDeprecatedMsg", ",,,"     ,new object[]{});
        public static string optsClirootDescription() => FormatMessage("optsClirootDescription", ",,,"     ,new object[]{});
        /// <summary>
        /// These are the headings for groups in the help listing. They take no arguments and carry
        /// no number.
        /// </summary>
        public static string optsHelpBannerOutputFiles() => FormatMessage("optsHelpBannerOutputFiles", ",,,"     ,new object[]{});
        public static string optsHelpBannerInputFiles() => FormatMessage("optsHelpBannerInputFiles", ",,,"     ,new object[]{});
        public static string optsHelpBannerResources() => FormatMessage("optsHelpBannerResources", ",,,"     ,new object[]{});
        public static string optsHelpBannerCodeGen() => FormatMessage("optsHelpBannerCodeGen", ",,,"     ,new object[]{});
        public static string optsHelpBannerAdvanced() => FormatMessage("optsHelpBannerAdvanced", ",,,"     ,new object[]{});
        public static string optsHelpBannerMisc() => FormatMessage("optsHelpBannerMisc", ",,,"     ,new object[]{});
        public static string optsHelpBannerLanguage() => FormatMessage("optsHelpBannerLanguage", ",,,"     ,new object[]{});
        public static string optsHelpBannerErrsAndWarns() => FormatMessage("optsHelpBannerErrsAndWarns", ",,,"     ,new object[]{});
        public static string optsInternalNoDescription(string text) => FormatMessage("optsInternalNoDescription", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsInternalNoDescription(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsInternalNoDescriptionFlag(text));
        public static string optsDCLONoDescription(string text) => FormatMessage("optsDCLONoDescription", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsDCLONoDescription(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsDcloNoDescriptionFlag(text));
        /// <summary>
        /// firstText fills {0} and secondText fills {1}. The rich overload below takes its two
        /// arguments in the same order.
        /// </summary>
        public static string optsDCLODeprecatedSuggestAlternative(string firstText, string secondText) => FormatMessage("optsDCLODeprecatedSuggestAlternative", ",,,{0},,,{1},,,",new[] { firstText, secondText });
        public static Fantomas.FCS.Text.RichText optsDCLODeprecatedSuggestAlternative(Fantomas.FCS.Text.RichText firstText, Fantomas.FCS.Text.RichText secondText) => RichMessage.text(new OptsDcloDeprecatedSuggestAlternativeFlag(firstText, secondText));
        public static string optsDCLOHtmlDoc(string text) => FormatMessage("optsDCLOHtmlDoc", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsDCLOHtmlDoc(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsDcloHtmlDocFlag(text));
        public static string optsConsoleColors(string text) => FormatMessage("optsConsoleColors", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsConsoleColors(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsConsoleColorsFlag(text));
        public static string optsUseHighEntropyVA(string text) => FormatMessage("optsUseHighEntropyVA", ",,,{0},,,",new[] { text });
        public static Fantomas.FCS.Text.RichText optsUseHighEntropyVA(Fantomas.FCS.Text.RichText text) => RichMessage.text(new OptsUseHighEntropyVaFlag(text));
        public static string optsSubSystemVersion() => FormatMessage("optsSubSystemVersion", ",,,"     ,new object[]{});
        public static string optsTargetProfile() => FormatMessage("optsTargetProfile", ",,,"     ,new object[]{});
        /// <summary>
        /// This returns a plain string, with text filling the single {0} slot and no error number.
        /// </summary>
        public static string optsEmitDebugInfoInQuotations(string text) => FormatMessage("optsEmitDebugInfoInQuotations", ",,,{0},,,",new[] { text });
    }
}
