/*
 * Supports virtual execution of IL in two ways. It finds an instruction's index from its byte
 * offset. It also makes copies of instructions whose metadata operands have their generic
 * parameters replaced with concrete types from a substitution map. Only operand kinds that carry
 * metadata tokens are rewritten, and fields and plain methods reuse the FieldSpecEx overloads.
 * Each rewritten instruction keeps the original operand token, so only the resolved operand
 * differs.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
    public static class InstructionEx
    {
        /// <summary>The index of the instruction that starts at the offset; throws when none does.</summary>
        public static int GetInstructionIndexByOffset(Instruction[] instructions, int offset)
        {
            // This is a linear scan that returns the first instruction whose Offset matches
            // exactly. An offset that falls inside an instruction, rather than at its start,
            // matches nothing.
            var index = System.Array.FindIndex(instructions, x => x.Offset == offset);
            return index >= 0 ? index : throw new System.InvalidOperationException($"No instruction at offset {offset}");
        }

        public static Instruction GetInstructionWithSubstitutedGenerics(this Instruction instruction,
            IDictionary<IMetadataTypeParameter, IMetadataType> substitutions)
        {
            // Operands outside the field, method, signature, token and type kinds hold no metadata
            // reference, so the same instruction object is returned unchanged.
            var operandType = instruction.Code.OperandType;
            switch (operandType)
            {
                case OperandType.InlineField:
                case OperandType.InlineMethod:
                case OperandType.InlineSig:
                case OperandType.InlineTok:
                case OperandType.InlineType:
                    break;
                default:
                    return instruction;
            }

            var operand = instruction.Operand;

            switch (operand)
            {
                case IMetadataType metadataType:
                    var substitutedMetadataType = metadataType.SubstituteGenericArguments(substitutions);
                    // A bare type operand, such as the type used by a box or newarr, is
                    // substituted directly.
                    return new Instruction(instruction, substitutedMetadataType, instruction.OperandToken);
                case FieldSpecification fieldSpecification:
                {
                    var substitutedFieldSpecification = fieldSpecification.SubstituteGenericArguments(substitutions);
                    return new Instruction(instruction, substitutedFieldSpecification, instruction.OperandToken);
                }
                case MethodInstantiation methodInstantiation:
                {
                    var method = methodInstantiation.MethodSpecification.Method;
                    // The method stays as it is and only its owner type is substituted. This is
                    // done inline rather than through the MethodSpecification overload because the
                    // instantiation's own generic arguments must be rebuilt too.
                    var ownerType = methodInstantiation.MethodSpecification.OwnerType.SubstituteGenericArguments(substitutions);

                    // The substituted generic arguments go into a new array, so the original
                    // instruction's operand keeps its generic parameters.
                    var genericArguments = methodInstantiation.GenericArguments.Select(x => x.SubstituteGenericArguments(substitutions)).ToArray();

                    // A null vararg list stays null.
                    var varargParameters = methodInstantiation.MethodSpecification.VarargParameters?.Select(x => x.SubstituteGenericArguments(substitutions)).ToArray();

                    var substitutedMethodInstantiation = new MethodInstantiation(
                        new MethodSpecification(method, ownerType, varargParameters),
                        genericArguments);

                    return new Instruction(instruction, substitutedMethodInstantiation, instruction.OperandToken);
                }
                case MethodSpecification methodSpecification:
                {
                    var substitutedMethodSpecification = methodSpecification.SubstituteGenericArguments(substitutions);
                    return new Instruction(instruction, substitutedMethodSpecification, instruction.OperandToken);
                }
                // Standalone signatures are returned unchanged, so their parameter types are not
                // substituted.
                case MethodSignature methodSignature:
                    return instruction;
                // Any other operand object under a token-bearing operand kind throws
                // NotSupportedException.
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
