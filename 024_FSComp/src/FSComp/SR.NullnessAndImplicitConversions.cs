namespace FSComp {
  internal partial class CompilerMessages {
#if LEFT_OUT // these messages call SR methods that exist nowhere, and no message method builds them
    internal sealed partial class TcDowncastFromNullableToWithoutNullMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      /// <summary>
      /// The three parts go to rich one at a time, in the order First, Second, Third, because C#
      /// evaluates arguments left to right. The strings then fill the message in that same order.
      /// Keep the order if rich has side effects, such as counting or caching calls.
      /// </summary>
      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcDowncastFromNullableToWithoutNull(rich.Invoke(First), rich.Invoke(Second), rich.Invoke(Third));
      }
    }

    /// <summary>
    /// A serializable builder for a message with two parts. The result type pairs an int with
    /// RichText, so this message carries its error number. The parts are public, writable fields,
    /// so any change made before Invoke shows up in the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcDisallowedNullableApplicationMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      /// <summary>
      /// The constructor only stores its arguments. Null is not checked here, so a null part
      /// reaches rich only when Invoke runs.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcDisallowedNullableApplicationMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
      }

      /// <summary>
      /// Invoke can run any number of times. Each call renders both parts again with the rich it is
      /// given, so one builder can produce text for different renderers.
      /// </summary>
      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcDisallowedNullableApplication(rich.Invoke(FirstText), rich.Invoke(SecondText));
      }
    }

    /// <summary>
    /// The result of this builder is a plain string with no number paired with it. Callers must not
    /// expect the tuple shape that most builders in this class return.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CsTypeHasNullAsTrueValueMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, string> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CsTypeHasNullAsTrueValueMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      /// <summary>
      /// One call to rich per call to Invoke. Whatever rich returns for Text, including an empty
      /// string, is passed on as is.
      /// </summary>
      public override string Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.csTypeHasNullAsTrueValue(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Same shape as CsTypeHasNullAsTrueValueMessage: one part and a plain string result with no
    /// number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CsTypeHasNullAsExtraValueMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, string> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CsTypeHasNullAsExtraValueMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override string Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.csTypeHasNullAsExtraValue(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Two parts, rendered in the order FirstText then SecondText. The result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ChkInvalidFunctionParameterTypeMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChkInvalidFunctionParameterTypeMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.chkInvalidFunctionParameterType(rich.Invoke(FirstText), rich.Invoke(SecondText));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ChkInvalidFunctionReturnTypeMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChkInvalidFunctionReturnTypeMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.chkInvalidFunctionReturnType(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part. The result pairs a number with the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcRequireMergeSourcesOrBindNMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcRequireMergeSourcesOrBindNMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcRequireMergeSourcesOrBindN(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Three parts, rendered left to right into chkFeatureNotLanguageSupported. If they are
    /// reordered, the strings end up in the wrong places in the message.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ChkFeatureNotLanguageSupportedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      /// <summary>
      /// All three arguments are stored before the builder is used. No part is rendered at
      /// construction, so the cost of turning rich text into strings falls on Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChkFeatureNotLanguageSupportedMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.chkFeatureNotLanguageSupported(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ChkFeatureNotRuntimeSupportedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ChkFeatureNotRuntimeSupportedMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.chkFeatureNotRuntimeSupported(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TyprelInterfaceMemberNoMostSpecificImplementationMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TyprelInterfaceMemberNoMostSpecificImplementationMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.typrelInterfaceMemberNoMostSpecificImplementation(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Two parts, rendered in the order FirstText then SecondText.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FsiInvalidDirectiveMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FsiInvalidDirectiveMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.fsiInvalidDirective(rich.Invoke(FirstText), rich.Invoke(SecondText));
      }
    }

    /// <summary>
    /// The result is a plain string with no number. It is built from a single part.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptsCheckNullsMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, string> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OptsCheckNullsMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override string Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.optsCheckNulls(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Two parts. The result is a plain string with no number, unlike the tuple-returning builders.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FSharpBannerVersionMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, string> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FSharpBannerVersionMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
      }

      public override string Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.fSharpBannerVersion(rich.Invoke(FirstText), rich.Invoke(SecondText));
      }
    }

    /// <summary>
    /// One part. The result is a plain string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NativeResourceHeaderMalformedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, string> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NativeResourceHeaderMalformedMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override string Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.nativeResourceHeaderMalformed(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part. The result is a plain string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FormatDashItemMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, string> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FormatDashItemMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override string Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.formatDashItem(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcDuplicateExtensionMemberNamesMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcDuplicateExtensionMemberNamesMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcDuplicateExtensionMemberNames(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// The only builder here with four parts. They are rendered First through Fourth, and all four
    /// strings are passed in that order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TyprelInterfaceWithConcreteAndVariableMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      public global::Fantomas.FCS.Text.RichText FourthText;

      /// <summary>
      /// Each argument is stored in the field with the matching position. Invoke relies on that
      /// mapping when it renders the parts in order.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TyprelInterfaceWithConcreteAndVariableMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText, global::Fantomas.FCS.Text.RichText fourthText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
        this.FourthText = fourthText;
      }

      /// <summary>
      /// Four calls to rich happen before the message function runs. If rich throws on any part, no
      /// message is built.
      /// </summary>
      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.typrelInterfaceWithConcreteAndVariable(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText), rich.Invoke(FourthText));
      }
    }

    /// <summary>
    /// Three parts. This is the object-expression variant of the four-part builder above, and it
    /// has one part fewer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TyprelInterfaceWithConcreteAndVariableObjectExpressionMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TyprelInterfaceWithConcreteAndVariableObjectExpressionMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.typrelInterfaceWithConcreteAndVariableObjectExpression(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcLiteralFieldAssignmentWithArgMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcLiteralFieldAssignmentWithArgMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcLiteralFieldAssignmentWithArg(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcUnableToParseInterpolatedStringMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcUnableToParseInterpolatedStringMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcUnableToParseInterpolatedString(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Three rich-text parts plus a raw int. The int is kept apart from the texts because it is
    /// never rendered through rich.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScriptSdkNotDeterminedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      public int Number;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ScriptSdkNotDeterminedMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText, int number) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
        this.Number = number;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        // Number goes straight to scriptSdkNotDetermined without passing through rich. It is the
        // only part of these builders that is not RichText. The three texts are still rendered
        // left to right before the call.
        return global::FSComp.SR.scriptSdkNotDetermined(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText), Number);
      }
    }

#endif
    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScriptSdkNotDeterminedUnexpectedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ScriptSdkNotDeterminedUnexpectedMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.scriptSdkNotDeterminedUnexpected(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Three parts, rendered left to right.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcAmbiguousImplicitConversionMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcAmbiguousImplicitConversionMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcAmbiguousImplicitConversion(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }

    /// <summary>
    /// Two parts, rendered in the order FirstText then SecondText.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcSubsumptionImplicitConversionUsedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcSubsumptionImplicitConversionUsedMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcSubsumptionImplicitConversionUsed(rich.Invoke(FirstText), rich.Invoke(SecondText));
      }
    }

    /// <summary>
    /// Two parts, rendered in the order FirstText then SecondText.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcBuiltInImplicitConversionUsedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcBuiltInImplicitConversionUsedMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcBuiltInImplicitConversionUsed(rich.Invoke(FirstText), rich.Invoke(SecondText));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XmlDocBadlyFormedMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal XmlDocBadlyFormedMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.xmlDocBadlyFormed(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XmlDocInvalidParameterNameMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal XmlDocInvalidParameterNameMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.xmlDocInvalidParameterName(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XmlDocDuplicateParameterMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal XmlDocDuplicateParameterMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.xmlDocDuplicateParameter(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XmlDocUnresolvedCrossReferenceMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal XmlDocUnresolvedCrossReferenceMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.xmlDocUnresolvedCrossReference(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class XmlDocMissingParameterMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal XmlDocMissingParameterMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.xmlDocMissingParameter(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// Three parts, rendered left to right. The argument order must match the three placeholders in
    /// the message.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcImplicitConversionUsedForNonMethodArgMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcImplicitConversionUsedForNonMethodArgMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcImplicitConversionUsedForNonMethodArg(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }

    /// <summary>
    /// Same shape as the non-method-argument builder above: three parts, rendered left to right.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcImplicitConversionUsedForMethodArgMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText FirstText;

      public global::Fantomas.FCS.Text.RichText SecondText;

      public global::Fantomas.FCS.Text.RichText ThirdText;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcImplicitConversionUsedForMethodArgMessage(global::Fantomas.FCS.Text.RichText firstText, global::Fantomas.FCS.Text.RichText secondText, global::Fantomas.FCS.Text.RichText thirdText) {
        this.FirstText = firstText;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcImplicitConversionUsedForMethodArg(rich.Invoke(FirstText), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IlxgenInvalidConstructInStateMachineDuringCodegenMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IlxgenInvalidConstructInStateMachineDuringCodegenMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.ilxgenInvalidConstructInStateMachineDuringCodegen(rich.Invoke(Text));
      }
    }

    /// <summary>
    /// One part, and the result carries a number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TcInvalidResumableConstructMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      public global::Fantomas.FCS.Text.RichText Text;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TcInvalidResumableConstructMessage(global::Fantomas.FCS.Text.RichText text) {
        this.Text = text;
      }

      public override global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> Invoke(global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string> rich) {
        return global::FSComp.SR.tcInvalidResumableConstruct(rich.Invoke(Text));
      }
    }

    [global::System.Serializable]
    internal sealed partial class StateMachineNotCompilableMessage : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<global::Fantomas.FCS.Text.RichText, string>, global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>> {
      /// <summary>
      /// A single public, writable part. It is declared here so the class keeps the same function
      /// type as the other tuple-returning builders.
      /// </summary>
      public global::Fantomas.FCS.Text.RichText Text;
    }
  }
}
