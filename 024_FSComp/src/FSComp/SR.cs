namespace FSComp
{
    using System;
    using Microsoft.FSharp.Core;
    using Fantomas.FCS.Text;

    internal partial class CompilerMessages
    {
#if LEFT_OUT // these messages call SR methods that exist nowhere, and no message method builds them
        /// <summary>
        /// Holds the operand text until a renderer is available. Invoke applies the renderer once
        /// and passes the resulting plain string to the resource formatter. Unlike most classes
        /// here, it returns a bare string rather than a number paired with rich text.
        /// </summary>
        [Serializable]
        internal sealed class InvalidRelationalOperatorDefinitionMessage : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            /// <summary>
            /// A public mutable field rather than a property. Changing it before Invoke changes the
            /// finished message, because nothing is formatted at construction time.
            /// </summary>
            public RichText Text;

            internal InvalidRelationalOperatorDefinitionMessage(RichText text)
            {
                this.Text = text;
            }

            /// <summary>
            /// Each call runs the renderer again, so two calls with different renderers can give
            /// different text. The result is not cached.
            /// </summary>
            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcInvalidOperatorDefinitionRelational(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Same deferred shape as the relational case. The only difference is the resource method
        /// that formats the rendered text, so a wrong class choice silently yields the wrong
        /// wording.
        /// </summary>
        [Serializable]
        internal sealed class InvalidEqualityOperatorDefinitionMessage : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;

            internal InvalidEqualityOperatorDefinitionMessage(RichText text)
            {
                this.Text = text;
            }

            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcInvalidOperatorDefinitionEquality(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Covers operator definitions that fit neither the relational nor the equality case. It
        /// returns a bare string, like those two.
        /// </summary>
        [Serializable]
        internal sealed class InvalidOperatorDefinitionMessage : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;

            internal InvalidOperatorDefinitionMessage(RichText text)
            {
                this.Text = text;
            }

            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcInvalidOperatorDefinition(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Index operator variant of the string-returning operator messages. The rendered text is
        /// the single format argument.
        /// </summary>
        [Serializable]
        internal sealed class InvalidIndexOperatorDefinitionMessage : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;

            internal InvalidIndexOperatorDefinitionMessage(RichText text)
            {
                this.Text = text;
            }

            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcInvalidIndexOperatorDefinition(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Also returns a bare string, unlike the tuple-returning messages further down. Callers
        /// must not expect a number alongside the text.
        /// </summary>
        [Serializable]
        internal sealed class ExpectModuleOrNamespaceParentMessage : FSharpFunc<FSharpFunc<RichText, string>, string>
        {
            public RichText Text;

            internal ExpectModuleOrNamespaceParentMessage(RichText text)
            {
                this.Text = text;
            }

            public override string Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcExpectModuleOrNamespaceParent(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// From here on, Invoke returns whatever the resource method returns: a Tuple of int and
        /// RichText. Item1 is the int and Item2 is the rich text. This class carries no number of
        /// its own; the int comes entirely from the resource method.
        /// </summary>
        [Serializable]
        internal sealed class ImplementsIComparableExplicitlyMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal ImplementsIComparableExplicitlyMessage(RichText text)
            {
                this.Text = text;
            }

            /// <summary>
            /// The renderer is applied to Text before the resource call. If the renderer throws, no
            /// message tuple is produced.
            /// </summary>
            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcImplementsIComparableExplicitly(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Generic counterpart of the explicit-comparison message. It has the same single-argument
        /// shape and return type.
        /// </summary>
        [Serializable]
        internal sealed class ImplementsGenericIComparableExplicitlyMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal ImplementsGenericIComparableExplicitlyMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcImplementsGenericIComparableExplicitly(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Structural-comparison counterpart. Only the resource method differs from the two classes
        /// above.
        /// </summary>
        [Serializable]
        internal sealed class ImplementsIStructuralComparableExplicitlyMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal ImplementsIStructuralComparableExplicitlyMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcImplementsIStructuralComparableExplicitly(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Takes two rich-text arguments. Their order matters, because First fills the first format
        /// slot and Second the second. Swapping them at construction swaps them in the finished
        /// message.
        /// </summary>
        [Serializable]
        internal sealed class LessGenericBecauseOfAnnotationMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText First;
            public RichText Second;

            internal LessGenericBecauseOfAnnotationMessage(RichText first, RichText second)
            {
                this.First = first;
                this.Second = second;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // Renders First before Second. This matters only if the renderer has side effects
                // or keeps state between calls.
                return SR.tcLessGenericBecauseOfAnnotation(rich.Invoke(First), rich.Invoke(Second));
            }
        }

        /// <summary>
        /// One rendered argument and a tuple result, the same shape as the other single-text
        /// messages.
        /// </summary>
        [Serializable]
        internal sealed class GenericParameterHasBeenConstrainedMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal GenericParameterHasBeenConstrainedMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcGenericParameterHasBeenConstrained(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Differs from the generic-parameter message above only in which resource method it calls.
        /// </summary>
        [Serializable]
        internal sealed class TypeParameterHasBeenConstrainedMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal TypeParameterHasBeenConstrainedMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcTypeParameterHasBeenConstrained(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Rendered text is passed straight to the record-field resource method.
        /// </summary>
        [Serializable]
        internal sealed class MultipleFieldsInRecordMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal MultipleFieldsInRecordMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcMultipleFieldsInRecord(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// The single rendered argument is forwarded unchanged.
        /// </summary>
        [Serializable]
        internal sealed class NotSufficientlyGenericBecauseOfScopeMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal NotSufficientlyGenericBecauseOfScopeMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcNotSufficientlyGenericBecauseOfScope(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Its counterpart for the opposite case is the next class. Each calls a different resource
        /// method with the same single argument.
        /// </summary>
        [Serializable]
        internal sealed class FunctionRequiresExplicitTypeArgumentsMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal FunctionRequiresExplicitTypeArgumentsMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcFunctionRequiresExplicitTypeArguments(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class DoesNotAllowExplicitTypeArgumentsMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal DoesNotAllowExplicitTypeArgumentsMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcDoesNotAllowExplicitTypeArguments(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// The single rendered argument fills the only format slot.
        /// </summary>
        [Serializable]
        internal sealed class TypeCannotBeEnumeratedMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal TypeCannotBeEnumeratedMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcTypeCannotBeEnumerated(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Forwards rendered text to the builder-method resource method.
        /// </summary>
        [Serializable]
        internal sealed class RequireBuilderMethodMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal RequireBuilderMethodMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcRequireBuilderMethod(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Renders Text once per Invoke.
        /// </summary>
        [Serializable]
        internal sealed class UnexpectedSymbolInTypeExpressionMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal UnexpectedSymbolInTypeExpressionMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcUnexpectedSymbolInTypeExpression(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Forwards the rendered text for the pattern message.
        /// </summary>
        [Serializable]
        internal sealed class NameNotBoundInPatternMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal NameNotBoundInPatternMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcNameNotBoundInPattern(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// The two counts are stored as plain ints and passed through without rendering. Only Text
        /// goes through the renderer. No check is made that Expected and Actual differ or are
        /// non-negative, so whatever the caller supplies appears in the message. For example,
        /// Expected 2 and Actual 3 are passed on as 2 and 3.
        /// </summary>
        [Serializable]
        internal sealed class UnionCaseExpectsTupledArgumentsMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public int Expected;
            public int Actual;
            public RichText Text;

            internal UnionCaseExpectsTupledArgumentsMessage(int expected, int actual, RichText text)
            {
                this.Expected = expected;
                this.Actual = actual;
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // The argument order Expected, Actual, rendered text must match the resource
                // method's parameter order. Swapping the counts would invert the reported numbers
                // without any compile error, since both are int.
                return SR.tcUnionCaseExpectsTupledArguments(Expected, Actual, rich.Invoke(Text));
            }
        }

        /// <summary>
        /// One rendered argument. It has the same shape as the property messages at the end.
        /// </summary>
        [Serializable]
        internal sealed class FieldIsNotStaticMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal FieldIsNotStaticMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcFieldIsNotStatic(rich.Invoke(Text));
            }
        }

#endif
        /// <summary>
        /// Forwards the rendered format-string text to its resource method.
        /// </summary>
        [Serializable]
        internal sealed class UnableToParseFormatStringMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal UnableToParseFormatStringMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcUnableToParseFormatString(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class NamedTypeRequiredMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal NamedTypeRequiredMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcNamedTypeRequired(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// One rendered argument, passed straight through.
        /// </summary>
        [Serializable]
        internal sealed class SyntaxCanOnlyBeUsedToCreateObjectTypesMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal SyntaxCanOnlyBeUsedToCreateObjectTypesMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcSyntaxCanOnlyBeUsedToCreateObjectTypes(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class ConstructorRequiresCallMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal ConstructorRequiresCallMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcConstructorRequiresCall(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Two rich-text arguments, rendered in order First then Second. They fill the format slots
        /// in that same order.
        /// </summary>
        [Serializable]
        internal sealed class UndefinedFieldMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText First;
            public RichText Second;

            internal UndefinedFieldMessage(RichText first, RichText second)
            {
                this.First = first;
                this.Second = second;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcUndefinedField(rich.Invoke(First), rich.Invoke(Second));
            }
        }

        /// <summary>
        /// Same two-argument shape as the undefined-field message. Keep constructor argument order
        /// consistent with the resource method's slot order.
        /// </summary>
        [Serializable]
        internal sealed class FieldRequiresAssignmentMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText First;
            public RichText Second;

            internal FieldRequiresAssignmentMessage(RichText first, RichText second)
            {
                this.First = first;
                this.Second = second;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcFieldRequiresAssignment(rich.Invoke(First), rich.Invoke(Second));
            }
        }

        [Serializable]
        internal sealed class NoAbstractOrVirtualMemberFoundMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal NoAbstractOrVirtualMemberFoundMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcNoAbstractOrVirtualMemberFound(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Two rendered arguments, First then Second, forwarded to the resource method in that
        /// order.
        /// </summary>
        [Serializable]
        internal sealed class MemberFoundIsNotAbstractOrVirtualMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText First;
            public RichText Second;

            internal MemberFoundIsNotAbstractOrVirtualMessage(RichText first, RichText second)
            {
                this.First = first;
                this.Second = second;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcMemberFoundIsNotAbstractOrVirtual(rich.Invoke(First), rich.Invoke(Second));
            }
        }

        /// <summary>
        /// Mixes rendered and raw arguments. Header, First and Second go through the renderer,
        /// while Expected and Actual are passed as ints. The counts are not validated, so for
        /// example 3 and 1 are reported exactly as 3 and 1.
        /// </summary>
        [Serializable]
        internal sealed class ArgumentArityMismatchMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Header;
            public int Expected;
            public int Actual;
            public RichText First;
            public RichText Second;

            internal ArgumentArityMismatchMessage(RichText header, int expected, int actual, RichText first, RichText second)
            {
                this.Header = header;
                this.Expected = expected;
                this.Actual = actual;
                this.First = first;
                this.Second = second;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                // The call order is Header, then the two counts, then First and Second. Keeping
                // this order is what places each value in the right slot. Both counts are int, so
                // an Expected/Actual swap would still compile.
                return SR.tcArgumentArityMismatch(rich.Invoke(Header), Expected, Actual, rich.Invoke(First), rich.Invoke(Second));
            }
        }

        /// <summary>
        /// Same fields and order as the general arity message. It differs only in the resource
        /// method used when a single overload is involved.
        /// </summary>
        [Serializable]
        internal sealed class ArgumentArityMismatchOneOverloadMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Header;
            public int Expected;
            public int Actual;
            public RichText First;
            public RichText Second;

            internal ArgumentArityMismatchOneOverloadMessage(RichText header, int expected, int actual, RichText first, RichText second)
            {
                this.Header = header;
                this.Expected = expected;
                this.Actual = actual;
                this.First = first;
                this.Second = second;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcArgumentArityMismatchOneOverload(rich.Invoke(Header), Expected, Actual, rich.Invoke(First), rich.Invoke(Second));
            }
        }

        /// <summary>
        /// One rendered argument for the numeric-literal message.
        /// </summary>
        [Serializable]
        internal sealed class NumericLiteralRequiresModuleMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal NumericLiteralRequiresModuleMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcNumericLiteralRequiresModule(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Starts a group of property messages. Each holds one rich-text argument and differs only
        /// in the resource method called.
        /// </summary>
        [Serializable]
        internal sealed class PropertyIsNotStaticMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal PropertyIsNotStaticMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcPropertyIsNotStatic(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class PropertyIsNotReadableMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal PropertyIsNotReadableMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcPropertyIsNotReadable(rich.Invoke(Text));
            }
        }

        [Serializable]
        internal sealed class PropertyIsStaticMessage : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal PropertyIsStaticMessage(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcPropertyIsStatic(rich.Invoke(Text));
            }
        }

        /// <summary>
        /// Forwards the rendered property text to the cannot-be-set resource method.
        /// </summary>
        [Serializable]
        internal sealed class PropertyCannotBeSet1Message : FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>>
        {
            public RichText Text;

            internal PropertyCannotBeSet1Message(RichText text)
            {
                this.Text = text;
            }

            public override Tuple<int, RichText> Invoke(FSharpFunc<RichText, string> rich)
            {
                return SR.tcPropertyCannotBeSet1(rich.Invoke(Text));
            }
        }
    }
}
