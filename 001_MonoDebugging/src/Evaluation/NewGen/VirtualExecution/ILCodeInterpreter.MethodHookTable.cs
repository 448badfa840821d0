/*
 * Intercepts calls the IL interpreter meets and answers them without interpreting their IL.
 * TryHookByTable first looks up a hand-written hook by owner type, method name and argument count.
 * Failing that, for a fixed set of primitive, string and math types, it finds the same method by
 * reflection in the debugger's own process. It then converts the interpreter values to runtime
 * objects, invokes the method and wraps the result back into stack values. Exceptions thrown by
 * the invoked method come back as interpreter exception values rather than propagating. Helpers
 * read a debuggee culture object into a CultureInfo, access multidimensional array elements and
 * look up core library resource texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  public partial class ILCodeInterpreter
  {
    private partial class MethodHooks
    {
      /// <summary>
      /// Taken from the owning interpreter at construction and passed on to runtime calls, which
      /// use it for known result types and exception values.
      /// </summary>
      private readonly IInterpreterContext myInterpreterContext;

      public MethodHooks(ILCodeInterpreter interpreter)
      {
        Interpreter = interpreter;
        myInterpreterContext = interpreter.myInterpreterContext;
      }

      public ILCodeInterpreter Interpreter { get; }

      /// <summary>
      /// Signature of every table entry: the hooks instance, the called method and its arguments,
      /// with 'this' first for instance methods. A null return counts as unhandled unless the
      /// method returns void.
      /// </summary>
      private delegate IInterpreterStackValue Hook(MethodHooks hooks, MethodInstantiation method, IInterpreterStackValue[] args);

      /// <summary>Hooks by "Type.Method/parameter count".</summary>
      private static readonly Dictionary<string, Hook> ourHooks = new Dictionary<string, Hook>
      {
        ["System.Threading.Thread.get_CurrentThread/0"] = (h, m, a) => SystemThreadingThread_GetCurrentThread(h, m),
        ["System.Threading.Thread.GetCurrentThreadNative/0"] = (h, m, a) => SystemThreadingThread_GetCurrentThreadNative(h, m),
        ["System.Threading.Thread.GetDomainID/0"] = (h, m, a) => SystemThreadingThread_GetDomainID(h, m),
        ["System.Threading.Thread.get_ManagedThreadId/1"] = (h, m, a) => SystemThreadingThread_get_ManagedThreadId(m, (ObjectStackValue) a[0]),
        ["System.Threading.Thread.nativeGetSafeCulture/4"] = (h, m, a) => SystemThreadingThread_nativeGetSafeCulture(m, (ObjectStackValue) a[0], a[1], a[2], (AddressStackValue) a[3]),
        ["System.IntPtr.op_Explicit/1"] = (h, m, a) => System_IntPtr_OpExplicit(h, m, a[0]),
        ["System.Runtime.InteropServices.MemoryMarshal.GetArrayDataReference/1"] = (h, m, a) => MemoryMarshalGetArrayDataReference(h, m, (SZArrayStackValue) a[0]),
        ["System.SR.GetResourceString/1"] = (h, m, a) => GetResourceValue(a[0].GetAsStringOrNull(), m, h),
        ["System.Environment.GetResourceString/1"] = (h, m, a) => GetResourceValue(a[0].GetAsStringOrNull(), m, h),
        ["System.Environment.GetResourceString/2"] = (h, m, a) => GetResourceValue(a[0].GetAsStringOrNull(), m, h, a[1] as SZArrayStackValue)
      };

      /// <summary>Types whose methods are pure enough to run on the debugger's own runtime over copied values.</summary>
      private static readonly HashSet<string> ourDebuggerRuntimeTypes = new HashSet<string>
      {
        "System.Math", "System.MathF", "System.String", "System.Char", "System.Boolean", "System.Byte", "System.SByte", "System.Int16",
        "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Decimal"
      };

      /// <summary>
      /// Returns true with result set when the call was answered here, and false to leave it
      /// unhandled. The key counts all arguments, 'this' included, so the instance getter
      /// Thread.ManagedThreadId is keyed "System.Threading.Thread.get_ManagedThreadId/1".
      /// </summary>
      internal bool TryHookByTable(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args, out IInterpreterStackValue result)
      {
        var method = methodInstantiation.MethodSpecification.Method;
        var owner = methodInstantiation.MethodSpecification.OwnerType.Type.FullyQualifiedName;
        result = null;
        if (ourHooks.TryGetValue($"{owner}.{method.Name}/{args.Length}", out var hook))
        {
          result = hook(this, methodInstantiation, args);
          // A null from a hook counts as success only for void methods, where there is nothing to
          // return.
          return result != null || methodInstantiation.MethodSpecification.Method.ReturnValue.Type.IsVoid();
        }
        // Only the listed types fall back to the debugger's runtime; constructors on them are
        // declined.
        if (!ourDebuggerRuntimeTypes.Contains(owner) || method.IsConstructor()) return false;
        // Parameter type names drive the ToString overload choice below; they do not include
        // 'this'.
        var parameters = method.Parameters.Select(p => p.Type.FullName).ToArray();
        // Instance ToString on a primitive receives 'this' as args[0], and String is left to the
        // general path. For Int32.ToString(string, IFormatProvider) the parameters are
        // ["System.String", "System.IFormatProvider"] and args has three entries.
        if (method.Name == "ToString" && !method.IsStatic && owner != "System.String")
        {
          // The branches go from most to least specific. A one-parameter overload that is not
          // IFormatProvider, or whose receiver is not an address, reaches the last branch. Any
          // other shape leaves result null.
          if (parameters.Length == 0) result = CallMethodOnDebuggerRuntimeWithCulture1(this, methodInstantiation, args[0]);
          else if (parameters.SequenceEqual(new[] {"System.IFormatProvider"}) && args[0] is AddressStackValue address)
            result = ToStringOnPrimitives_IFormatProvider(this, methodInstantiation, address, args[1]);
          else if (parameters.SequenceEqual(new[] {"System.String", "System.IFormatProvider"}) && args[0] is AddressStackValue formatAddress)
            result = ToStringOnPrimitives_FormatString_IFormatProvider(this, methodInstantiation, formatAddress, args[1], args[2]);
          else if (parameters.Length == 1) result = CallMethodOnDebuggerRuntimeWithCulture2(this, methodInstantiation, args[0], args[1]);
        }
        else if (args.Length == 3) result = CallMethodOnDebuggerRuntime3(this, methodInstantiation, args[0], args[1], args[2]);
        else if (args.Length == 4) result = CallMethodOnDebuggerRuntime4(this, methodInstantiation, args[0], args[1], args[2], args[3]);
        else result = CallMethodOnDebuggerRuntime(this, methodInstantiation, parameters: args);
        // CallMethodOnDebuggerRuntime returns a thrown exception as a non-null value, so on that
        // path an exception counts as handled.
        return result != null;
      }

      /// <summary>Null when the method or one of its arguments does not exist on the debugger side.</summary>
      private static IInterpreterStackValue CallMethodOnDebuggerRuntime(MethodHooks hooks, MethodInstantiation m, CultureInfo cultureInfo = null,
        params IInterpreterStackValue[] parameters)
      {
        // A null resource in a using statement is allowed and skipped, so no culture is switched
        // unless one is given; otherwise the cookie is disposed after the call.
        using (cultureInfo == null ? null : Mono.DebuggingHelp.Launch.CultureCookie.SetCulture(cultureInfo))
        {
          var result = MethodHookingUtils.CallMethodOnDebuggerRuntime(m, parameters, out var exception, hooks.myInterpreterContext);
          // A thrown exception takes precedence over the result, which is null in that case
          // anyway.
          return exception ?? result;
        }
      }
    }

    /// <summary>Substitutes calls the interpreter should not or cannot interpret.</summary>
    private static class MethodHookingUtils
    {
      /// <summary>
      /// The options parameter is not consulted; every call goes to the table lookup.
      /// </summary>
      public static bool TryHook(MethodHooks hooks, IEvaluationOptions options, MethodInstantiation methodInstantiation, IInterpreterStackValue[] args,
        out IInterpreterStackValue result) =>
        hooks.TryHookByTable(methodInstantiation, args, out result);

      /// <summary>
      /// Runs the method on the debugger's runtime over copies of the arguments; null (and no
      /// exception) when the method or an argument has no counterpart here.
      /// </summary>
      public static IInterpreterStackValue CallMethodOnDebuggerRuntime(MethodInstantiation methodInstantiation, IInterpreterStackValue[] parameters,
        out IInterpreterStackValue exception, IInterpreterContext context)
      {
        exception = null;
        var specification = methodInstantiation.MethodSpecification;
        var method = specification.Method;
        // Resolves the owner by name inside the debugger's process; a type not found there yields
        // null and the call is declined.
        var type = Type.GetType(specification.OwnerType.Type.FullyQualifiedName);
        var parameterTypes = method.Parameters.Select(p => Type.GetType(p.Type.FullName)).ToArray();
        if (type == null || parameterTypes.Any(t => t == null)) return null;
        // Binds the exact overload by the resolved parameter types, public or not, static or
        // instance as the metadata says.
        var runtimeMethod = type.GetMethod(method.Name, BindingFlags.Public | BindingFlags.NonPublic | (method.IsStatic ? BindingFlags.Static : BindingFlags.Instance), null, parameterTypes, null);
        // A method that still has open generic parameters cannot be invoked, so it is declined.
        if (runtimeMethod == null || runtimeMethod.ContainsGenericParameters) return null;
        var values = new object[parameters.Length];
        for (var i = 0; i < parameters.Length; i++)
        {
          // For an instance method args[0] is the receiver, so indexes shift by one. For
          // Int32.CompareTo(Int32) with args [this, other], i = 0 expects Int32 itself and i = 1
          // expects parameterTypes[0].
          var expected = method.IsStatic ? parameterTypes[i] : i == 0 ? type : parameterTypes[i - 1];
          // One unconvertible argument declines the whole call with null and no exception.
          if (!TryToRuntimeValue(parameters[i], expected, out values[i])) return null;
        }
        object result;
        try
        {
          // Instance calls split the receiver off the argument array before invoking.
          result = method.IsStatic ? runtimeMethod.Invoke(null, values) : runtimeMethod.Invoke(values[0], values.Skip(1).ToArray());
        }
        catch (TargetInvocationException e)
        {
          // Reflection wraps the method's own exception, and its inner exception is turned into an
          // interpreter exception value for the caller to return.
          exception = e.InnerException.CreateInterpreterThrownException(context);
          return null;
        }
        // Generic return types are resolved against the instantiation so that wrapped results
        // carry a concrete type.
        var returnType = method.ReturnValue.Type.SubstituteGenericArguments(methodInstantiation);
        switch (result)
        {
          // A null result means either a void return or a null reference of the declared return
          // type.
          case null: return returnType.IsVoid() ? null : NullStackValue.CreateNullReference(returnType);
          case string text: return new StringStackValue(text, context.GetKnownType(ElementType.STRING));
          // Runtime primitives map to the debuggee's known type of the same element type.
          // Everything else stays a debugger-side object that TryToRuntimeValue can unwrap when it
          // is passed back in.
          case var primitive when primitive.GetType().IsPrimitive: return new PrimitiveStackValue(primitive, context.GetKnownType(primitive.GetType().ToElementType()));
          default: return new DebuggerRuntimeObjectStackValue(result, returnType);
        }
      }

      /// <summary>
      /// Converts one interpreter value to an object for reflection, given the parameter's runtime
      /// type. Returns false for any value kind not listed, including an address when a reference
      /// type is expected.
      /// </summary>
      private static bool TryToRuntimeValue(IInterpreterStackValue value, Type expected, out object result)
      {
        result = null;
        switch (value?.GetStackValue())
        {
          // A value type passed by address is read through the address and then converted as the
          // value itself.
          case AddressStackValue address when expected.IsValueType:
            return TryToRuntimeValue(address.Dereference(address.Type), expected, out result);
          case PrimitiveStackValue primitive when !(primitive is AddressStackValue):
            var elementType = expected.ToElementType();
            // Simple primitives go through ClrArithmetic.Conv to the expected element type; other
            // primitives pass as stored.
            result = elementType.IsSimplePrimitive() ? ClrArithmetic.Instance.Conv(primitive.Value, elementType) : primitive.Value;
            return true;
          case StringStackValue text:
            result = text.Value;
            return true;
          case NullStackValue _:
            // Null fits only reference-type parameters, and result stays null.
            return !expected.IsValueType;
          case DebuggerRuntimeObjectStackValue runtimeObject:
            result = runtimeObject.Value;
            return true;
        }
        return false;
      }

      /// <summary>The culture a culture object of the debuggee names; the invariant culture when it cannot be read.</summary>
      public static CultureInfo GetTargetCultureInfo(MethodHooks hooks, IInterpreterContext context, IInterpreterStackValue cultureInfo)
      {
        // Unwraps the origin first. Anything other than a debugger-side CultureInfo or an object
        // with a _name field falls back to the invariant culture.
        switch (cultureInfo?.GetStackValue())
        {
          case DebuggerRuntimeObjectStackValue { Value: CultureInfo culture }: return culture;
          case ObjectStackValue obj when obj.Type is IMetadataClassType type && type.Type.GetFields().FirstOrDefault(f => f.Name == "_name") is { } field:
            var name = obj.GetField(new FieldSpecification(field, type)).GetAsStringOrNull();
            // A null name also maps to the invariant culture.
            return name == null ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(name);
        }
        return CultureInfo.InvariantCulture;
      }
    }

    private static class ArrayMethodsHooks
    {
      /// <summary>
      /// Indexes are read as int and passed in dimension order.
      /// </summary>
      public static IInterpreterStackValue MultiDimArray_Get(MultiDimArray array, PrimitiveStackValue[] indexes) =>
        array.GetElement(indexes.Select(i => i.GetPrimitiveValue<int>()).ToArray());

      public static IInterpreterStackValue MultiDimArray_Set(MethodHooks hooks, MultiDimArray array, PrimitiveStackValue[] indexes, IInterpreterStackValue value)
      {
        array.SetElement(indexes.Select(i => i.GetPrimitiveValue<int>()).ToArray(), value);
        // Null stands for the void result of a store.
        return null;
      }
    }

    private static class SystemEnvironmentMethodHooks
    {
      /// <summary>Resource names of the core library whose texts may be shown in the debugger's culture.</summary>
      public static readonly HashSet<string> KnownMSCorLibResourcesNames = new HashSet<string>
      {
        "Arg_NullReferenceException", "Arg_IndexOutOfRangeException", "Arg_InvalidCastException", "Arg_DivideByZero", "Arg_OverflowException",
        "Arg_ArgumentOutOfRangeException", "ArgumentNull_Generic", "ArgumentOutOfRange_Index", "Arg_NotImplementedException", "Arg_NotSupportedException",
        "InvalidOperation_EmptyStack", "InvalidOperation_EmptyQueue", "Arg_KeyNotFound", "Arg_KeyNotFoundWithKey"
      };
    }
  }
}

namespace Mono.Debugging.HelperServices.GeneratedEvaluationAssemblies.ValueProviders
{
  /// <summary>Texts of the core library's resources in the current culture.</summary>
  public static class ResourcesProvider
  {
    /// <summary>
    /// Reads the string table embedded in the assembly that defines object in the debugger's own
    /// runtime.
    /// </summary>
    private static readonly ResourceManager ourResources = new ResourceManager("System.Private.CoreLib.Strings", typeof(object).Assembly);

    /// <summary>
    /// Looks up the text in the current UI culture and returns the name itself when no text is
    /// found.
    /// </summary>
    public static string GetResourceString(string name) => ourResources.GetString(name, CultureInfo.CurrentUICulture) ?? name;
  }
}
