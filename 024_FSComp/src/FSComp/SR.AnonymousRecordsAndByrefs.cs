/*
 * Holds small function objects for the SR class: each nested class captures one to four RichText
 * values when it is built and does nothing else until it is given a function that turns a RichText
 * into a string. Most of them then render each captured value with that function, in field order,
 * and pass the strings to a matching static SR method, returning that method's result unchanged.
 * Depending on the class, the result is either a plain string or a Tuple<int, RichText>. Rendering
 * is deferred and never cached, so the same instance can be rendered again with a different
 * function, and every Invoke call renders again. The only call order required is construction
 * before Invoke; the public fields are read at Invoke time, not at construction.
 */
namespace FSComp {
    using System;
    using Microsoft.FSharp.Core;
    
    
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    [global::System.Serializable()]
    internal partial class SR {

        /// <summary>
        /// Wraps one RichText for SR.optsResponseFileNameInvalid. Because it derives from
        /// FSharpFunc, F# code can pass it wherever a function from a RichText renderer to a
        /// Tuple&lt;int, RichText&gt; is expected and call it like any other F# function value.
        /// </summary>
        [Serializable()]
        internal sealed class OptsResponseFileNameInvalidMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// Set once by the constructor and read only inside Invoke. Since the field is public
            /// and not readonly, assigning it between construction and Invoke changes which text is
            /// rendered.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// DebuggerNonUserCode marks the constructor as non-user code, so with Just My Code
            /// enabled the debugger steps over it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal OptsResponseFileNameInvalidMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            /// <summary>
            /// Calls the renderer exactly once per Invoke and forwards the string it returns.
            /// Nothing is stored, so invoking twice renders twice. If rich is null, rich.Invoke
            /// throws a NullReferenceException before SR is reached.
            /// </summary>
            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                return SR.optsResponseFileNameInvalid(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Captures two RichText values for SR.considerUpcast. The two are kept apart until Invoke
        /// so that each one is rendered separately and reaches SR as its own argument.
        /// </summary>
        [Serializable()]
        internal sealed class ConsiderUpcastMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// Rendered first and passed as the first argument to SR.considerUpcast.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Rendered second and passed as the second argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ConsiderUpcastMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            /// <summary>
            /// C# evaluates arguments from left to right, so rich sees First before Second. For
            /// example, a renderer that numbers its calls gives call 1 to First and call 2 to
            /// Second, and SR receives the two strings in that same order.
            /// </summary>
            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                return SR.considerUpcast(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Same shape as ConsiderUpcastMessage, with two captured values and a tuple result, but
        /// Invoke routes them to SR.considerUpcastOperator instead. Pick the class by the SR method
        /// it must reach, because the two types are not interchangeable.
        /// </summary>
        [Serializable()]
        internal sealed class ConsiderUpcastOperatorMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ConsiderUpcastOperatorMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            /// <summary>
            /// Makes two renderer calls per Invoke, First and then Second. If the renderer throws
            /// on First, Second is never rendered and SR is not called.
            /// </summary>
            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                return SR.considerUpcastOperator(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Single-value wrapper whose Invoke goes to SR.CallerMemberNameIsOverridden. That method
        /// name begins with an upper-case letter, unlike most of the SR calls here, so a search for
        /// it must match the case exactly.
        /// </summary>
        [Serializable()]
        internal sealed class CallerMemberNameOverriddenMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// Passed to the renderer as given; the constructor does not check it for null.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CallerMemberNameOverriddenMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Returns SR's tuple object directly, without copying or wrapping it.
                return SR.CallerMemberNameIsOverridden(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper that forwards one rendered string to SR.chkNoByrefAddressOfLocal
        /// and returns the resulting tuple.
        /// </summary>
        [Serializable()]
        internal sealed class NoByrefAddressOfLocalMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// The only value this class renders; it is read once per Invoke.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NoByrefAddressOfLocalMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // The renderer call happens inside the argument list, so SR only ever receives the
                // string and never the RichText itself.
                return SR.chkNoByrefAddressOfLocal(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcNamedActivePattern, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class NamedActivePatternMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NamedActivePatternMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Rendering happens here, at call time, so the renderer in effect at that moment
                // decides the text.
                return SR.tcNamedActivePattern(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper whose result is a plain string rather than a tuple. Its FSharpFunc
        /// type therefore differs from the tuple-returning wrappers, and it can be used only where
        /// a renderer-to-string function is expected.
        /// </summary>
        [Serializable()]
        internal sealed class GlobalsSystemTypeNotFoundMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            /// <summary>
            /// Stored at construction and rendered once per Invoke.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal GlobalsSystemTypeNotFoundMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            /// <summary>
            /// Returns whatever string SR.tcGlobalsSystemTypeNotFound builds from the single
            /// rendered value.
            /// </summary>
            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                return SR.tcGlobalsSystemTypeNotFound(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Two-value wrapper for SR.typrelMemberHasMultiplePossibleDispatchSlots, with a tuple
        /// result.
        /// </summary>
        [Serializable()]
        internal sealed class MultiplePossibleDispatchSlotsMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// Rendered before Second and passed as the first argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Rendered after First and passed as the second argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal MultiplePossibleDispatchSlotsMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Two renderer calls, left to right. Swapping the fields at construction would
                // swap their places in the SR call.
                return SR.typrelMemberHasMultiplePossibleDispatchSlots(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.methodIsNotStatic, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class MethodNotStaticMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal MethodNotStaticMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call, and the SR result is passed through unchanged.
                return SR.methodIsNotStatic(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// First of a run of string-returning wrappers for the anonymous-record SR methods. This
        /// one captures two values and sends their rendered forms to SR.tcAnonRecdCcuMismatch.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdCcuMismatchMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            /// <summary>
            /// Becomes the first string argument of SR.tcAnonRecdCcuMismatch.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Becomes the second string argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdCcuMismatchMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Renders both values in field order, then returns the string from SR.
                return SR.tcAnonRecdCcuMismatch(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Two-value, string-returning wrapper for SR.tcAnonRecdFieldNameMismatch.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdFieldNameMismatchMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            /// <summary>
            /// Read and rendered first during Invoke.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Read and rendered second during Invoke.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdFieldNameMismatchMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Each Invoke renders both fields again, so changing either field between calls
                // changes the next result.
                return SR.tcAnonRecdFieldNameMismatch(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Single-value, string-returning wrapper for SR.tcAnonRecdSingleFieldNameSubset.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdSingleFieldNameSubsetMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdSingleFieldNameSubsetMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call, and the string result comes straight from SR.
                return SR.tcAnonRecdSingleFieldNameSubset(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcAnonRecdMultipleFieldsNameSubset; its structure matches
        /// the single-field subset wrapper above, but it calls a different SR method.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdMultipleFieldsNameSubsetMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdMultipleFieldsNameSubsetMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Forwards the single rendered string to SR and returns its result.
                return SR.tcAnonRecdMultipleFieldsNameSubset(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value, string-returning wrapper for SR.tcAnonRecdSingleFieldNameSuperset.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdSingleFieldNameSupersetMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdSingleFieldNameSupersetMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Rendered at call time, not at construction.
                return SR.tcAnonRecdSingleFieldNameSuperset(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value, string-returning wrapper for SR.tcAnonRecdMultipleFieldsNameSuperset.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdMultipleFieldsNameSupersetMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdMultipleFieldsNameSupersetMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call per Invoke, and the SR string is returned as is.
                return SR.tcAnonRecdMultipleFieldsNameSuperset(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Two-value, string-returning wrapper for SR.tcAnonRecdSingleFieldNameSingleDifferent.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdSingleFieldNameSingleDifferentMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdSingleFieldNameSingleDifferentMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Renders First and then Second, matching SR's parameter order.
                return SR.tcAnonRecdSingleFieldNameSingleDifferent(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Two-value, string-returning wrapper for SR.tcAnonRecdSingleFieldNameMultipleDifferent.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdSingleFieldNameMultipleDifferentMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdSingleFieldNameMultipleDifferentMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Two renderer calls in field order; no result is cached between calls.
                return SR.tcAnonRecdSingleFieldNameMultipleDifferent(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Two-value, string-returning wrapper for SR.tcAnonRecdMultipleFieldNameSingleDifferent.
        /// It uses "Field" where the earlier subset and superset wrappers use "Fields".
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdMultipleFieldNameSingleDifferentMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdMultipleFieldNameSingleDifferentMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Renders both fields left to right and returns SR's string.
                return SR.tcAnonRecdMultipleFieldNameSingleDifferent(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Last of the anonymous-record wrappers: two values, a string result, routed to
        /// SR.tcAnonRecdMultipleFieldNameMultipleDifferent.
        /// </summary>
        [Serializable()]
        internal sealed class AnonRecdMultipleFieldNameMultipleDifferentMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AnonRecdMultipleFieldNameMultipleDifferentMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Two renderer calls, then one SR call whose string is returned.
                return SR.tcAnonRecdMultipleFieldNameMultipleDifferent(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Three-value wrapper for SR.itemNotFoundDuringDynamicCodeGen, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class ItemNotFoundDuringDynamicCodeGenMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// Rendered first of three.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Rendered second of three.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            /// <summary>
            /// Rendered third of three.
            /// </summary>
            public Fantomas.FCS.Text.RichText Third;
            
            /// <summary>
            /// Stores the arguments in the order given, so the constructor's argument order fixes
            /// the order of SR's arguments.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ItemNotFoundDuringDynamicCodeGenMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second, Fantomas.FCS.Text.RichText third) {
                this.First = first;
                this.Second = second;
                this.Third = third;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Three renderer calls, First, Second and Third in that order. A renderer that
                // throws on any one of them stops the rest and skips the SR call.
                return SR.itemNotFoundDuringDynamicCodeGen(rich.Invoke(this.First), rich.Invoke(this.Second), rich.Invoke(this.Third));
            }
        }
        
        /// <summary>
        /// Four-value wrapper, the widest here, for SR.itemNotFoundInTypeDuringDynamicCodeGen, with
        /// a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class ItemNotFoundInTypeDuringDynamicCodeGenMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// First of four captured values, rendered first.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            public Fantomas.FCS.Text.RichText Second;
            
            public Fantomas.FCS.Text.RichText Third;
            
            /// <summary>
            /// Fourth captured value, rendered last.
            /// </summary>
            public Fantomas.FCS.Text.RichText Fourth;
            
            /// <summary>
            /// Takes four values and stores each in the field of the same position without checking
            /// any of them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ItemNotFoundInTypeDuringDynamicCodeGenMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second, Fantomas.FCS.Text.RichText third, Fantomas.FCS.Text.RichText fourth) {
                this.First = first;
                this.Second = second;
                this.Third = third;
                this.Fourth = fourth;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // For example, with a renderer that returns "a", "b", "c" and "d" for the four
                // fields, SR receives ("a", "b", "c", "d"): four renderer calls, then one SR call.
                return SR.itemNotFoundInTypeDuringDynamicCodeGen(rich.Invoke(this.First), rich.Invoke(this.Second), rich.Invoke(this.Third), rich.Invoke(this.Fourth));
            }
        }
        
        /// <summary>
        /// Single-value wrapper with a string result, for SR.notAFunctionWithType.
        /// </summary>
        [Serializable()]
        internal sealed class NotAFunctionWithTypeMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NotAFunctionWithTypeMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call, and SR's string is returned.
                return SR.notAFunctionWithType(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value, string-returning wrapper. Its Invoke calls
        /// SR.notAFunctionButMaybeIndexerWithName2, a name that does not follow the class name, so
        /// a search by class name will not find the SR method.
        /// </summary>
        [Serializable()]
        internal sealed class NotAFunctionButMaybeIndexerMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, string> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NotAFunctionButMaybeIndexerMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override string Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Forwards the one rendered string to SR.notAFunctionButMaybeIndexerWithName2.
                return SR.notAFunctionButMaybeIndexerWithName2(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.pickleUnexpectedNonZero, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class PickleUnexpectedNonZeroMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal PickleUnexpectedNonZeroMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Renders at call time and passes SR's tuple through.
                return SR.pickleUnexpectedNonZero(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.implicitlyDiscardedInSequenceExpression, with a tuple
        /// result.
        /// </summary>
        [Serializable()]
        internal sealed class ImplicitlyDiscardedInSequenceExpressionMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ImplicitlyDiscardedInSequenceExpressionMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call feeds the single SR parameter.
                return SR.implicitlyDiscardedInSequenceExpression(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.implicitlyDiscardedSequenceInSequenceExpression. Its name
        /// differs from the class above only by "Sequence", and each class calls its own SR method.
        /// </summary>
        [Serializable()]
        internal sealed class ImplicitlyDiscardedSequenceInSequenceExpressionMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ImplicitlyDiscardedSequenceInSequenceExpressionMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call, and the tuple from SR is returned unchanged.
                return SR.implicitlyDiscardedSequenceInSequenceExpression(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.ilreadFileChanged, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class IlreadFileChangedMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IlreadFileChangedMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Rendered text goes straight into SR.ilreadFileChanged.
                return SR.ilreadFileChanged(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.chkNoWriteToLimitedSpan, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class NoWriteToLimitedSpanMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NoWriteToLimitedSpanMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call per Invoke.
                return SR.chkNoWriteToLimitedSpan(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.chkNoSpanLikeVariable, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class NoSpanLikeVariableMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NoSpanLikeVariableMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Forwards the rendered string and returns SR's tuple.
                return SR.chkNoSpanLikeVariable(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcCannotCallExtensionMethodInrefToByref, with a tuple
        /// result.
        /// </summary>
        [Serializable()]
        internal sealed class CannotCallExtensionMethodInrefToByrefMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CannotCallExtensionMethodInrefToByrefMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call; the result comes from SR.
                return SR.tcCannotCallExtensionMethodInrefToByref(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcCannotPartiallyApplyExtensionMethodForByref, with a tuple
        /// result.
        /// </summary>
        [Serializable()]
        internal sealed class CannotPartiallyApplyExtensionMethodForByrefMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CannotPartiallyApplyExtensionMethodForByrefMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Renders First at call time and returns SR's tuple.
                return SR.tcCannotPartiallyApplyExtensionMethodForByref(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Two-value wrapper for SR.couldNotLoadDependencyManagerExtension; unlike its single-value
        /// neighbours, it takes two values.
        /// </summary>
        [Serializable()]
        internal sealed class CouldNotLoadDependencyManagerExtensionMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// Rendered first and passed as SR's first argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Rendered second and passed as SR's second argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CouldNotLoadDependencyManagerExtensionMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second) {
                this.First = first;
                this.Second = second;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Two renderer calls, evaluated left to right.
                return SR.couldNotLoadDependencyManagerExtension(rich.Invoke(this.First), rich.Invoke(this.Second));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcPropertyCannotBeSetPrivateSetter, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class PropertyCannotBeSetPrivateSetterMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal PropertyCannotBeSetPrivateSetterMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call, and SR's tuple is passed through.
                return SR.tcPropertyCannotBeSetPrivateSetter(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcTypeDoesNotHaveAnyNull, with a tuple result.
        /// </summary>
        [Serializable()]
        internal sealed class TypeDoesNotHaveAnyNullMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TypeDoesNotHaveAnyNullMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // Renders the single value and forwards it.
                return SR.tcTypeDoesNotHaveAnyNull(rich.Invoke(this.First));
            }
        }
        
        /// <summary>
        /// Single-value wrapper for SR.tcPassingWithoutNullToANullableExpectingFunc, with a tuple
        /// result.
        /// </summary>
        [Serializable()]
        internal sealed class PassingWithoutNullToANullableExpectingFuncMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            public Fantomas.FCS.Text.RichText First;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal PassingWithoutNullToANullableExpectingFuncMessage(Fantomas.FCS.Text.RichText first) {
                this.First = first;
            }

            public override System.Tuple<int, Fantomas.FCS.Text.RichText> Invoke(Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string> rich) {
                // One renderer call per Invoke, with no caching.
                return SR.tcPassingWithoutNullToANullableExpectingFunc(rich.Invoke(this.First));
            }
        }
        
        [Serializable()]
        internal sealed partial class TcDowncastFromNullableToWithoutNullMessage : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Fantomas.FCS.Text.RichText, string>, System.Tuple<int, Fantomas.FCS.Text.RichText>> {
            
            /// <summary>
            /// First of three captured values. As in the other three-value wrappers, the order
            /// First, Second, Third is the order the constructor receives them.
            /// </summary>
            public Fantomas.FCS.Text.RichText First;
            
            /// <summary>
            /// Second captured value, set from the constructor's second argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText Second;
            
            /// <summary>
            /// Third captured value, set from the constructor's third argument.
            /// </summary>
            public Fantomas.FCS.Text.RichText Third;
            
            /// <summary>
            /// Stores all three arguments as given; null is accepted because nothing is checked.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TcDowncastFromNullableToWithoutNullMessage(Fantomas.FCS.Text.RichText first, Fantomas.FCS.Text.RichText second, Fantomas.FCS.Text.RichText third) {
                this.First = first;
                this.Second = second;
                this.Third = third;
            }
        }
    }
}
