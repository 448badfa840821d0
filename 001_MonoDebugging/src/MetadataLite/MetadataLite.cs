using System.Collections.Generic;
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

  public interface IMetadataMethodLite
  {
    string Name { get; }
    IMetadataTypeLite OwnerType { get; }
    bool IsGeneratedMethod();
  }
}

namespace Mono.Debugging.MetadataLite.API.Formatting
{
  public class TypeFormattingOptions
  {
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
    private static readonly Dictionary<string, string> ourAliases = new Dictionary<string, string>
    {
      ["System.Boolean"] = "bool", ["System.Char"] = "char", ["System.SByte"] = "sbyte", ["System.Byte"] = "byte",
      ["System.Int16"] = "short", ["System.UInt16"] = "ushort", ["System.Int32"] = "int", ["System.UInt32"] = "uint",
      ["System.Int64"] = "long", ["System.UInt64"] = "ulong", ["System.Single"] = "float", ["System.Double"] = "double",
      ["System.Decimal"] = "decimal", ["System.String"] = "string", ["System.Object"] = "object", ["System.Void"] = "void"
    };

    public static string FormatCSharp(this IMetadataTypeLite type, IPresentationOptions options) => type.FormatCSharp(new TypeFormattingOptions());

    public static string FormatCSharp(this IMetadataTypeLite type, TypeFormattingOptions options) =>
      type is JetMetadataTypeLite jet ? Format(jet.Type, options) : type.FullName;

    public static string FormatCSharp(this IMetadataMethodLite method, MethodFormattingOptions options) =>
      method.OwnerType.FormatCSharp(options.TypeOptions) + "." + method.Name +
      (method is JetMetadataMethodLite jet ? "(" + string.Join(", ", jet.Method.Parameters.Select(p => Format(p.Type, options.TypeOptions))) + ")" : "()");

    private static string Format(IMetadataType type, TypeFormattingOptions options)
    {
      switch (type)
      {
        case IMetadataArrayType array: return Format(array.ElementType, options) + "[" + new string(',', (int) array.Rank - 1) + "]";
        case IMetadataPointerType pointer: return Format(pointer.Type, options) + "*";
        case IMetadataReferenceType reference: return "ref " + Format(reference.Type, options);
        case IMetadataTypeParameterReferenceType parameter: return parameter.TypeParameter.Name;
        case IMetadataClassType classType:
          var name = classType.Type.FullyQualifiedName;
          if (options.UseTypeAliases && ourAliases.TryGetValue(name, out var alias)) return alias;
          if (!options.FullyQualifiedNames && classType.Type.NamespaceName is { Length: > 0 } ns) name = name.Substring(ns.Length + 1);
          var text = new StringBuilder();
          var used = 0;
          foreach (var part in name.Split('+'))
          {
            if (text.Length > 0) text.Append('.');
            var tick = part.IndexOf('`');
            var arity = tick < 0 ? 0 : int.Parse(part.Substring(tick + 1));
            text.Append(tick < 0 ? part : part.Substring(0, tick));
            if (arity > 0 && classType.Arguments.Length >= used + arity)
              text.Append('<').Append(string.Join(", ", classType.Arguments.Skip(used).Take(arity).Select(a => Format(a, options)))).Append('>');
            used += arity;
          }
          return text.ToString();
      }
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
    public string Name => Type is IMetadataClassType classType ? classType.Type.Name : Type.FullName;
    public string FullName => Type.FullName;
    public string AssemblyQualifiedName => Type.AssemblyQualifiedName;
    public IMetadataTypeLite[] GenericArguments => (Type as IMetadataClassType)?.Arguments.Select(a => (IMetadataTypeLite) new JetMetadataTypeLite(a)).ToArray() ?? new IMetadataTypeLite[0];
    /// <summary>Compiler-generated types have names C# cannot write, such as &lt;&gt;c__DisplayClass0_0.</summary>
    public bool IsGeneratedType() => Name.Contains("<");
    public override bool Equals(object obj) => obj is JetMetadataTypeLite other && other.Type.IsEqualTo(Type);
    public override int GetHashCode() => Type.GetHashCode();
    public override string ToString() => FullName;
  }

  public class JetMetadataMethodLite : IMetadataMethodLite
  {
    public JetMetadataMethodLite(IMetadataMethod method, IMetadataClassType owner)
    {
      Method = method;
      Owner = owner ?? method.DeclaringType.ToClassType();
    }

    public IMetadataMethod Method { get; }
    public IMetadataClassType Owner { get; }
    public string Name => Method.Name;
    public IMetadataTypeLite OwnerType => new JetMetadataTypeLite(Owner);
    /// <summary>Lambdas and local functions are compiled to methods named like &lt;Main&gt;b__0_0.</summary>
    public bool IsGeneratedMethod() => Name.Contains("<");
    public override string ToString() => $"{Owner.FullName}.{Name}";
  }

  public static class JetMetadataToLite
  {
    public static IMetadataTypeLite ToLite(this IMetadataType type) => type == null ? null : new JetMetadataTypeLite(type);
    public static IMetadataMethodLite ToLite(this IMetadataMethod method, IMetadataClassType owner = null) => new JetMetadataMethodLite(method, owner);
  }
}
