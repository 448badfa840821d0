/*
 * Defines a small metadata API for value presentation, covering types, methods, parameters,
 * assemblies and attributes, plus C# style formatting of those types and an implementation of the
 * API over the metadata reader's IMetadataType and IMetadataMethod. The extension members in
 * JetMetadataLiteEx give every lite type and method the richer members that only the reader-backed
 * classes have, and fall back to empty or default answers for other implementations. Formatting
 * likewise works on structure only for reader-backed types and prints FullName for anything else.
 * JetMetadataToLite wraps reader objects, turning a null type or assembly into null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using System.Linq;
using System.Text;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.MetadataLite.API
{
  /// <summary>A type as the value presentation layer sees it, whatever reads the metadata.</summary>
  public interface IMetadataTypeLite
  {
    string Name { get; }
    string FullName { get; }
    string AssemblyQualifiedName { get; }
    IMetadataTypeLite[] GenericArguments { get; }
    bool IsGeneratedType();
  }

  public interface IMetadataAssemblyLite
  {
    string FullName { get; }
  }

  public interface IMetadataParameterLite
  {
    IMetadataTypeLite Type { get; }
  }

  public interface IMetadataMethodLite
  {
    string Name { get; }
    IMetadataTypeLite OwnerType { get; }
    bool IsGeneratedMethod();
  }

  /// <summary>An attribute as metadata gives it.</summary>
  public interface IMetadataAttributeLite
  {
    /// <summary>The attribute object for attributes the debugger understands, else null.</summary>
    System.Attribute TryParseKnownAttribute();
  }
}

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class TypeFormattingOptions
  {
    /// <summary>
    /// Aliases are on by default, so System.Int32 prints as int.
    /// </summary>
    public bool UseTypeAliases { get; set; } = true;
    public bool FullyQualifiedNames { get; set; }
  }

  public class MethodFormattingOptions
  {
    public TypeFormattingOptions TypeOptions { get; set; } = new TypeFormattingOptions();
  }

  /// <summary>Types and methods written as C# would write them.</summary>
  public static class CSharpFormattingEx
  {
    /// <summary>
    /// Keys are fully qualified metadata names; only these sixteen built-in types get a C# keyword.
    /// </summary>
    private static readonly Dictionary<string, string> ourAliases = new Dictionary<string, string>
    {
      ["System.Boolean"] = "bool", ["System.Char"] = "char", ["System.SByte"] = "sbyte", ["System.Byte"] = "byte",
      ["System.Int16"] = "short", ["System.UInt16"] = "ushort", ["System.Int32"] = "int", ["System.UInt32"] = "uint",
      ["System.Int64"] = "long", ["System.UInt64"] = "ulong", ["System.Single"] = "float", ["System.Double"] = "double",
      ["System.Decimal"] = "decimal", ["System.String"] = "string", ["System.Object"] = "object", ["System.Void"] = "void"
    };

    public static string FormatCSharp(this IMetadataTypeLite type, IPresentationOptions options) => type.FormatCSharp(new TypeFormattingOptions());

    /// <summary>
    /// Only reader-backed types are formatted by structure; any other lite type prints its FullName
    /// unchanged.
    /// </summary>
    public static string FormatCSharp(this IMetadataTypeLite type, TypeFormattingOptions options) =>
      type is JetMetadataTypeLite jet ? Format(jet.Type, options) : type.FullName;

    /// <summary>
    /// Parameter types are formatted unsubstituted, with the owner's options, so a type parameter
    /// prints by its name; methods of other readers get an empty parameter list.
    /// </summary>
    public static string FormatCSharp(this IMetadataMethodLite method, MethodFormattingOptions options) =>
      method.OwnerType.FormatCSharp(options.TypeOptions) + "." + method.Name +
      (method is JetMetadataMethodLite jet ? "(" + string.Join(", ", jet.Method.Parameters.Select(p => Format(p.Type, options.TypeOptions))) + ")" : "()");

    private static string Format(IMetadataType type, TypeFormattingOptions options)
    {
      switch (type)
      {
        // A rank-2 array gets one comma, giving int[,]; a rank-1 array gets none.
        case IMetadataArrayType array: return Format(array.ElementType, options) + "[" + new string(',', (int) array.Rank - 1) + "]";
        case IMetadataPointerType pointer: return Format(pointer.Type, options) + "*";
        case IMetadataReferenceType reference: return "ref " + Format(reference.Type, options);
        case IMetadataTypeParameterReferenceType parameter: return parameter.TypeParameter.Name;
        case IMetadataClassType classType:
          var name = classType.Type.FullyQualifiedName;
          if (options.UseTypeAliases && ourAliases.TryGetValue(name, out var alias)) return alias;
          // Without full names the namespace and its dot are cut, so
          // System.Collections.Generic.List`1 becomes List`1 before the arity suffix is removed.
          if (!options.FullyQualifiedNames && classType.Type.NamespaceName is { Length: > 0 } ns) name = name.Substring(ns.Length + 1);
          var text = new StringBuilder();
          var used = 0;
          // Nested levels are joined by '+', and each level takes its own count of arguments from
          // the flattened Arguments array in order, so Outer`1+Inner`1 with int and string formats
          // as Outer<int>.Inner<string>.
          foreach (var part in name.Split('+'))
          {
            if (text.Length > 0) text.Append('.');
            var tick = part.IndexOf('`');
            var arity = tick < 0 ? 0 : int.Parse(part.Substring(tick + 1));
            text.Append(tick < 0 ? part : part.Substring(0, tick));
            // When fewer arguments remain than the arity, the angle brackets are left out, but the
            // counter still advances.
            if (arity > 0 && classType.Arguments.Length >= used + arity)
              text.Append('<').Append(string.Join(", ", classType.Arguments.Skip(used).Take(arity).Select(a => Format(a, options)))).Append('>');
            used += arity;
          }
          return text.ToString();
      }
      // Any other kind of type prints its FullName.
      return type.FullName;
    }
  }
}

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>A lite type over the metadata reader's type usage.</summary>
  public class JetMetadataTypeLite : IMetadataTypeLite
  {
    public JetMetadataTypeLite(IMetadataType type) { Type = type; }
    public IMetadataType Type { get; }
    /// <summary>
    /// For class types this is the short name without namespace; other types use their full name.
    /// </summary>
    public string Name => Type is IMetadataClassType classType ? classType.Type.Name : Type.FullName;
    public string FullName => Type.FullName;
    public string AssemblyQualifiedName => Type.AssemblyQualifiedName;
    /// <summary>
    /// Non-class types get an empty array, never null.
    /// </summary>
    public IMetadataTypeLite[] GenericArguments => (Type as IMetadataClassType)?.Arguments.Select(a => (IMetadataTypeLite) new JetMetadataTypeLite(a)).ToArray() ?? new IMetadataTypeLite[0];
    public IMetadataAssemblyLite Assembly => (Type as IMetadataClassType)?.Type.Assembly?.ToLite();
    public int GenericParameterCount => (Type as IMetadataClassType)?.Type.TypeParameters.Length ?? 0;
    /// <summary>
    /// A definition is a generic class type whose every argument is still a type parameter
    /// reference, as List&lt;T&gt; is within its own declaration.
    /// </summary>
    public bool IsGenericTypeDefinition => GenericParameterCount > 0 && ((IMetadataClassType) Type).Arguments.All(a => a is IMetadataTypeParameterReferenceType);
    /// <summary>
    /// Zip pairs parameters with arguments by position, so extra arguments are ignored and missing
    /// ones leave parameters unmapped; each argument must be a JetMetadataTypeLite or the cast
    /// throws.
    /// </summary>
    public IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] arguments) =>
      ((IMetadataClassType) Type).Type.ToClassType().SubstituteGenericArguments(((IMetadataClassType) Type).Type.TypeParameters
        .Zip(arguments, (p, a) => (p, a: ((JetMetadataTypeLite) a).Type)).ToDictionary(x => x.p, x => x.a)).ToLite();
    public IMetadataTypeLite GetGenericTypeDefinition() => Type.GetGenericTypeDefinition().ToLite();
    public IEnumerable<IMetadataMethodLite> GetMethods() =>
      (Type as IMetadataClassType)?.Type.GetMethods().Select(m => m.ToLite((IMetadataClassType) Type)) ?? Enumerable.Empty<IMetadataMethodLite>();
    /// <summary>
    /// True when the other type is a base or an implemented interface by IsBaseOf or
    /// IsImplementedBy; a lite type of another reader never matches.
    /// </summary>
    public bool EqualsOrDerivesFrom(IMetadataTypeLite baseType) =>
      baseType is JetMetadataTypeLite other && (other.Type.IsBaseOf(Type) || other.Type.IsImplementedBy(Type));
    public bool IsSubstitutedType() => Mentions(Type);
    public bool IsFullyNotSubstitutedType() => !Mentions(Type);

    /// <summary>
    /// Walks class arguments, array elements, pointers and refs recursively, so
    /// Dictionary&lt;string, T[]&gt; counts as mentioning a type parameter.
    /// </summary>
    private static bool Mentions(IMetadataType type) => type switch
    {
      IMetadataTypeParameterReferenceType _ => true,
      IMetadataClassType classType => classType.Arguments.Any(Mentions),
      IMetadataArrayType array => Mentions(array.ElementType),
      IMetadataPointerType pointer => Mentions(pointer.Type),
      IMetadataReferenceType reference => Mentions(reference.Type),
      _ => false
    };

    public IEnumerable<System.Attribute> GetKnownAttributes(bool inherit)
    {
      // With inherit, the base types are searched too, after the type itself and in the order
      // GetBaseTypes gives them.
      var types = inherit ? new[] {Type}.Concat(Type.GetBaseTypes()) : new[] {Type};
      // Only class types carry attributes here; attributes the parser does not know are dropped,
      // and ToList fixes the result as a list.
      return types.OfType<IMetadataClassType>().SelectMany(t => t.Type.CustomAttributes).Select(a => a.ToLite().TryParseKnownAttribute()).Where(a => a != null).ToList();
    }
    /// <summary>Compiler-generated types have names C# cannot write, such as &lt;&gt;c__DisplayClass0_0.</summary>
    public bool IsGeneratedType() => Name.Contains("<");
    /// <summary>
    /// Two wrappers are equal when IsEqualTo holds for their wrapped types.
    /// </summary>
    public override bool Equals(object obj) => obj is JetMetadataTypeLite other && other.Type.IsEqualTo(Type);
    public override int GetHashCode() => Type.GetHashCode();
    public override string ToString() => FullName;
  }

  public class JetMetadataMethodLite : IMetadataMethodLite
  {
    public JetMetadataMethodLite(IMetadataMethod method, IMetadataClassType owner)
    {
      Method = method;
      // Without an owner the declaring type is used, so parameter types stay in terms of its own
      // type parameters.
      Owner = owner ?? method.DeclaringType.ToClassType();
    }

    public IMetadataMethod Method { get; }
    public IMetadataClassType Owner { get; }
    public string Name => Method.Name;
    public IMetadataTypeLite OwnerType => new JetMetadataTypeLite(Owner);
    /// <summary>
    /// Static constructors are excluded.
    /// </summary>
    public bool IsConstructor => Method.IsConstructor() && !Method.IsStatic;
    /// <summary>
    /// Each parameter type is substituted with the owner's arguments, so on List&lt;int&gt; a
    /// parameter of type T reports int.
    /// </summary>
    public IMetadataParameterLite[] Parameters => Method.Parameters.Select(p => (IMetadataParameterLite) new Parameter(p.Type.SubstituteGenericArguments(Owner).ToLite())).ToArray();
    public uint MetadataToken => Method.Token.Value;

    private class Parameter : IMetadataParameterLite
    {
      public Parameter(IMetadataTypeLite type) { Type = type; }
      public IMetadataTypeLite Type { get; }
    }
    /// <summary>Lambdas and local functions are compiled to methods named like &lt;Main&gt;b__0_0.</summary>
    public bool IsGeneratedMethod() => Name.Contains("<");
    public override string ToString() => $"{Owner.FullName}.{Name}";
  }

  /// <summary>
  /// What the type proxy renderer asks of lite types and methods read by the metadata reader;
  /// types and methods of other readers have no attributes, methods or parameters to give.
  /// </summary>
  public static class JetMetadataLiteEx
  {
    /// <summary>
    /// For lite types of other readers these fall back to null, 0, false, the type itself or an
    /// empty sequence; MakeGenericType casts and so needs a reader-backed type.
    /// </summary>
    extension(IMetadataTypeLite type)
    {
      public IMetadataAssemblyLite Assembly => (type as JetMetadataTypeLite)?.Assembly;
      public int GenericParameterCount => (type as JetMetadataTypeLite)?.GenericParameterCount ?? 0;
      public bool IsGenericTypeDefinition => (type as JetMetadataTypeLite)?.IsGenericTypeDefinition ?? false;
      public IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] arguments) => ((JetMetadataTypeLite) type).MakeGenericType(arguments);
      public IMetadataTypeLite GetGenericTypeDefinition() => (type as JetMetadataTypeLite)?.GetGenericTypeDefinition() ?? type;
      public IEnumerable<IMetadataMethodLite> GetMethods() => (type as JetMetadataTypeLite)?.GetMethods() ?? Enumerable.Empty<IMetadataMethodLite>();
      /// <summary>The attributes the debugger understands (debugger display, type proxy), as attribute objects.</summary>
      public IEnumerable<System.Attribute> GetKnownAttributes(bool inherit) => (type as JetMetadataTypeLite)?.GetKnownAttributes(inherit) ?? Enumerable.Empty<System.Attribute>();
      // For other lite types only equality counts.
      public bool EqualsOrDerivesFrom(IMetadataTypeLite baseType) => (type as JetMetadataTypeLite)?.EqualsOrDerivesFrom(baseType) ?? Equals(type, baseType);
      /// <summary>Whether the type is written with type parameters, such as List&lt;T&gt;.</summary>
      public bool IsSubstitutedType() => (type as JetMetadataTypeLite)?.IsSubstitutedType() ?? false;
      // Lite types of other readers count as not substituted.
      public bool IsFullyNotSubstitutedType() => (type as JetMetadataTypeLite)?.IsFullyNotSubstitutedType() ?? true;
    }

    extension(IMetadataMethodLite method)
    {
      public bool IsConstructor => (method as JetMetadataMethodLite)?.IsConstructor ?? false;
      public IMetadataParameterLite[] Parameters => (method as JetMetadataMethodLite)?.Parameters ?? new IMetadataParameterLite[0];
      // Methods that are not reader-backed report 0.
      public uint MetadataToken => (method as JetMetadataMethodLite)?.MetadataToken ?? 0;
    }
  }

  public class JetMetadataAssemblyLite : IMetadataAssemblyLite
  {
    public JetMetadataAssemblyLite(IMetadataAssembly assembly) { Assembly = assembly; }
    public IMetadataAssembly Assembly { get; }
    public string FullName => Assembly.AssemblyName.FullName;
  }

  public class JetMetadataAttributeLite : IMetadataAttributeLite
  {
    private readonly IMetadataCustomAttribute myAttribute;
    public JetMetadataAttributeLite(IMetadataCustomAttribute attribute) { myAttribute = attribute; }

    /// <summary>
    /// Recognises three attributes by type name, and only when the single constructor argument is a
    /// string, or a type turned into its name; in all other cases it returns null.
    /// </summary>
    public System.Attribute TryParseKnownAttribute()
    {
      switch (myAttribute.TypeName)
      {
        case "System.Diagnostics.DebuggerTypeProxyAttribute" when Argument() is string proxy:
          // The proxy's target may be named Target or TargetTypeName, and the first one present as
          // a string is used.
          return new System.Diagnostics.DebuggerTypeProxyAttribute(proxy) {TargetTypeName = Named("Target") ?? Named("TargetTypeName")};
        case "System.Diagnostics.DebuggerDisplayAttribute" when Argument() is string display:
          return new System.Diagnostics.DebuggerDisplayAttribute(display) {Name = Named("Name"), TargetTypeName = Named("Target")};
        case "System.Runtime.CompilerServices.InternalsVisibleToAttribute" when Argument() is string friend:
          return new System.Runtime.CompilerServices.InternalsVisibleToAttribute(friend);
      }
      return null;
    }

    // Type values are taken by their full names.
    private static object Name(object value) => value is IMetadataClassType type ? type.Type.FullyQualifiedName : value;
    /// <summary>
    /// A constructor with any count of arguments other than one yields null.
    /// </summary>
    private object Argument() => myAttribute.ConstructorArguments is {Length: 1} arguments ? Name(arguments[0].Value) : null;
    /// <summary>
    /// A missing named argument gives null, and so does a value that is neither a string nor a
    /// type, through the as cast.
    /// </summary>
    private string Named(string name) => Name(myAttribute.NamedArguments.FirstOrDefault(a => a.MemberName == name)?.Value) as string;
  }

  public static class JetMetadataToLite
  {
    /// <summary>
    /// Types and assemblies map null to null rather than to a wrapper.
    /// </summary>
    public static IMetadataAssemblyLite ToLite(this IMetadataAssembly assembly) => assembly == null ? null : new JetMetadataAssemblyLite(assembly);
    public static IMetadataAttributeLite ToLite(this IMetadataCustomAttribute attribute) => new JetMetadataAttributeLite(attribute);
    public static IMetadataTypeLite ToLite(this IMetadataType type) => type == null ? null : new JetMetadataTypeLite(type);
    public static IMetadataMethodLite ToLite(this IMetadataMethod method, IMetadataClassType owner = null) => new JetMetadataMethodLite(method, owner);
  }
}
