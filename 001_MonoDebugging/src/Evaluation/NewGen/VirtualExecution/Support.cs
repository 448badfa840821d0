/*
 * Holds the support code for an IL interpreter: the exceptions it throws, a loop cancellation
 * check, CLR stack arithmetic over boxed primitives, byte conversion of primitive stack values,
 * generic substitution maps and lookup of exception handlers in a method body. ClrArithmetic
 * brings each operand to long or double, computes, then narrows the result back by the width of
 * the operands. ExceptionHandlingUtils relies on the handler table being ordered innermost first,
 * because its lookups take the first handler that matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>The interpreter met code it cannot run (bad IL, a missing member, too deep recursion).</summary>
  public class InterpreterException : Exception
  {
    public InterpreterException(string message) : base(message) { }
  }

  /// <summary>
  /// Builds the exceptions but does not throw them; callers write throw
  /// InterpreterErrors.VerificationError(...), and the message prefix tells bad IL apart from a
  /// fault of the interpreter itself.
  /// </summary>
  public static class InterpreterErrors
  {
    public static InterpreterException VerificationError(string message) => new InterpreterException("Verification error: " + message);
    public static InterpreterException InternalError(string message) => new InterpreterException("Internal interpreter error: " + message);
  }

  public static class ILCodeInterpreterUtils
  {
    /// <summary>Checks the lifetime every 64 steps of a loop, so a cancelled evaluation stops soon.</summary>
    public static void CheckLifetimeInLoop(int i, Lifetime lf)
    {
      // (i & 63) is zero when i is a multiple of 64, including 0, so the check runs on the first
      // iteration and then on every 64th; ThrowIfNotAlive throws once the lifetime has ended.
      if ((i & 63) == 0) lf.ThrowIfNotAlive();
    }
  }

  /// <summary>The arithmetic of the CLR evaluation stack over boxed primitives.</summary>
  public interface IClrArithmetic
  {
    object Conv(object value, ElementType type);
    object ConvOverflow(object value, ElementType type, bool unsignedSource);
    object EvaluateBinary(OpCode code, object value1, object value2, bool signed);
    object EvaluateUnary(OpCode code, object value);
    int Compare(object value1, object value2, bool unsigned);
  }

  /// <summary>
  /// Integral values narrower than 32 bits widen to int, 64-bit ones stay long, native ints stay
  /// native; any floating operand makes the operation floating, as the CLR stack does.
  /// </summary>
  public class ClrArithmetic : IClrArithmetic
  {
    /// <summary>
    /// Holds no state, so this one instance serves every caller.
    /// </summary>
    public static readonly ClrArithmetic Instance = new ClrArithmetic();

    private static bool IsFloating(object value) => value is float || value is double;
    private static bool IsNative(object value) => value is IntPtr || value is UIntPtr;
    /// <summary>
    /// Decimal and native ints count as 64-bit here, so an int mixed with an IntPtr is computed in
    /// long arithmetic.
    /// </summary>
    private static bool Is64(object value) => value is long || value is ulong || value is decimal || IsNative(value);

    /// <summary>
    /// Reinterprets rather than range-checks: ulong and UIntPtr keep their bit pattern, so
    /// ulong.MaxValue becomes -1; floats truncate toward zero; a decimal is truncated and then
    /// converted, and decimal.ToInt64 throws OverflowException outside the long range.
    /// </summary>
    public static long ToLong(object value)
    {
      switch (value)
      {
        case bool b: return b ? 1 : 0;
        case char c: return c;
        case ulong u: return unchecked((long) u);
        case IntPtr p: return p.ToInt64();
        case UIntPtr p: return unchecked((long) p.ToUInt64());
        case decimal d: return decimal.ToInt64(decimal.Truncate(d));
        case float f: return (long) f;
        case double d: return (long) d;
        default: return Convert.ToInt64(value);
      }
    }

    /// <summary>
    /// A ulong goes straight to double so large values stay positive; ulong.MaxValue gives about
    /// 1.8e19 rather than the -1 that ToLong would give.
    /// </summary>
    private static double ToDouble(object value) => value is ulong u ? u : value is float || value is double ? Convert.ToDouble(value) : ToLong(value);

    public object Conv(object value, ElementType type)
    {
      // Floating sources go down their own path, so unsigned targets cast from the double
      // directly; U4 goes through long, so 4294967297.0 becomes 4294967297 and then wraps to 1.
      if (IsFloating(value))
      {
        var d = Convert.ToDouble(value);
        switch (type)
        {
          case ElementType.R4: return (float) d;
          case ElementType.R8: return d;
          case ElementType.U8: return unchecked((ulong) d);
          case ElementType.U: return new UIntPtr(unchecked((ulong) d));
          case ElementType.U4: return unchecked((uint) (long) d);
          // Other targets truncate to long and reuse the integral path below; -1.5 to I1 becomes
          // -1L and then (sbyte)-1.
          default: return Conv(unchecked((long) d), type);
        }
      }
      var l = ToLong(value);
      // Every integral source is widened to long and then narrowed unchecked, keeping only the low
      // bits: 300 to U1 gives 44, and -1 to U4 gives 4294967295.
      unchecked
      {
        switch (type)
        {
          case ElementType.BOOLEAN: return l != 0;
          case ElementType.CHAR: return (char) l;
          case ElementType.I1: return (sbyte) l;
          case ElementType.U1: return (byte) l;
          case ElementType.I2: return (short) l;
          case ElementType.U2: return (ushort) l;
          case ElementType.I4: return (int) l;
          case ElementType.U4: return (uint) l;
          case ElementType.I8: return l;
          case ElementType.U8: return (ulong) l;
          // The ulong is tested again because ToLong has turned large ulongs negative; without
          // this test ulong.MaxValue would convert to -1f.
          case ElementType.R4: return value is ulong u4 ? (float) u4 : (float) l;
          case ElementType.R8: return value is ulong u8 ? (double) u8 : (double) l;
          case ElementType.I: return new IntPtr(l);
          case ElementType.U: return new UIntPtr((ulong) l);
          // Strings, classes and other non-primitive element types are rejected here.
          default: throw new ArgumentOutOfRangeException(nameof(type), type, "Not a primitive type");
        }
      }
    }

    /// <summary>
    /// Carries the source as a decimal, which holds every long and ulong exactly, so the checked
    /// casts below throw OverflowException on an out-of-range value instead of wrapping.
    /// </summary>
    public object ConvOverflow(object value, ElementType type, bool unsignedSource)
    {
      checked
      {
        if (IsFloating(value))
        {
          var d = Convert.ToDouble(value);
          // NaN and infinities have no integer value, so they throw before the conversion to
          // decimal is reached.
          if (double.IsNaN(d) || double.IsInfinity(d)) throw new OverflowException();
          // Convert.ToDecimal throws OverflowException for a double beyond the decimal range.
          return Conv(Convert.ToDecimal(Math.Truncate(d)), type);
        }
        // With unsignedSource the bits are read as ulong, so a long -1 becomes
        // 18446744073709551615 and then fails any checked cast except U8 and U.
        decimal v = unsignedSource ? (decimal) (value is ulong u ? u : unchecked((ulong) ToLong(value))) : ToLong(value);
        // An unsigned source of 32 bits or fewer keeps only its low 32 bits, so int -1 is read as
        // 4294967295 rather than 2^64 - 1.
        if (unsignedSource && !(value is ulong) && !Is64(value)) v = unchecked((uint) ToLong(value));
        switch (type)
        {
          // Decimal casts throw OverflowException when out of range: 200m to I1 throws, while 200m
          // to U1 gives 200.
          case ElementType.I1: return (sbyte) v;
          case ElementType.U1: return (byte) v;
          case ElementType.I2: return (short) v;
          case ElementType.U2: return (ushort) v;
          case ElementType.I4: return (int) v;
          case ElementType.U4: return (uint) v;
          case ElementType.I8: return (long) v;
          case ElementType.U8: return (ulong) v;
          case ElementType.I: return new IntPtr((long) v);
          case ElementType.U: return new UIntPtr((ulong) v);
          // Floating, bool and char targets fall back to the unchecked Conv.
          default: return Conv(v, type);
        }
      }
    }

    public object EvaluateBinary(OpCode code, object value1, object value2, bool signed)
    {
      // Dispatches on the opcode name, so each .un and .ovf variant needs its own case.
      var name = code.Name;
      // Any floating operand makes the operation double; the result is a float only when both
      // operands were floats, so float plus int gives a double.
      if (IsFloating(value1) || IsFloating(value2))
      {
        double a = ToDouble(value1), b = ToDouble(value2), r;
        switch (name)
        {
          case "add": case "add.ovf": r = a + b; break;
          case "sub": case "sub.ovf": r = a - b; break;
          case "mul": case "mul.ovf": r = a * b; break;
          case "div": r = a / b; break;
          case "rem": r = a % b; break;
          // Bitwise, shift and unsigned forms are rejected on floating values.
          default: throw InterpreterErrors.VerificationError($"{name} on floating point values");
        }
        return value1 is float && value2 is float ? (object) (float) r : r;
      }

      // The operation is 64-bit when either operand is; otherwise both are cut to int, so a uint
      // 4294967295 takes part as -1, its int32 stack form.
      var wide = Is64(value1) || Is64(value2);
      var native = IsNative(value1) || IsNative(value2);
      long x = ToLong(value1), y = ToLong(value2);
      if (!wide)
      {
        x = unchecked((int) x);
        y = unchecked((int) y);
      }
      long result;
      unchecked
      {
        switch (name)
        {
          case "add": result = x + y; break;
          case "sub": result = x - y; break;
          case "mul": result = x * y; break;
          // Division or remainder by zero throws DivideByZeroException from the C# operator.
          case "div": result = wide ? x / y : (int) x / (int) y; break;
          // Unsigned forms reinterpret the bits: in 32-bit mode -1 div.un 2 is 4294967295 / 2 =
          // 2147483647.
          case "div.un": result = wide ? (long) ((ulong) x / (ulong) y) : (uint) x / (uint) y; break;
          case "rem": result = wide ? x % y : (int) x % (int) y; break;
          case "rem.un": result = wide ? (long) ((ulong) x % (ulong) y) : (uint) x % (uint) y; break;
          case "and": result = x & y; break;
          case "or": result = x | y; break;
          case "xor": result = x ^ y; break;
          // C# masks shift counts, using the low 5 bits for int shifts and the low 6 for long
          // shifts.
          case "shl": result = wide ? x << (int) y : (int) x << (int) y; break;
          case "shr": result = wide ? x >> (int) y : (int) x >> (int) y; break;
          case "shr.un": result = wide ? (long) ((ulong) x >> (int) y) : (uint) x >> (int) y; break;
          // Overflow forms run checked and throw OverflowException, so int.MaxValue add.ovf 1
          // throws, while plain add gives 2147483648 in long, which the int narrowing below wraps
          // to int.MinValue.
          case "add.ovf": result = wide ? checked(x + y) : checked((int) x + (int) y); break;
          case "sub.ovf": result = wide ? checked(x - y) : checked((int) x - (int) y); break;
          case "mul.ovf": result = wide ? checked(x * y) : checked((int) x * (int) y); break;
          // The 32-bit unsigned result is held as its uint value and then narrowed to int below,
          // so 4000000000 comes out as the bits of -294967296.
          case "add.ovf.un": result = wide ? (long) checked((ulong) x + (ulong) y) : checked((uint) x + (uint) y); break;
          case "sub.ovf.un": result = wide ? (long) checked((ulong) x - (ulong) y) : checked((uint) x - (uint) y); break;
          case "mul.ovf.un": result = wide ? (long) checked((ulong) x * (ulong) y) : checked((uint) x * (uint) y); break;
          default: throw InterpreterErrors.VerificationError($"{name} is not a binary operation");
        }
        // The width of a shift's result follows the value shifted, not the count, so a long
        // shifted by an int stays long, and an int shifted by a long count returns int.
        if (name is "shl" or "shr" or "shr.un")
          return native ? new IntPtr(result) : Is64(value1) ? result : (object) (int) result;
        // Native operands give an IntPtr, else a long when wide, else an int; decimal operands
        // count as wide and come back as long.
        return native ? new IntPtr(result) : wide ? result : (object) (int) result;
      }
    }

    /// <summary>
    /// neg keeps float and double as they are; integers are negated as long when 64-bit and
    /// otherwise as int, so -int.MinValue wraps to int.MinValue.
    /// </summary>
    public object EvaluateUnary(OpCode code, object value)
    {
      switch (code.Name)
      {
        case "neg":
          if (value is double d) return -d;
          if (value is float f) return -f;
          return Is64(value) ? unchecked(-ToLong(value)) : (object) unchecked(-(int) ToLong(value));
        // Works on the integral bits, so ~0 gives -1.
        case "not":
          return Is64(value) ? ~ToLong(value) : (object) ~unchecked((int) ToLong(value));
        default: throw InterpreterErrors.VerificationError($"{code.Name} is not a unary operation");
      }
    }

    /// <summary>Negative, zero or positive; an unordered floating comparison counts as less unless unsigned.</summary>
    public int Compare(object value1, object value2, bool unsigned)
    {
      if (IsFloating(value1) || IsFloating(value2))
      {
        double a = ToDouble(value1), b = ToDouble(value2);
        // Comparing NaN with 0 returns -1 when signed and 1 when unsigned, whereas
        // double.CompareTo would place NaN below every number.
        if (double.IsNaN(a) || double.IsNaN(b)) return unsigned ? 1 : -1;
        return a.CompareTo(b);
      }
      var wide = Is64(value1) || Is64(value2);
      long x = ToLong(value1), y = ToLong(value2);
      // Unsigned comparison reinterprets the bits: in 32-bit mode -1 against 1 is 4294967295
      // against 1, so the result is positive.
      if (unsigned)
        return wide ? unchecked((ulong) x).CompareTo(unchecked((ulong) y)) : unchecked((uint) x).CompareTo(unchecked((uint) y));
      return wide ? x.CompareTo(y) : unchecked((int) x).CompareTo(unchecked((int) y));
    }
  }

  public static class BitConverterEx
  {
    /// <summary>
    /// Gives the bytes in the machine's byte order as BitConverter does; sbyte, byte and bool give
    /// one byte each, char gives two.
    /// </summary>
    public static byte[] GetBytes(PrimitiveStackValue value)
    {
      switch (value.Value)
      {
        case bool b: return BitConverter.GetBytes(b);
        case char c: return BitConverter.GetBytes(c);
        case sbyte sb: return new[] {unchecked((byte) sb)};
        case byte b: return new[] {b};
        case short s: return BitConverter.GetBytes(s);
        case ushort us: return BitConverter.GetBytes(us);
        case int i: return BitConverter.GetBytes(i);
        case uint ui: return BitConverter.GetBytes(ui);
        case long l: return BitConverter.GetBytes(l);
        case ulong ul: return BitConverter.GetBytes(ul);
        case float f: return BitConverter.GetBytes(f);
        case double d: return BitConverter.GetBytes(d);
        // Other values, such as native ints or decimals, are written as the eight bytes of their
        // long value.
        default: return BitConverter.GetBytes(ClrArithmetic.ToLong(value.Value));
      }
    }

    /// <summary>
    /// Enums are read as their underlying primitive, while the stack value keeps the enum type.
    /// </summary>
    public static PrimitiveStackValue GetPrimitiveValue(byte[] data, IMetadataType type, int offset = 0) =>
      new PrimitiveStackValue(MetadataTypeEx.ReadPrimitive(data, type.UnwrapEnumType().ToElementType(), offset), type);
  }

  public static class MethodResolutionUtil
  {
    /// <summary>The method's type parameters and those of its declaring type, mapped to the arguments given.</summary>
    public static Dictionary<IMetadataTypeParameter, IMetadataType> GetSubstitutionsByMethod(IMetadataMethod method, IMetadataType[] classTypeArgs, IMetadataType[] methodTypeArgs)
    {
      var result = new Dictionary<IMetadataTypeParameter, IMetadataType>();
      var typeParameters = method.DeclaringType.TypeParameters;
      // Arguments are matched by position: a null or short array leaves the remaining parameters
      // unmapped, and extra arguments are ignored.
      for (var i = 0; i < typeParameters.Length && i < (classTypeArgs?.Length ?? 0); i++) result[typeParameters[i]] = classTypeArgs[i];
      var methodParameters = method.TypeParameters;
      // Method parameters are added after the type's; the indexer overwrites a repeated key
      // instead of throwing.
      for (var i = 0; i < methodParameters.Length && i < (methodTypeArgs?.Length ?? 0); i++) result[methodParameters[i]] = methodTypeArgs[i];
      return result;
    }
  }

  /// <summary>Finds the handlers of a method body that apply to an instruction; handlers are listed innermost first.</summary>
  public static class ExceptionHandlingUtils
  {
    /// <summary>
    /// The range is half-open, so TryOffset lies inside it and TryOffset + TryLength does not.
    /// </summary>
    private static bool InTry(IMethodBodyExceptionHandler handler, int offset) => offset >= handler.TryOffset && offset < handler.TryOffset + handler.TryLength;

    /// <summary>
    /// For a filter handler, the filter code from FilterOffset up to HandlerOffset also counts as
    /// handler code.
    /// </summary>
    private static bool InHandler(IMethodBodyExceptionHandler handler, int offset) =>
      offset >= handler.HandlerOffset && offset < handler.HandlerOffset + handler.HandlerLength ||
      handler.Type == ExceptionHandlerType.Filter && offset >= handler.FilterOffset && offset < handler.HandlerOffset;

    /// <summary>
    /// Filters and finally blocks match every exception type; a typed catch matches by IsBaseOf on
    /// its catch type; fault handlers never match.
    /// </summary>
    private static bool Catches(IMethodBodyExceptionHandler handler, IMetadataClassType exceptionType) =>
      handler.Type == ExceptionHandlerType.Filter || handler.Type == ExceptionHandlerType.Finally ||
      handler.Type == ExceptionHandlerType.Typed && handler.CatchType.IsBaseOf(exceptionType);

    public static bool IsNearestHandlerForInstruction(IMethodBody body, IMethodBodyExceptionHandler handler, Instruction instruction) =>
      handler != null && InHandler(handler, instruction.Offset);

    /// <summary>
    /// Only typed catches and filters count; an instruction inside a finally returns false.
    /// </summary>
    public static bool WithinCatchHandler(IMethodBody body, Instruction instruction) =>
      body.ExceptionHandlers.Any(h => h.Type is ExceptionHandlerType.Typed or ExceptionHandlerType.Filter && InHandler(h, instruction.Offset));

    /// <summary>The innermost finally whose try block holds the instruction but not the target.</summary>
    public static IMethodBodyExceptionHandler TryFindFinallyBlockUntil(IMethodBody body, Instruction instruction, int targetOffset) =>
      body.ExceptionHandlers.FirstOrDefault(h => h.Type == ExceptionHandlerType.Finally && InTry(h, instruction.Offset) && !InTry(h, targetOffset));

    /// <summary>
    /// Takes the first handler in table order, which is the nearest enclosing one when the table
    /// lists innermost first; null when none covers the offset.
    /// </summary>
    public static IMethodBodyExceptionHandler TryFindExceptionHandler(IMethodBody body, int offset, IMetadataClassType exceptionType) =>
      body.ExceptionHandlers.FirstOrDefault(h => InTry(h, offset) && Catches(h, exceptionType));

    /// <summary>The next handler after the current one, for the same or an enclosing try block.</summary>
    public static IMethodBodyExceptionHandler TryFindNextHandler(IMethodBody body, IMetadataClassType exceptionType, IMethodBodyExceptionHandler current) =>
      body.ExceptionHandlers.SkipWhile(h => h != current).Skip(1).FirstOrDefault(h => InTry(h, current.TryOffset) && Catches(h, exceptionType));
  }
}

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>The operand of ldtoken: a type, a field or a method, as a runtime handle.</summary>
  public class LdtokenOperandValue : IInterpreterStackValue
  {
    public LdtokenOperandValue(object token, IMetadataType handleType)
    {
      Token = token;
      Type = handleType;
    }

    public object Token { get; }
    public IMetadataType Type { get; }
    /// <summary>
    /// The operand is its own stack value, so pushing it needs no conversion.
    /// </summary>
    public IInterpreterStackValue GetStackValue() => this;
    public override string ToString() => $"ldtoken {Token}";
  }
}
