using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
namespace FSComp
{
  internal partial class CompilerMessages
  {
    internal sealed partial class StateMachineNotCompilableMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      /// <summary>
      /// Under Just My Code the debugger steps over this constructor, as it does for every
      /// constructor marked DebuggerNonUserCode in this file.
      /// </summary>
      [DebuggerNonUserCode]
      internal StateMachineNotCompilableMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      /// <summary>
      /// Rendering waits until a caller supplies the function, so building the message costs
      /// nothing if it is never shown. The rich-text argument is rendered only on each Invoke, and
      /// it is rendered again on every call.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        // The return value is the numbered form, a pair of a number and rich text. It is not a
        // plain string, so callers must treat it as a numbered diagnostic.
        return SR.reprStateMachineNotCompilable(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// Serializable only works if every captured field can be serialized too. A new field of a type
    /// that cannot be serialized makes serializing an instance fail.
    /// </summary>
    [Serializable]
    internal sealed class StateMachineNotCompilableNoAlternativeMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      /// <summary>
      /// This field is public and writable, but only the constructor sets it here. A change made
      /// after construction still affects the next Invoke, because reading happens then.
      /// </summary>
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal StateMachineNotCompilableNoAlternativeMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      /// <summary>
      /// The given function renders each captured rich-text argument. The formatted result comes
      /// from the SR method.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.reprStateMachineNotCompilableNoAlternative(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds two texts, which are rendered in field order on Invoke.
    /// </summary>
    [Serializable]
    internal sealed class UnknownDebugPointMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal UnknownDebugPointMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      /// <summary>
      /// C# evaluates arguments left to right, so Text is rendered before SecondText. A rendering
      /// function with side effects sees them in that order.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        // Swapping the two Invoke calls would swap the values in the formatted message, because
        // the SR method binds by position.
        return SR.ilxGenUnknownDebugPoint(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// This class returns a plain string rather than a numbered pair, so its result cannot go where
    /// the numbered form is expected.
    /// </summary>
    [Serializable]
    internal sealed class ResumableCodeInvokeNotReducedMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,string>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal ResumableCodeInvokeNotReducedMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      /// <summary>
      /// The return type is string, unlike most classes here. Changing it to the tuple form would
      /// need the matching SR method to change as well.
      /// </summary>
      public override string Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.reprResumableCodeInvokeNotReduced(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// Like ResumableCodeInvokeNotReducedMessage, this class yields only text and no number.
    /// </summary>
    [Serializable]
    internal sealed class ResumableCodeValueNoDefinitionMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,string>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal ResumableCodeValueNoDefinitionMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      /// <summary>
      /// Rendering happens once per Invoke, and the string from the SR method is returned
      /// unchanged.
      /// </summary>
      public override string Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.reprResumableCodeValueHasNoDefinition(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class FailedToInlineSuggestedValueMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal FailedToInlineSuggestedValueMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.optFailedToInlineSuggestedValue(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class AnonRecdDuplicateFieldMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal AnonRecdDuplicateFieldMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcAnonRecdDuplicateFieldId(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class AnonRecdTypeDuplicateFieldMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal AnonRecdTypeDuplicateFieldMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcAnonRecdTypeDuplicateFieldId(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class TraitIsStaticMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal TraitIsStaticMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcTraitIsStatic(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class TraitIsNotStaticMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal TraitIsNotStaticMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcTraitIsNotStatic(rich.Invoke(Text));
      }
    }
    
#if LEFT_OUT // these messages call SR methods that exist nowhere, and no message method builds them
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class UsingStaticAbstractInterfaceAsTypeMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal UsingStaticAbstractInterfaceAsTypeMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcUsingInterfaceWithStaticAbstractMethodAsType(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class TraitMultipleSupportTypesMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal TraitMultipleSupportTypesMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcTraitHasMultipleSupportTypes(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class MissingRequiredMembersMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal MissingRequiredMembersMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcMissingRequiredMembers(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class DuplicatedMethodParameterMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal DuplicatedMethodParameterMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.chkDuplicatedMethodParameter(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// The four ints are not rendered. They pass through to the SR method exactly as stored, after
    /// the single rendered text.
    /// </summary>
    [Serializable]
    internal sealed class DuplicateFileMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public int FirstValue;
      public int SecondValue;
      public int ThirdValue;
      public int FourthValue;
      [DebuggerNonUserCode]
      internal DuplicateFileMessage(Fantomas.FCS.Text.RichText text, int firstValue, int secondValue, int thirdValue, int fourthValue)
      {
        this.Text = text;
        this.FirstValue = firstValue;
        this.SecondValue = secondValue;
        this.ThirdValue = thirdValue;
        this.FourthValue = fourthValue;
      }
      /// <summary>
      /// Only Text goes through the rendering function. FirstValue to FourthValue keep their order,
      /// and reordering them would silently mislabel the numbers in the message.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.buildDuplicateFile(rich.Invoke(Text), FirstValue, SecondValue, ThirdValue, FourthValue);
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class CopyAndUpdateAllFieldsMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal CopyAndUpdateAllFieldsMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcCopyAndUpdateRecordChangesAllFields(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class AttributeAliasedMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal AttributeAliasedMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.chkAttributeAliased(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds three texts, rendered in field order and passed by position.
    /// </summary>
    [Serializable]
    internal sealed class MultipleRecdTypeChoiceMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      public Fantomas.FCS.Text.RichText ThirdText;
      [DebuggerNonUserCode]
      internal MultipleRecdTypeChoiceMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText, Fantomas.FCS.Text.RichText thirdText)
      {
        this.Text = text;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }
      /// <summary>
      /// The rendering function is called three times. Each call sees one field, in the order Text,
      /// SecondText, ThirdText.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcMultipleRecdTypeChoice(rich.Invoke(Text), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class MissingKeywordMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal MissingKeywordMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.parsMissingKeyword(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class NotTailRecursiveMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal NotTailRecursiveMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.chkNotTailRecursive(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// The two texts are rendered and passed by position. Swapping the fields would swap them in
    /// the message without any compile error.
    /// </summary>
    [Serializable]
    internal sealed class PickleFsharpCoreCompatibilityMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal PickleFsharpCoreCompatibilityMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.pickleFsharpCoreBackwardsCompatible(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// This class holds two rendered texts in a fixed order that is bound by position.
    /// </summary>
    [Serializable]
    internal sealed class MoreConcreteTiebreakerMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal MoreConcreteTiebreakerMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcMoreConcreteTiebreakerUsed(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// This class holds two rendered texts. Text fills the first parameter of the SR method and
    /// SecondText the second.
    /// </summary>
    [Serializable]
    internal sealed class GenericOverloadBypassedMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal GenericOverloadBypassedMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcGenericOverloadBypassed(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// Like MultipleRecdTypeChoiceMessage, this class holds three rendered texts in a fixed
    /// positional order.
    /// </summary>
    [Serializable]
    internal sealed class IndexedGetterSetterPropertyTypeMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      public Fantomas.FCS.Text.RichText ThirdText;
      [DebuggerNonUserCode]
      internal IndexedGetterSetterPropertyTypeMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText, Fantomas.FCS.Text.RichText thirdText)
      {
        this.Text = text;
        this.SecondText = secondText;
        this.ThirdText = thirdText;
      }
      /// <summary>
      /// The order Text, SecondText, ThirdText must match the parameter order of the SR method. A
      /// swap still compiles, because all three are strings after rendering.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.chkIndexedGetterAndSetterHaveSamePropertyType(rich.Invoke(Text), rich.Invoke(SecondText), rich.Invoke(ThirdText));
      }
    }
    
    /// <summary>
    /// This class holds one rendered text followed by two raw ints.
    /// </summary>
    [Serializable]
    internal sealed class TooManyMethodsMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public int FirstValue;
      public int SecondValue;
      [DebuggerNonUserCode]
      internal TooManyMethodsMessage(Fantomas.FCS.Text.RichText text, int firstValue, int secondValue)
      {
        this.Text = text;
        this.FirstValue = firstValue;
        this.SecondValue = secondValue;
      }
      /// <summary>
      /// FirstValue and SecondValue are passed unformatted. Only the text is rendered, so the
      /// number formatting is left to the SR method.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tooManyMethodsInDotNetTypeWritingAssembly(rich.Invoke(Text), FirstValue, SecondValue);
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class StaticAbstractInterfaceMembersMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal StaticAbstractInterfaceMembersMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.chkStaticAbstractInterfaceMembers(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// This class holds two rendered texts, passed by position.
    /// </summary>
    [Serializable]
    internal sealed class UnimplementedStaticAbstractTypeArgumentMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal UnimplementedStaticAbstractTypeArgumentMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.chkInterfaceWithUnimplementedStaticAbstractMemberUsedAsTypeArgument(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// The name includes NoArgsNoPat, but the class still holds two texts that are both rendered
    /// and passed.
    /// </summary>
    [Serializable]
    internal sealed class ActivePatternArgsCountNoArgsNoPatMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal ActivePatternArgsCountNoArgsNoPatMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcActivePatternArgsCountNotMatchNoArgsNoPat(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text and no count.
    /// </summary>
    [Serializable]
    internal sealed class ActivePatternArgsCountOnlyPatMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal ActivePatternArgsCountOnlyPatMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcActivePatternArgsCountNotMatchOnlyPat(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// ArgCount comes first here. This is unlike the other mixed classes, where the text comes
    /// before the numbers.
    /// </summary>
    [Serializable]
    internal sealed class ActivePatternArgsCountArgsMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public int ArgCount;
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal ActivePatternArgsCountArgsMessage(int argCount, Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.ArgCount = argCount;
        this.Text = text;
        this.SecondText = secondText;
      }
      /// <summary>
      /// ArgCount is passed raw in first position, and the two texts are rendered after it. The
      /// constructor takes the same order, so a caller must not put the count last.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcActivePatternArgsCountNotMatchArgs(ArgCount, rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// This class has the same shape as ActivePatternArgsCountArgsMessage, with the count first and
    /// then two rendered texts.
    /// </summary>
    [Serializable]
    internal sealed class ActivePatternArgsCountArgsAndPatMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public int ArgCount;
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal ActivePatternArgsCountArgsAndPatMessage(int argCount, Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.ArgCount = argCount;
        this.Text = text;
        this.SecondText = secondText;
      }
      /// <summary>
      /// The argument order is ArgCount, rendered Text, rendered SecondText. It matches the
      /// constructor and must match the SR method.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.tcActivePatternArgsCountNotMatchArgsAndPat(ArgCount, rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
    
    /// <summary>
    /// This class holds a single rendered text, and the result is the numbered form.
    /// </summary>
    [Serializable]
    internal sealed class HashDirectiveUnexpectedIdentifierMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      [DebuggerNonUserCode]
      internal HashDirectiveUnexpectedIdentifierMessage(Fantomas.FCS.Text.RichText text)
      {
        this.Text = text;
      }
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.featureParsedHashDirectiveUnexpectedIdentifier(rich.Invoke(Text));
      }
    }
    
    /// <summary>
    /// Number is passed through unrendered after the text.
    /// </summary>
    [Serializable]
    internal sealed class WarnDirectivesMustMatchMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public int Number;
      [DebuggerNonUserCode]
      internal WarnDirectivesMustMatchMessage(Fantomas.FCS.Text.RichText text, int number)
      {
        this.Text = text;
        this.Number = number;
      }
      /// <summary>
      /// Only Text is rendered. Number reaches the SR method as the same int given to the
      /// constructor.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.lexWarnDirectivesMustMatch(rich.Invoke(Text), Number);
      }
    }
    
    /// <summary>
    /// This class holds two texts that are rendered in order, first Text and then SecondText.
    /// </summary>
    [Serializable]
    internal sealed class LineDirectiveMappingNotUniqueMessage : FSharpFunc<FSharpFunc<Fantomas.FCS.Text.RichText,string>,Tuple<int,Fantomas.FCS.Text.RichText>>
    {
      public Fantomas.FCS.Text.RichText Text;
      public Fantomas.FCS.Text.RichText SecondText;
      [DebuggerNonUserCode]
      internal LineDirectiveMappingNotUniqueMessage(Fantomas.FCS.Text.RichText text, Fantomas.FCS.Text.RichText secondText)
      {
        this.Text = text;
        this.SecondText = secondText;
      }
      /// <summary>
      /// Because C# evaluates arguments left to right, Text is rendered before SecondText, and each
      /// is rendered once per call.
      /// </summary>
      public override Tuple<int,Fantomas.FCS.Text.RichText> Invoke(FSharpFunc<Fantomas.FCS.Text.RichText,string> rich)
      {
        return SR.lexLineDirectiveMappingIsNotUnique(rich.Invoke(Text), rich.Invoke(SecondText));
      }
    }
#endif
    
  }
  
}
