// Stand-in for the metadata reader's helpers (JetBrains.Metadata.Utils, JetBrains.Metadata.Access):
// assembly names, metadata tokens, and the type questions the callers ask (value type, primitive,
// inheritance, generic substitution, element types and sizes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace JetBrains.Metadata.Access
{
  public readonly struct MetadataToken : IEquatable<MetadataToken>
  {
    public MetadataToken(uint value) { Value = value; }
    public uint Value { get; }
    public uint Rid => Value & 0x00FFFFFF;
    public bool IsNull => Rid == 0;
    public bool Equals(MetadataToken other) => Value == other.Value;
    public override bool Equals(object obj) => obj is MetadataToken other && Equals(other);
    public override int GetHashCode() => (int) Value;
    public static implicit operator uint(MetadataToken token) => token.Value;
    public override string ToString() => $"0x{Value:X8}";
  }
}

namespace JetBrains.Metadata.Utils
{
  public static class AssemblyFileEx
  {
    public static FileSystemPath FindAssemblyFile(this FileSystemPath directory, AssemblyNameInfo name) => directory.FindAssemblyFile(name, true);

    /// <summary>The file NAME.dll or NAME.exe of the assembly in this directory, or null.</summary>
    public static FileSystemPath FindAssemblyFile(this FileSystemPath directory, AssemblyNameInfo name, bool checkVersion)
    {
      foreach (var extension in new[] {".dll", ".exe"})
      {
        var file = directory.Combine(name.Name + extension);
        if (!file.ExistsFile) continue;
        if (checkVersion && AssemblyName.GetAssemblyName(file.FullPath).Version != name.Version) continue;
        return file;
      }
      return null;
    }
  }

  public static class ElementTypeEx
  {
    private static readonly Dictionary<ElementType, Type> ourPrimitives = new Dictionary<ElementType, Type>
    {
      [ElementType.BOOLEAN] = typeof(bool), [ElementType.CHAR] = typeof(char), [ElementType.I1] = typeof(sbyte),
      [ElementType.U1] = typeof(byte), [ElementType.I2] = typeof(short), [ElementType.U2] = typeof(ushort),
      [ElementType.I4] = typeof(int), [ElementType.U4] = typeof(uint), [ElementType.I8] = typeof(long),
      [ElementType.U8] = typeof(ulong), [ElementType.R4] = typeof(float), [ElementType.R8] = typeof(double),
      [ElementType.I] = typeof(IntPtr), [ElementType.U] = typeof(UIntPtr)
    };

    public static Type ToPrimitiveType(this ElementType type) => ourPrimitives.TryGetValue(type, out var result) ? result : null;

    public static ElementType ToElementType(this Type type)
    {
      foreach (var pair in ourPrimitives)
        if (pair.Value == type) return pair.Key;
      if (type == typeof(string)) return ElementType.STRING;
      if (type == typeof(object)) return ElementType.OBJECT;
      return ElementType.END;
    }

    public static bool IsIntegral(this ElementType type) =>
      type is ElementType.I1 or ElementType.U1 or ElementType.I2 or ElementType.U2 or ElementType.I4 or ElementType.U4
        or ElementType.I8 or ElementType.U8 or ElementType.I or ElementType.U or ElementType.CHAR or ElementType.BOOLEAN;

    public static bool IsSimplePrimitive(this ElementType type) => ourPrimitives.ContainsKey(type);

    public static int Size(this ElementType type) => (int) type.GetSize();

    public static uint GetSize(this ElementType type)
    {
      switch (type)
      {
        case ElementType.BOOLEAN: case ElementType.I1: case ElementType.U1: return 1;
        case ElementType.CHAR: case ElementType.I2: case ElementType.U2: return 2;
        case ElementType.I4: case ElementType.U4: case ElementType.R4: return 4;
        case ElementType.I8: case ElementType.U8: case ElementType.R8: return 8;
        default: return (uint) IntPtr.Size;
      }
    }

    public static ElementType ToSigned(this ElementType type)
    {
      switch (type)
      {
        case ElementType.U1: return ElementType.I1;
        case ElementType.U2: return ElementType.I2;
        case ElementType.U4: return ElementType.I4;
        case ElementType.U8: return ElementType.I8;
        case ElementType.U: return ElementType.I;
        default: return type;
      }
    }
  }

}

namespace JetBrains.Metadata.Reader.Impl
{
  using JetBrains.Metadata.Utils;

  /// <summary>Type names parsed from text, not looked up in any assembly: "N.T`1+U[[A, asm]][], asm".</summary>
  public static class TypeNamesUtil
  {
    /// <summary>Null when the text is not a type name.</summary>
    public static IMetadataType ParseTypeName(string text)
    {
      try
      {
        var position = 0;
        var type = Parse(text, ref position);
        return position == text.Length ? type : null;
      }
      catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
      {
        return null;
      }
    }

    private static IMetadataType Parse(string text, ref int position)
    {
      var name = new System.Text.StringBuilder();
      while (position < text.Length && text[position] != '[' && text[position] != ',' && text[position] != ']') name.Append(text[position++]);
      var arguments = new List<IMetadataType>();
      if (position + 1 < text.Length && text[position] == '[' && text[position + 1] == '[')
      {
        position++;
        while (text[position] == '[')
        {
          position++;
          arguments.Add(Parse(text, ref position));
          position++;
          if (text[position] == ',') position++;
        }
        position++;
      }
      var ranks = new List<uint>();
      while (position < text.Length && text[position] == '[')
      {
        var end = text.IndexOf(']', position);
        ranks.Add((uint) (end - position));
        position = end + 1;
      }
      string assembly = null;
      if (position < text.Length && text[position] == ',')
      {
        var end = text.IndexOf(']', position);
        if (end < 0) end = text.Length;
        assembly = text.Substring(position + 1, end - position - 1).Trim();
        position = end;
      }
      var fullName = name.ToString().Trim();
      if (fullName.Length == 0) throw new FormatException("Empty type name");
      IMetadataType type = new ClassType(new UnresolvedTypeInfo(fullName, assembly == null ? null : new AssemblyNameInfo(assembly)), arguments.ToArray());
      foreach (var rank in ranks) type = new ArrayType(type, rank);
      return type;
    }
  }

  /// <summary>A type known only by its name and, maybe, its assembly's name.</summary>
  public class UnresolvedTypeInfo : IMetadataTypeInfo
  {
    public UnresolvedTypeInfo(string fullName, AssemblyNameInfo assemblyName)
    {
      FullyQualifiedName = fullName;
      DeclaringAssemblyName = assemblyName;
    }

    public Access.MetadataToken Token => new Access.MetadataToken(0);
    public IMetadataAssembly Assembly => null;
    public string Name => FullyQualifiedName.Substring(FullyQualifiedName.LastIndexOfAny(new[] {'.', '+'}) + 1);
    public string NamespaceName => FullyQualifiedName.Contains('.') ? FullyQualifiedName.Substring(0, FullyQualifiedName.LastIndexOf('.')) : "";
    public string FullyQualifiedName { get; }
    public AssemblyNameInfo DeclaringAssemblyName { get; }
    public IMetadataTypeInfo DeclaringType => null;
    public IMetadataClassType Base => null;
    public IMetadataClassType[] Interfaces => new IMetadataClassType[0];
    public IMetadataTypeParameter[] TypeParameters => new IMetadataTypeParameter[0];
    public bool IsBeforeFieldInit => false;
    public bool IsInterface => false;
    public bool IsAbstract => false;
    public IMetadataMethod[] GetMethods() => new IMetadataMethod[0];
    public IMetadataField[] GetFields() => new IMetadataField[0];
    public IEnumerable<IMetadataCustomAttribute> CustomAttributes => new IMetadataCustomAttribute[0];
    public override string ToString() => FullyQualifiedName;
  }
}

namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  internal static class NamespaceMarker { }
}

namespace JetBrains.Metadata.Reader.Impl.Tables
{
  /// <summary>A row of the method definition table.</summary>
  public readonly struct MethodInfo
  {
    public MethodInfo(uint rid) { Rid = rid; }
    public uint Rid { get; }
  }
}

namespace JetBrains.Metadata.Reader.Impl.CollectionReaders { internal static class NamespaceMarker { } }
namespace JetBrains.Metadata.Reader.Impl.CollectionReadersHolders { internal static class NamespaceMarker { } }
namespace JetBrains.Metadata.Reader.Impl.Coders { internal static class NamespaceMarker { } }

namespace JetBrains.Metadata.Reader.API
{
  using JetBrains.Metadata.Utils;

  /// <summary>The type questions the callers ask: value type, primitive, inheritance, generic substitution, element types and sizes.</summary>
  public static class MetadataTypeEx
  {
    internal static string WellKnownName(ElementType type)
    {
      switch (type)
      {
        case ElementType.STRING: return "System.String";
        case ElementType.OBJECT: return "System.Object";
        case ElementType.VOID: return "System.Void";
        case ElementType.ARRAY: case ElementType.SZARRAY: return "System.Array";
        case ElementType.TYPEDBYREF: return "System.TypedReference";
        default: return type.ToPrimitiveType()?.FullName ?? throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }

    public static IMetadataArrayType MakeArrayType(this IMetadataType elementType, uint rank = 1) => new ArrayType(elementType, rank);

    public static IMetadataClassType ToClassType(this IMetadataTypeInfo type) =>
      new ClassType(type, type.TypeParameters.Select(p => (IMetadataType) new TypeParameterReferenceType(p)).ToArray());

    public static bool IsConstructor(this IMetadataMethod method) => method.Name == ".ctor" || method.Name == ".cctor";

    public static bool HasCustomAttribute(this IMetadataEntity entity, string attributeName) => entity.GetCustomAttributes(attributeName).Any();

    public static int Index(this IMetadataParameter parameter) => parameter.Position;

    public static MetadataLoader GetLoader(this IMetadataClassType type) => type.Type.Assembly?.Loader;

    private static CecilTypeInfo Info(IMetadataType type) => (type as IMetadataClassType)?.Type as CecilTypeInfo;

    public static ElementType ToElementType(this IMetadataType type)
    {
      switch (type)
      {
        case IMetadataArrayType array: return array.Rank == 1 ? ElementType.SZARRAY : ElementType.ARRAY;
        case IMetadataPointerType _: return ElementType.PTR;
        case IMetadataReferenceType _: return ElementType.BYREF;
        case IMetadataTypeParameterReferenceType parameter: return parameter.TypeParameter.Kind == TypeParameterKind.Method ? ElementType.MVAR : ElementType.VAR;
        case IMetadataClassType classType:
          if (classType.Type.NamespaceName != "System" || classType.Type.DeclaringType != null) return ElementType.END;
          switch (classType.Type.Name)
          {
            case "Boolean": return ElementType.BOOLEAN;
            case "Char": return ElementType.CHAR;
            case "SByte": return ElementType.I1;
            case "Byte": return ElementType.U1;
            case "Int16": return ElementType.I2;
            case "UInt16": return ElementType.U2;
            case "Int32": return ElementType.I4;
            case "UInt32": return ElementType.U4;
            case "Int64": return ElementType.I8;
            case "UInt64": return ElementType.U8;
            case "Single": return ElementType.R4;
            case "Double": return ElementType.R8;
            case "IntPtr": return ElementType.I;
            case "UIntPtr": return ElementType.U;
            case "String": return ElementType.STRING;
            case "Object": return ElementType.OBJECT;
            case "Void": return ElementType.VOID;
            case "TypedReference": return ElementType.TYPEDBYREF;
          }
          return ElementType.END;
      }
      return ElementType.END;
    }

    public static bool IsValueType(this IMetadataType type) => Info(type)?.IsValueType ?? false;
    public static bool IsValueType(this IMetadataTypeInfo type) => (type as CecilTypeInfo)?.IsValueType ?? false;
    public static bool IsEnum(this IMetadataTypeInfo type) => (type as CecilTypeInfo)?.IsEnum ?? false;
    public static bool IsEnum(this IMetadataType type) => Info(type)?.IsEnum ?? false;
    public static bool IsPrimitive(this IMetadataType type) => type.ToElementType().IsSimplePrimitive();
    public static bool IsPrimitiveOrEnum(this IMetadataType type) => type.IsPrimitive() || type.IsEnum();
    public static bool IsString(this IMetadataType type) => type.ToElementType() == ElementType.STRING;
    public static bool IsVoid(this IMetadataType type) => type.ToElementType() == ElementType.VOID;
    public static bool IsInt(this IMetadataType type) => type.ToElementType() == ElementType.I4;
    public static bool IsInterface(this IMetadataType type) => (type as IMetadataClassType)?.Type.IsInterface ?? false;
    public static bool IsGenericType(this IMetadataType type) => type is IMetadataClassType { Arguments.Length: > 0 };
    public static bool IsReferenceType(this IMetadataType type) => type is IMetadataReferenceType;
    public static bool IsRuntimeType(this IMetadataType type) => type.FullName is "System.RuntimeType" or "System.Type";

    public static bool IsDelegate(this IMetadataType type) =>
      type is IMetadataClassType classType && classType.Type.Base?.FullName == "System.MulticastDelegate";

    public static IMetadataType GetGenericTypeDefinition(this IMetadataType type) =>
      type is IMetadataClassType classType ? classType.Type.ToClassType() : type;

    public static IMetadataType[] GetGenericArgumentsForType(this IMetadataType type) =>
      type is IMetadataClassType { Arguments.Length: > 0 } classType ? classType.Arguments : null;

    public static IMetadataType UnwrapFromReferenceAndPointer(this IMetadataType type)
    {
      while (true)
      {
        switch (type)
        {
          case IMetadataReferenceType reference: type = reference.Type; continue;
          case IMetadataPointerType pointer: type = pointer.Type; continue;
          default: return type;
        }
      }
    }

    /// <summary>The underlying type of an enum (its value__ field), or the type itself.</summary>
    public static IMetadataType UnwrapEnumType(this IMetadataType type) =>
      type.IsEnum() ? ((IMetadataClassType) type).Type.GetFields().First(f => !f.IsStatic).Type : type;

    public static int? GetPrimitiveTypeSize(this IMetadataType type)
    {
      var elementType = type.UnwrapEnumType().ToElementType();
      return elementType.IsSimplePrimitive() ? elementType.Size() : (int?) null;
    }

    /// <summary>Whether a value stored as this type can be read as the other one (same size primitives, or equal types).</summary>
    public static bool CanBeDefAs(this IMetadataType type, IMetadataType asType) =>
      type.IsEqualTo(asType) || type.GetPrimitiveTypeSize() is int size && size == asType.GetPrimitiveTypeSize();

    public static IMetadataField GetFirstCharFieldType(this IMetadataType stringType) =>
      ((IMetadataClassType) stringType).Type.GetFields().First(f => f.Name is "_firstChar" or "m_firstChar");

    public static bool IsEqualTo(this IMetadataType left, IMetadataType right)
    {
      if (ReferenceEquals(left, right)) return true;
      if (left == null || right == null) return false;
      switch (left)
      {
        case IMetadataClassType l when right is IMetadataClassType r:
          return Equals(l.Type, r.Type) && l.Arguments.Length == r.Arguments.Length && l.Arguments.Zip(r.Arguments, IsEqualTo).All(x => x);
        case IMetadataArrayType l when right is IMetadataArrayType r: return l.Rank == r.Rank && l.ElementType.IsEqualTo(r.ElementType);
        case IMetadataPointerType l when right is IMetadataPointerType r: return l.Type.IsEqualTo(r.Type);
        case IMetadataReferenceType l when right is IMetadataReferenceType r: return l.Type.IsEqualTo(r.Type);
        case IMetadataTypeParameterReferenceType l when right is IMetadataTypeParameterReferenceType r: return Equals(l.TypeParameter, r.TypeParameter);
      }
      return false;
    }

    public static IEnumerable<IMetadataClassType> GetBaseTypes(this IMetadataType type)
    {
      for (var current = type.GetBaseType(); current != null; current = current.GetBaseType())
        yield return current;
    }

    public static IMetadataClassType GetBaseType(this IMetadataType type)
    {
      switch (type)
      {
        case IMetadataClassType classType:
          return (IMetadataClassType) classType.Type.Base?.SubstituteGenericArguments(classType);
        case IMetadataArrayType array:
          return FindLoader(array)?.GetWellKnownType(ElementType.ARRAY).ToClassType();
      }
      return null;
    }

    /// <summary>The loader of the innermost class type, or null for a bare type parameter.</summary>
    public static MetadataLoader FindLoader(this IMetadataType type)
    {
      switch (type)
      {
        case IMetadataClassType classType: return classType.Type.Assembly?.Loader;
        case IMetadataArrayType array: return FindLoader(array.ElementType);
        case IMetadataPointerType pointer: return FindLoader(pointer.Type);
        case IMetadataReferenceType reference: return FindLoader(reference.Type);
      }
      return null;
    }

    public static IEnumerable<IMetadataClassType> GetInterfaces(this IMetadataType type)
    {
      var seen = new List<IMetadataClassType>();
      foreach (var current in new[] {type}.Concat(type.GetBaseTypes()).OfType<IMetadataClassType>())
        foreach (var iface in current.Type.Interfaces)
        {
          var substituted = (IMetadataClassType) iface.SubstituteGenericArguments(current);
          if (seen.Any(s => s.IsEqualTo(substituted))) continue;
          seen.Add(substituted);
          foreach (var inherited in substituted.GetInterfaces())
            if (!seen.Any(s => s.IsEqualTo(inherited))) seen.Add(inherited);
        }
      return seen;
    }

    /// <summary>True when the type is this type or derives from it.</summary>
    public static bool IsBaseOf(this IMetadataType baseType, IMetadataType type) =>
      type.IsEqualTo(baseType) || type.GetBaseTypes().Any(b => b.IsEqualTo(baseType));

    public static bool IsImplementedBy(this IMetadataType iface, IMetadataType type) =>
      iface.IsInterface() && (type.IsEqualTo(iface) || type.GetInterfaces().Any(i => i.IsEqualTo(iface)));

    public static IMetadataType SubstituteGenericArguments(this IMetadataType type, IMetadataClassType owner) =>
      type.SubstituteGenericArguments(owner.Type.TypeParameters.Zip(owner.Arguments, (p, a) => (p, a)).ToDictionary(x => x.p, x => x.a));

    public static IMetadataType SubstituteGenericArguments(this IMetadataType type, MethodInstantiation method)
    {
      var owner = method.MethodSpecification.OwnerType;
      var map = owner.Type.TypeParameters.Zip(owner.Arguments, (p, a) => (p, a))
        .Concat(method.MethodSpecification.Method.TypeParameters.Zip(method.GenericArguments, (p, a) => (p, a)))
        .ToDictionary(x => x.p, x => x.a);
      return type.SubstituteGenericArguments(map);
    }

    public static IMetadataClassType SubstituteGenericArguments(this IMetadataClassType type, IDictionary<IMetadataTypeParameter, IMetadataType> substitution) =>
      (IMetadataClassType) ((IMetadataType) type).SubstituteGenericArguments(substitution);

    public static IMetadataType SubstituteGenericArguments(this IMetadataType type, IDictionary<IMetadataTypeParameter, IMetadataType> substitution)
    {
      if (substitution == null || substitution.Count == 0) return type;
      switch (type)
      {
        case IMetadataTypeParameterReferenceType parameter:
          return substitution.TryGetValue(parameter.TypeParameter, out var argument) && argument != null ? argument : type;
        case IMetadataClassType classType when classType.Arguments.Length > 0:
          return new ClassType(classType.Type, classType.Arguments.Select(a => a.SubstituteGenericArguments(substitution)).ToArray());
        case IMetadataArrayType array: return new ArrayType(array.ElementType.SubstituteGenericArguments(substitution), array.Rank);
        case IMetadataPointerType pointer: return new PointerType(pointer.Type.SubstituteGenericArguments(substitution));
        case IMetadataReferenceType reference: return new ReferenceType(reference.Type.SubstituteGenericArguments(substitution));
      }
      return type;
    }

    /// <summary>Reads a primitive of the given type from bytes at an offset (little endian).</summary>
    public static object ReadPrimitive(byte[] data, ElementType type, int offset)
    {
      switch (type)
      {
        case ElementType.BOOLEAN: return data[offset] != 0;
        case ElementType.CHAR: return BitConverter.ToChar(data, offset);
        case ElementType.I1: return (sbyte) data[offset];
        case ElementType.U1: return data[offset];
        case ElementType.I2: return BitConverter.ToInt16(data, offset);
        case ElementType.U2: return BitConverter.ToUInt16(data, offset);
        case ElementType.I4: return BitConverter.ToInt32(data, offset);
        case ElementType.U4: return BitConverter.ToUInt32(data, offset);
        case ElementType.I8: return BitConverter.ToInt64(data, offset);
        case ElementType.U8: return BitConverter.ToUInt64(data, offset);
        case ElementType.R4: return BitConverter.ToSingle(data, offset);
        case ElementType.R8: return BitConverter.ToDouble(data, offset);
        default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }
  }}
