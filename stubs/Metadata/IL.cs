// Stand-in for the metadata reader's IL model (JetBrains.Metadata.IL): opcodes, instructions whose
// operands are already metadata objects (types, field and method specifications, branch offsets,
// local and argument indices), method bodies and their exception handlers, decoded with Mono.Cecil.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;
using Mono.Cecil.Cil;
using CecilOpCode = Mono.Cecil.Cil.OpCode;
using MethodSpecification = JetBrains.Metadata.Reader.API.MethodSpecification;
using CecilHandlerType = Mono.Cecil.Cil.ExceptionHandlerType;

namespace JetBrains.Metadata.IL
{
  public enum OperandType
  {
    InlineBrTarget, InlineField, InlineI, InlineI8, InlineMethod, InlineNone, InlinePhi, InlineR, InlineSig,
    InlineString, InlineSwitch, InlineTok, InlineType, InlineVar, InlineArg, ShortInlineBrTarget, ShortInlineI,
    ShortInlineR, ShortInlineVar, ShortInlineArg
  }

  /// <summary>One opcode; each exists once, so opcodes compare by reference.</summary>
  public sealed class OpCode
  {
    internal OpCode(CecilOpCode code)
    {
      Name = code.Name;
      Value = code.Value;
      OperandType = (OperandType) Enum.Parse(typeof(OperandType), code.OperandType.ToString());
    }

    public string Name { get; }
    public short Value { get; }
    public OperandType OperandType { get; }
    public override string ToString() => Name;
  }

  public static class Opcodes
  {
    private static readonly Dictionary<short, OpCode> ourByValue = typeof(Mono.Cecil.Cil.OpCodes)
      .GetFields(BindingFlags.Public | BindingFlags.Static)
      .Select(f => (CecilOpCode) f.GetValue(null))
      .ToDictionary(c => c.Value, c => new OpCode(c));

    internal static OpCode Get(CecilOpCode code) => ourByValue[code.Value];
    public static OpCode ByName(string name) => ourByValue.Values.Single(c => c.Name == name);

    public static readonly OpCode Add = ByName("add");
    public static readonly OpCode Sub = ByName("sub");
    public static readonly OpCode Mul = ByName("mul");
    public static readonly OpCode Div = ByName("div");
    public static readonly OpCode Shl = ByName("shl");
    public static readonly OpCode Shr = ByName("shr");
    public static readonly OpCode Shr_un = ByName("shr.un");
    public static readonly OpCode Call = ByName("call");
    public static readonly OpCode Ldftn = ByName("ldftn");
    public static readonly OpCode Throw = ByName("throw");
  }

  public class Instruction
  {
    public Instruction(OpCode code, int offset, object operand, int operandToken)
    {
      Code = code;
      Offset = offset;
      Operand = operand;
      OperandToken = operandToken;
    }

    /// <summary>A copy of the instruction with another operand.</summary>
    public Instruction(Instruction instruction, object operand, int operandToken)
      : this(instruction.Code, instruction.Offset, operand, operandToken)
    {
    }

    public Instruction(Instruction instruction, object operand, JetBrains.Metadata.Access.MetadataToken operandToken)
      : this(instruction, operand, (int) operandToken.Value)
    {
    }

    public OpCode Code { get; }
    public int Offset { get; }
    public object Operand { get; }
    public int OperandToken { get; }
    public override string ToString() => IlRenderer.GetInstructionString(this);
  }

  public static class InstructionUtil
  {
    /// <summary>The target offset of a branch or leave instruction.</summary>
    public static int GetBranchTargetInstructionOffset(this Instruction instruction) => (int) instruction.Operand;
  }

  public static class IlRenderer
  {
    public static string GetInstructionString(Instruction instruction) =>
      instruction.Operand == null
        ? $"IL_{instruction.Offset:X4}: {instruction.Code.Name}"
        : $"IL_{instruction.Offset:X4}: {instruction.Code.Name} {(instruction.Operand is int[] targets ? string.Join(",", targets) : instruction.Operand)}";
  }

  internal class LocalVariable : ILocalVariable
  {
    public LocalVariable(int index, IMetadataType type)
    {
      Index = index;
      Type = type;
    }

    public int Index { get; }
    public IMetadataType Type { get; }
  }

  internal class ExceptionHandlerInfo : IMethodBodyExceptionHandler
  {
    public ExceptionHandlerInfo(ExceptionHandler handler, MetadataLoader loader, int codeEnd)
    {
      Type = handler.HandlerType switch
      {
        CecilHandlerType.Catch => Reader.API.ExceptionHandlerType.Typed,
        CecilHandlerType.Filter => Reader.API.ExceptionHandlerType.Filter,
        CecilHandlerType.Finally => Reader.API.ExceptionHandlerType.Finally,
        _ => Reader.API.ExceptionHandlerType.Fault
      };
      TryOffset = handler.TryStart.Offset;
      TryLength = (handler.TryEnd?.Offset ?? codeEnd) - TryOffset;
      HandlerOffset = handler.HandlerStart.Offset;
      HandlerLength = (handler.HandlerEnd?.Offset ?? codeEnd) - HandlerOffset;
      FilterOffset = handler.FilterStart?.Offset ?? -1;
      CatchType = handler.CatchType == null ? null : loader.Type(handler.CatchType);
    }

    public Reader.API.ExceptionHandlerType Type { get; }
    public int TryOffset { get; }
    public int TryLength { get; }
    public int HandlerOffset { get; }
    public int HandlerLength { get; }
    public int FilterOffset { get; }
    public IMetadataType CatchType { get; }
  }

  /// <summary>A method body decoded from Cecil; operands become metadata objects of the same loader.</summary>
  public class MethodBody : IMethodBody
  {
    private readonly MetadataLoader myLoader;

    internal MethodBody(MetadataLoader loader, Mono.Cecil.Cil.MethodBody body)
    {
      myLoader = loader;
      var last = body.Instructions.LastOrDefault();
      var codeEnd = last == null ? 0 : last.Offset + last.GetSize();
      Instructions = body.Instructions.Select(Convert).ToArray();
      LocalVariables = body.Variables.Select(v => (ILocalVariable) new LocalVariable(v.Index, loader.Type(v.VariableType))).ToArray();
      ExceptionHandlers = body.ExceptionHandlers.Select(h => (IMethodBodyExceptionHandler) new ExceptionHandlerInfo(h, loader, codeEnd)).ToArray();
      MaxStackSize = body.MaxStackSize;
    }

    public Instruction[] Instructions { get; }
    public ILocalVariable[] LocalVariables { get; }
    public IMethodBodyExceptionHandler[] ExceptionHandlers { get; }
    public int MaxStackSize { get; }

    private Instruction Convert(Mono.Cecil.Cil.Instruction instruction)
    {
      var operand = instruction.Operand;
      var token = operand is IMetadataTokenProvider provider ? (int) provider.MetadataToken.ToUInt32() : 0;
      object converted;
      switch (operand)
      {
        case Mono.Cecil.Cil.Instruction target: converted = target.Offset; break;
        case Mono.Cecil.Cil.Instruction[] targets: converted = targets.Select(t => t.Offset).ToArray(); break;
        case VariableDefinition variable: converted = variable.Index; break;
        case ParameterDefinition parameter: converted = parameter.Sequence; break;
        case TypeReference type: converted = myLoader.Type(type); break;
        case FieldReference field: converted = Field(field); break;
        case MethodReference method: converted = Method(method); break;
        case CallSite site:
          converted = new MethodSignature(site.HasThis, myLoader.Type(site.ReturnType), site.Parameters.Select(p => myLoader.Type(p.ParameterType)).ToArray());
          break;
        default: converted = operand; break;
      }
      return new Instruction(Opcodes.Get(instruction.OpCode), instruction.Offset, converted, token);
    }

    private FieldSpecification Field(FieldReference field) =>
      new FieldSpecification(myLoader.Wrap(field.Resolve() ?? throw new InvalidOperationException($"Cannot resolve field {field.FullName}")),
        (IMetadataClassType) myLoader.Type(field.DeclaringType));

    private MethodInstantiation Method(MethodReference method)
    {
      var arguments = method is GenericInstanceMethod generic ? generic.GenericArguments.Select(myLoader.Type).ToArray() : null;
      var element = method.GetElementMethod();
      var owner = myLoader.Type(element.DeclaringType);
      if (owner is IMetadataArrayType arrayType)
      {
        var arrayInfo = myLoader.GetWellKnownType(ElementType.ARRAY);
        var arrayMethod = new ArrayMethod(arrayType, element.Name, myLoader.Type(element.ReturnType), element.Parameters.Select(p => myLoader.Type(p.ParameterType)).ToArray(), arrayInfo);
        return new MethodInstantiation(new MethodSpecification(arrayMethod, arrayInfo.ToClassTypeNoArgs()), arguments);
      }
      var definition = element.Resolve() ?? throw new InvalidOperationException($"Cannot resolve method {method.FullName}");
      return new MethodInstantiation(new MethodSpecification(myLoader.Wrap(definition), (IMetadataClassType) owner), arguments);
    }
  }

  internal static class ClassTypeEx
  {
    public static IMetadataClassType ToClassTypeNoArgs(this IMetadataTypeInfo type) => new ClassType(type, Array.Empty<IMetadataType>());
  }
}
