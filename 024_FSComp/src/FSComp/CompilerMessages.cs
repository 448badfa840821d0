/*
 * Produces diagnostic messages for a group of checks, pairing each one with a fixed numeric code
 * so that a caller gets both the code and the display text from one call. A string-argument method
 * puts its arguments into an object array and passes them to FormatMessage together with a message
 * key and a template string. It then wraps the resulting string as RichText tagged TextTag.Text
 * and returns it in a Tuple whose Item1 is the code. Where a method also has a RichText overload,
 * that overload does no formatting here. Instead it hands a Deferred object holding its arguments
 * to RichMessage.numbered, so the rich arguments are kept rather than flattened to strings. Two
 * methods, chkUnionCaseCompiledForm and chkUnionCaseDefaultAugmentation, return the formatted
 * string alone with no code, and the class holds no state, so calls may come in any order.
 */
using Microsoft.FSharp.Core;

namespace FSComp
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    [global::System.Serializable]
    internal partial class CompilerMessages
    {
        /// <summary>
        /// Code 414 with no arguments: FormatMessage gets the key chkSplicingOnlyInQuotations, its
        /// template and an empty args array, so there is nothing to place into the text, and the
        /// method returns the pair (414, RichText).
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkSplicingOnlyInQuotations()
        {
            // This becomes Item1 of the returned tuple. The code is written out per method and not
            // derived from anything, so changing it changes the number reported for this message
            // and nothing else.
            int number = 414;
            // With TextTag.Text, the whole formatted string becomes a single run under one tag,
            // because ofTag is given the string in one piece rather than split into spans.
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            // The array is empty because this template has no {0}-style markers. It is still built
            // so that FormatMessage is called the same way as in the methods that do take
            // arguments.
            object[] args = new object[] { };
            // The first string passed matches the method name and serves as the key, and the
            // second is the template. FormatMessage runs before ofTag, so the RichText wraps text
            // that is already formatted.
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkSplicingOnlyInQuotations", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,35,,,11,,,12,,,19,,,34,,,13,,,14,,,18", args));
            // Item1 is the code and Item2 the message. A new immutable Tuple is made on each call,
            // so a caller can keep it without it being changed by later calls.
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// This follows the same steps as chkSplicingOnlyInQuotations, with code 415 and its own
        /// key and template. With no arguments, the text depends only on what FormatMessage returns
        /// for this key and template.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoFirstClassSplicing()
        {
            int number = 415;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoFirstClassSplicing", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,17,,,18,,,19,,,34,,,20,,,21", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 416, with no parameters. Two calls therefore pass FormatMessage the same key, the
        /// same template and an empty args array, and both return the code 416.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoFirstClassAddressOf()
        {
            int number = 416;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoFirstClassAddressOf", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,21,,,22,,,23,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 417: a no-argument message built the same way, with an empty args array passed to
        /// FormatMessage.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoFirstClassRethrow()
        {
            int number = 417;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoFirstClassRethrow", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,21,,,19,,,34,,,22,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// String form of a one-argument message with code 418. a0 goes into args[0], which lines
        /// up with the single {0} marker in the template. For example, chkNoByrefAtThisPoint("v")
        /// passes args = { "v" } and returns (418, RichText).
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoByrefAtThisPoint(string a0)
        {
            int number = 418;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            // a0 must stay at index 0, because the template refers to it as {0}. Adding a value in
            // front of it would shift which value the marker refers to.
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoByrefAtThisPoint", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,{0},,,20,,,21,,,23,,,34,,,37,,,35,,,9,,,10,,,22,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText overload of chkNoByrefAtThisPoint. It sets no code and calls no FormatMessage
        /// itself. It wraps a0 in a DeferredChkNoByrefAtThisPoint and returns whatever
        /// RichMessage.numbered produces from that object, so a0 stays RichText instead of becoming
        /// a string here.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoByrefAtThisPoint(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkNoByrefAtThisPoint(a0));
        }

        /// <summary>
        /// Code 419 with no arguments; the only differences from the other no-argument methods are
        /// the key and the template.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkLimitationsOfBaseKeyword()
        {
            int number = 419;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkLimitationsOfBaseKeyword", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,20,,,21,,,22,,,23,,,24,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 421 with one argument placed at {0}. The RichText overload below does not call this
        /// method, so edits to this template or code do not reach that overload through here.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressOfAtThisPoint(string a0)
        {
            int number = 421;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            // The template has exactly one {0} marker, matching the single entry in args.
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoAddressOfAtThisPoint", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,{0},,,20,,,21,,,22,,,23,,,34,,,37,,,35,,,9,,,10,,,23,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Deferred counterpart of the string form above. a0 goes into
        /// DeferredChkNoAddressOfAtThisPoint, and RichMessage.numbered builds the returned tuple
        /// from it.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressOfAtThisPoint(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkNoAddressOfAtThisPoint(a0));
        }

        /// <summary>
        /// Code 422 with one string argument. It is stored in args[0] to match {0} in the template,
        /// then formatted and wrapped like the other one-argument methods.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressStaticFieldAtThisPoint(string a0)
        {
            int number = 422;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoAddressStaticFieldAtThisPoint", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,{0},,,20,,,21,,,22,,,23,,,34,,,37,,,35,,,9,,,10,,,24,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Hands a0 to DeferredChkNoAddressStaticFieldAtThisPoint for RichMessage.numbered, so this
        /// method makes no FormatMessage call.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressStaticFieldAtThisPoint(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkNoAddressStaticFieldAtThisPoint(a0));
        }

        /// <summary>
        /// Code 423; a0 is the only value the template refers to, through {0}. For example,
        /// chkNoAddressFieldAtThisPoint("f") passes args = { "f" }.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressFieldAtThisPoint(string a0)
        {
            int number = 423;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoAddressFieldAtThisPoint", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,{0},,,20,,,21,,,22,,,23,,,34,,,37,,,35,,,9,,,10,,,25,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText twin of chkNoAddressFieldAtThisPoint(string), routed through
        /// DeferredChkNoAddressFieldAtThisPoint and RichMessage.numbered rather than through the
        /// string version.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressFieldAtThisPoint(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkNoAddressFieldAtThisPoint(a0));
        }

        /// <summary>
        /// Code 424 with nothing to place into the template, so args is empty and only the key and
        /// template reach FormatMessage.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoAddressOfArrayElementAtThisPoint()
        {
            int number = 424;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoAddressOfArrayElementAtThisPoint", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,21,,,22,,,23,,,24,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 425 with an empty args array. FormatMessage still receives the array, so the call
        /// has the same shape as in the methods that pass values.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkFirstClassFuncNoByref()
        {
            int number = 425;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkFirstClassFuncNoByref", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,20,,,21,,,23,,,34,,,19,,,9,,,10,,,22,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 426: a no-argument message formatted under key chkReturnTypeNoByref and then
        /// wrapped with TextTag.Text.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkReturnTypeNoByref()
        {
            int number = 426;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkReturnTypeNoByref", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,20,,,21,,,22,,,23,,,34,,,19,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 428 with no arguments. The key, the template and the empty args go to
        /// FormatMessage, and ofTag wraps the result.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkInvalidCustAttrVal()
        {
            int number = 428;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkInvalidCustAttrVal", "4,,,17,,,5,,,32,,,6,,,7,,,25,,,26,,,19,,,9,,,33,,,18,,,31", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 429 with one argument. a0 is stored at index 0 for the {0} marker in the template,
        /// so chkAttrHasAllowMultiFalse("A") passes args = { "A" } and returns (429, RichText).
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkAttrHasAllowMultiFalse(string a0)
        {
            int number = 429;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkAttrHasAllowMultiFalse", "4,,,17,,,5,,,32,,,6,,,7,,,21,,,19,,,33,,,18,,,7,,,18,,,32,,,20,,,27,,,12,,,28,,,8,,,9,,,10,,,{0},,,20,,,21,,,22,,,29,,,34,,,19,,,33,,,18", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Keeps a0 as RichText by wrapping it in DeferredChkAttrHasAllowMultiFalse for
        /// RichMessage.numbered, instead of formatting it into a string here.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkAttrHasAllowMultiFalse(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkAttrHasAllowMultiFalse(a0));
        }

        /// <summary>
        /// Code 430 with three arguments. The template holds {0}, {1} and {2} in that order, and
        /// args is built as { a0, a1, a2 }, so swapping arguments at a call site swaps where they
        /// sit in the text. For example, ("M", "T", "U") lines up M with {0}, T with {1} and U with
        /// {2}.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkMemberUsedInInvalidWay(string a0, string a1, string a2)
        {
            int number = 430;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            // The order here must match the marker numbers: index 0 pairs with {0}, index 1 with
            // {1} and index 2 with {2}.
            object[] args = new object[] { a0, a1, a2 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkMemberUsedInInvalidWay", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,{0},,,20,,,21,,,22,,,23,,,34,,,35,,,36,,,24,,,25,,,{1},,,26,,,5,,,27,,,34,,,35,,,36,,,{2},,,28,,,29,,,30,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// All three RichText arguments go into one DeferredChkMemberUsedInInvalidWay, in the same
        /// a0, a1, a2 order as the string form, and RichMessage.numbered turns that object into the
        /// returned tuple.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkMemberUsedInInvalidWay(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1, global::Fantomas.FCS.Text.RichText a2)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkMemberUsedInInvalidWay(a0, a1, a2));
        }

        /// <summary>
        /// Code 431: a no-argument message with an empty args array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoByrefAsTopValue()
        {
            int number = 431;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoByrefAsTopValue", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,24,,,25,,,26,,,27,,,34,,,28,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 432 with no arguments, formatted under key chkReflectedDefCantSplice.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkReflectedDefCantSplice()
        {
            int number = 432;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkReflectedDefCantSplice", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,20,,,21,,,22,,,23,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 433 with no arguments, so the returned text is whatever FormatMessage gives for
        /// this key and template.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkEntryPointUsage()
        {
            int number = 433;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkEntryPointUsage", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,26,,,27,,,22,,,23,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Unlike the methods around it, this returns only the string from FormatMessage. There is
        /// no code, no TextTag and no tuple, so a caller that needs a numbered diagnostic has to
        /// supply its own code.
        /// </summary>
        public static string chkUnionCaseCompiledForm()
        {
            // The array is empty because nothing is placed into the template, but FormatMessage is
            // still given one.
            object[] args = new object[] { };
            return global::FSComp.CompilerMessages.FormatMessage("chkUnionCaseCompiledForm", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,31,,,34,,,15,,,35,,,36,,,2,,,3,,,5,,,30,,,31,,,31,,,3,,,31,,,3,,,15,,,35,,,36", args);
        }

        /// <summary>
        /// Same shape as chkUnionCaseCompiledForm: a plain string with no code, built from its own
        /// key and template with an empty args array.
        /// </summary>
        public static string chkUnionCaseDefaultAugmentation()
        {
            object[] args = new object[] { };
            // The result of FormatMessage is returned directly without RichTextModule.ofTag, so no
            // tag is attached.
            return global::FSComp.CompilerMessages.FormatMessage("chkUnionCaseDefaultAugmentation", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,29,,,30,,,31,,,34,,,15,,,35,,,36,,,2,,,3,,,5,,,30,,,31,,,31,,,3,,,31,,,3,,,15,,,35,,,36", args);
        }

        /// <summary>
        /// Code 434 with two arguments. args = { a0, a1 } matches {0} and then {1} in the template,
        /// so chkPropertySameNameMethod("P", "Q") returns (434, RichText) with P at the first
        /// marker and Q at the second.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkPropertySameNameMethod(string a0, string a1)
        {
            int number = 434;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkPropertySameNameMethod", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,24,,,25,,,26,,,{0},,,26,,,5,,,27,,,34,,,35,,,36,,,{1},,,26,,,5,,,27,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText overload: a0 and a1 go, in that order, into DeferredChkPropertySameNameMethod,
        /// and RichMessage.numbered returns the tuple.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkPropertySameNameMethod(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkPropertySameNameMethod(a0, a1));
        }

        /// <summary>
        /// Code 435 with two arguments mapped by position to {0} and {1}. A call ("X", "Y") passes
        /// args = { "X", "Y" }, and reversing them reverses their places in the text.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkGetterSetterDoNotMatchAbstract(string a0, string a1)
        {
            int number = 435;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkGetterSetterDoNotMatchAbstract", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,24,,,25,,,28,,,{0},,,33,,,18,,,28,,,{1},,,33,,,18,,,15,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Passes both arguments to DeferredChkGetterSetterDoNotMatchAbstract and
        /// RichMessage.numbered rather than formatting them here.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkGetterSetterDoNotMatchAbstract(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkGetterSetterDoNotMatchAbstract(a0, a1));
        }

        /// <summary>
        /// Code 436. It passes the same template string as chkPropertySameNameMethod but a
        /// different key and code (436 against 434), so Item1 is what tells the two apart for a
        /// caller.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkPropertySameNameIndexer(string a0, string a1)
        {
            int number = 436;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkPropertySameNameIndexer", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,24,,,25,,,26,,,{0},,,26,,,5,,,27,,,34,,,35,,,36,,,{1},,,26,,,5,,,27,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText overload built on DeferredChkPropertySameNameIndexer, with a0 and a1 kept in
        /// their order.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkPropertySameNameIndexer(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkPropertySameNameIndexer(a0, a1));
        }

        /// <summary>
        /// Code 437: no arguments and an empty args array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkCantStoreByrefValue()
        {
            int number = 437;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkCantStoreByrefValue", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,30,,,31,,,32,,,33,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 438 with two arguments at {0} and {1}. chkDuplicateMethodWithSuffix below reports
        /// the same code 438 with a different key and template, so Item1 alone does not show which
        /// of the two produced a diagnostic.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethod(string a0, string a1)
        {
            int number = 438;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicateMethod", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,30,,,31,,,32,,,15,,,25,,,{0},,,33,,,15,,,34,,,35,,,36,,,25,,,{1},,,33,,,15,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Passes a0 and a1 to DeferredChkDuplicateMethod and returns the result of
        /// RichMessage.numbered.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethod(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicateMethod(a0, a1));
        }

        /// <summary>
        /// Shares code 438 with chkDuplicateMethod, taking the same two arguments in the same
        /// order; only the key and template differ.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodWithSuffix(string a0, string a1)
        {
            // This is the same value as in chkDuplicateMethod, not a new code. The two are written
            // out separately, so changing one leaves the other at 438.
            int number = 438;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicateMethodWithSuffix", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,35,,,15,,,36,,,31,,,32,,,15,,,25,,,{0},,,33,,,15,,,34,,,35,,,36,,,25,,,{1},,,33,,,15,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText form through DeferredChkDuplicateMethodWithSuffix. This method sets no code
        /// itself, so the code in the tuple comes from RichMessage.numbered and that object.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodWithSuffix(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicateMethodWithSuffix(a0, a1));
        }

        /// <summary>
        /// Code 439, one above chkDuplicateMethod's 438, with two arguments in positions {0} and
        /// {1}.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodCurried(string a0, string a1)
        {
            int number = 439;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicateMethodCurried", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,35,,,15,,,36,,,30,,,31,,,32,,,15,,,25,,,{0},,,33,,,15,,,34,,,35,,,36,,,25,,,{1},,,33,,,15,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Passes a0 and a1 to DeferredChkDuplicateMethodCurried, keeping a0 before a1.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodCurried(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicateMethodCurried(a0, a1));
        }

        /// <summary>
        /// Code 440: a no-argument message with an empty args array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkCurriedMethodsCantHaveOutParams()
        {
            int number = 440;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkCurriedMethodsCantHaveOutParams", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,24,,,25,,,26,,,19,,,27,,,34,,,28,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 441 with two arguments. The template places {0} before {1}, so a call ("A", "B")
        /// passes args = { "A", "B" } and A is the first of the two values in the text.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateProperty(string a0, string a1)
        {
            int number = 441;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicateProperty", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,21,,,22,,,23,,,15,,,34,,,25,,,{0},,,37,,,34,,,34,,,35,,,36,,,34,,,25,,,{1},,,37,,,34,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText overload through DeferredChkDuplicateProperty and RichMessage.numbered.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateProperty(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicateProperty(a0, a1));
        }

        /// <summary>
        /// Reuses code 441 from chkDuplicateProperty with its own key and template, so callers that
        /// branch on Item1 treat the two alike.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicatePropertyWithSuffix(string a0, string a1)
        {
            int number = 441;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicatePropertyWithSuffix", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,36,,,23,,,15,,,34,,,25,,,{0},,,37,,,34,,,34,,,35,,,36,,,34,,,25,,,{1},,,37,,,34,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Passes a0 and a1 to DeferredChkDuplicatePropertyWithSuffix for RichMessage.numbered.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicatePropertyWithSuffix(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicatePropertyWithSuffix(a0, a1));
        }

        /// <summary>
        /// Code 442 with one argument at {0}; chkDuplicateMethodInheritedTypeWithSuffix below also
        /// uses 442.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodInheritedType(string a0)
        {
            int number = 442;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicateMethodInheritedType", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,24,,,25,,,27,,,{0},,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Wraps a0 in DeferredChkDuplicateMethodInheritedType for RichMessage.numbered.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodInheritedType(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicateMethodInheritedType(a0));
        }

        /// <summary>
        /// Second user of code 442. It differs from chkDuplicateMethodInheritedType only in key and
        /// template, and its argument still goes at index 0 for {0}.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodInheritedTypeWithSuffix(string a0)
        {
            int number = 442;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkDuplicateMethodInheritedTypeWithSuffix", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,36,,,24,,,25,,,31,,,{0},,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText overload through DeferredChkDuplicateMethodInheritedTypeWithSuffix.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkDuplicateMethodInheritedTypeWithSuffix(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkDuplicateMethodInheritedTypeWithSuffix(a0));
        }

        /// <summary>
        /// Code 443 with two arguments. The template uses {0} once and {1} once, so a call ("I1",
        /// "I2") passes args = { "I1", "I2" } in that order.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkMultipleGenericInterfaceInstantiations(string a0, string a1)
        {
            int number = 443;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0, a1 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkMultipleGenericInterfaceInstantiations", "4,,,38,,,25,,,{0},,,22,,,39,,,37,,,15,,,34,,,39,,,36,,,38,,,25,,,{1},,,22,,,39,,,37,,,15,,,34,,,39,,,36,,,15,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Passes both values to DeferredChkMultipleGenericInterfaceInstantiations and returns what
        /// RichMessage.numbered builds.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkMultipleGenericInterfaceInstantiations(global::Fantomas.FCS.Text.RichText a0, global::Fantomas.FCS.Text.RichText a1)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredChkMultipleGenericInterfaceInstantiations(a0, a1));
        }

        /// <summary>
        /// Code 444 with no arguments, so only the key and template decide the text.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkValueWithDefaultValueMustHaveDefaultValue()
        {
            int number = 444;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkValueWithDefaultValueMustHaveDefaultValue", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,25,,,26,,,40,,,27,,,13,,,14,,,28,,,34,,,25,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 445: a no-argument message with an empty args array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> chkNoByrefInTypeAbbrev()
        {
            int number = 445;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("chkNoByrefInTypeAbbrev", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,12,,,29,,,24,,,30,,,34,,,19,,,31,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 446 with a single argument at {0}. crefBoundVarUsedInSplice("x") passes args = {
        /// "x" } and returns (446, RichText).
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefBoundVarUsedInSplice(string a0)
        {
            int number = 446;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { a0 };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefBoundVarUsedInSplice", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,{0},,,26,,,27,,,34,,,28,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// RichText overload: a0 goes to DeferredCrefBoundVarUsedInSplice, and RichMessage.numbered
        /// builds the result.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefBoundVarUsedInSplice(global::Fantomas.FCS.Text.RichText a0)
        {
            return global::Fantomas.FCS.Text.RichMessage.numbered(new global::FSComp.CompilerMessages.DeferredCrefBoundVarUsedInSplice(a0));
        }

        /// <summary>
        /// From here to the end of the file, codes 447 to 462 each belong to exactly one
        /// no-argument method. Unlike the 438, 441 and 442 pairs above, no two of these share a
        /// code.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainGenericExprs()
        {
            int number = 447;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainGenericExprs", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,31,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 448 with no arguments and its own key.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainGenericFunctions()
        {
            int number = 448;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainGenericFunctions", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,23,,,31,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 449: an empty args array and its own key and template.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainObjExprs()
        {
            int number = 449;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainObjExprs", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,28,,,29,,,30,,,31,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 450: a no-argument message formatted and wrapped like the others.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainAddressOf()
        {
            int number = 450;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainAddressOf", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,21,,,22,,,23,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 451 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainStaticFieldRef()
        {
            int number = 451;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainStaticFieldRef", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,32,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 452 with no arguments and an empty args array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainInlineIL()
        {
            int number = 452;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainInlineIL", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,22,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 453 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainDescendingForLoops()
        {
            int number = 453;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainDescendingForLoops", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,31,,,19,,,37,,,21,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 454 with no arguments and its own key and template.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantFetchUnionIndexes()
        {
            int number = 454;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantFetchUnionIndexes", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,30,,,31,,,32,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 455 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantSetUnionFields()
        {
            int number = 455;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantSetUnionFields", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,30,,,31,,,32,,,31,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 456. It passes the same template string as crefQuotationsCantSetUnionFields, so its
        /// key and code 456 are what set it apart.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantSetExceptionFields()
        {
            int number = 456;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantSetExceptionFields", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,11,,,30,,,31,,,32,,,31,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 457 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantRequireByref()
        {
            int number = 457;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantRequireByref", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,19,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 458 with no arguments and an empty args array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantCallTraitMembers()
        {
            int number = 458;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantCallTraitMembers", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,12,,,30,,,31,,,32,,,13,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 459 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainThisConstant()
        {
            int number = 459;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainThisConstant", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,20,,,21,,,16,,,24,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 460 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainThisPatternMatch()
        {
            int number = 460;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainThisPatternMatch", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,30,,,31,,,32,,,14,,,29,,,30,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 461 with no arguments.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainArrayPatternMatching()
        {
            int number = 461;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainArrayPatternMatching", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,30,,,31,,,32,,,15,,,29,,,30,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }

        /// <summary>
        /// Code 462, the highest in this file, built from its key and template with an empty args
        /// array.
        /// </summary>
        public static global::System.Tuple<int, global::Fantomas.FCS.Text.RichText> crefQuotationsCantContainThisType()
        {
            int number = 462;
            var tag = global::Fantomas.FCS.Text.TextTag.Text;
            object[] args = new object[] { };
            var message = global::Fantomas.FCS.Text.RichTextModule.ofTag(tag, global::FSComp.CompilerMessages.FormatMessage("crefQuotationsCantContainThisType", "4,,,17,,,5,,,32,,,6,,,7,,,16,,,33,,,8,,,9,,,10,,,28,,,29,,,30,,,16,,,21,,,34,,,35,,,36", args));
            return new global::System.Tuple<int, global::Fantomas.FCS.Text.RichText>(number, message);
        }
    }
}
