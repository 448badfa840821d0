// Stand-in for the metadata reader (JetBrains.Metadata.*) as part 005's data-flow analysis asks it:
// an assembly loaded from bytes, a type found by name, method name and access matching, compiler-made
// names, a visitor over type usages, and the sequence points of a portable PDB stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Access.ILReader;
using JetBrains.Metadata.Utils;

namespace JetBrains.Metadata.Access.ILReader
{
  /// <summary>The image bytes of an assembly read from a stream.</summary>
  public class ILReaderMetadataAccess
  {
    public ILReaderMetadataAccess(Stream stream, object symbols, DateTime timestamp)
    {
      var copy = new MemoryStream();
      stream.CopyTo(copy);
      Image = copy.ToArray();
    }

    public byte[] Image { get; }
  }
}

namespace JetBrains.Metadata.Reader.API
{
  public class StreamAssemblyLocation
  {
    public StreamAssemblyLocation(Func<Stream> open) { Open = open; }
    public Func<Stream> Open { get; }
  }

  public interface IMetadataTupleType : IMetadataType { IMetadataType UnderlyingType { get; } }
  public interface IMetadataBoxedType : IMetadataType { }
  public interface IMetadataFunctionPointerType : IMetadataType { MethodSignature MethodSignature { get; } }

  public interface IMetadataTypeVisitor
  {
    void VisitUnknownType(IMetadataType unknownType);
    void VisitArrayType(IMetadataArrayType arrayType);
    void VisitClassType(IMetadataClassType classType);
    void VisitTupleType(IMetadataTupleType tupleType);
    void VisitPointerType(IMetadataPointerType pointerType);
    void VisitReferenceType(IMetadataReferenceType referenceType);
    void VisitTypeParameterReferenceType(IMetadataTypeParameterReferenceType typeParameterReferenceType);
    void VisitFunctionPointer(IMetadataFunctionPointerType functionPointerType);
    void VisitBoxedType(IMetadataBoxedType boxedType);
  }

  public static class MetadataDfaEx
  {
    public static void Accept(this IMetadataType type, IMetadataTypeVisitor visitor)
    {
      switch (type)
      {
        case IMetadataClassType classType: visitor.VisitClassType(classType); break;
        case IMetadataArrayType arrayType: visitor.VisitArrayType(arrayType); break;
        case IMetadataPointerType pointerType: visitor.VisitPointerType(pointerType); break;
        case IMetadataReferenceType referenceType: visitor.VisitReferenceType(referenceType); break;
        case IMetadataTypeParameterReferenceType parameterType: visitor.VisitTypeParameterReferenceType(parameterType); break;
        case IMetadataTupleType tupleType: visitor.VisitTupleType(tupleType); break;
        case IMetadataFunctionPointerType functionPointerType: visitor.VisitFunctionPointer(functionPointerType); break;
        case IMetadataBoxedType boxedType: visitor.VisitBoxedType(boxedType); break;
        default: visitor.VisitUnknownType(type); break;
      }
    }

    /// <summary>Loads the assembly whose image the access read; the location is not read again.</summary>
    public static IMetadataAssembly LoadAssemblyModule(this MetadataLoader loader, StreamAssemblyLocation location, ILReaderMetadataAccess access,
      MetadataToken token, Func<AssemblyNameInfo, bool> loadReferencesFilter) => loader.LoadFrom(access.Image);

    /// <summary>The type of this assembly with the name, or an unresolved class type when there is none.</summary>
    public static IMetadataType GetTypeFromQualifiedName(this IMetadataAssembly assembly, string fullName) =>
      assembly.GetTypeInfoFromQualifiedName(fullName, true) is { } info ? info.ToClassType() : new ClassType(null, new IMetadataType[0]);

    extension(IMetadataClassType type)
    {
      public bool IsResolved => type.Type != null;
    }

    public static bool MatchesName(this IMetadataMethod method, string name) => method.Name == name;

    /// <summary>Both methods have the same accessibility (public, private, internal...) and both or neither are static.</summary>
    public static bool MatchesAccessModifiers(this IMetadataMethod method, IMetadataMethod other) =>
      method.IsStatic == other.IsStatic &&
      (!(method is CecilMethod a) || !(other is CecilMethod b) ||
       (a.Definition.Attributes & Mono.Cecil.MethodAttributes.MemberAccessMask) == (b.Definition.Attributes & Mono.Cecil.MethodAttributes.MemberAccessMask));
  }

  public static class DotNetCompilerNamingUtil
  {
    /// <summary>Names the C# compiler makes up, such as "&lt;Main&gt;b__0_1" or "&lt;&gt;c__DisplayClass0_0".</summary>
    public static bool IsCompilerGeneratedMemberName(this string name) => name != null && name.StartsWith("<");
  }
}

namespace JetBrains.Metadata.Debug.Pdb
{
  public static class PdbReader
  {
    /// <summary>The methods and sequence points of a portable PDB, read from the stream's position.</summary>
    public static DebugData ReadPdb(Stream stream, string name)
    {
      var copy = new MemoryStream();
      stream.CopyTo(copy);
      return DebugData.ReadPortablePdb(copy.ToArray());
    }
  }
}

namespace JetBrains.Metadata.Reader.API
{
  public interface IMethodBodyLocalVariable
  {
    IMetadataType Type { get; }
  }

  public interface IMetadataEvent : IMetadataTypeMember
  {
    IMetadataType Type { get; }
  }

  public interface IMetadataAttributeNamedArgument
  {
    string MemberName { get; }
    IMetadataType MemberType { get; }
    object Value { get; }
  }

  /// <summary>A type named by its full name and the assembly it is in.</summary>
  public class MetadataTypeReference
  {
    public MetadataTypeReference(string fullName, AssemblyNameInfo assemblyName)
    {
      FullName = fullName;
      AssemblyName = assemblyName;
    }

    public string FullName { get; }
    public AssemblyNameInfo AssemblyName { get; }
  }

  internal class CecilEvent : IMetadataEvent
  {
    private readonly MetadataLoader myLoader;
    internal readonly Mono.Cecil.EventDefinition Definition;

    public CecilEvent(MetadataLoader loader, Mono.Cecil.EventDefinition definition)
    {
      myLoader = loader;
      Definition = definition;
    }

    public MetadataToken Token => new MetadataToken(Definition.MetadataToken.ToUInt32());
    public IMetadataAssembly Assembly => myLoader.Wrap(Definition.Module.Assembly);
    public string Name => Definition.Name;
    public IMetadataTypeInfo DeclaringType => myLoader.Wrap(Definition.DeclaringType);
    public bool IsStatic => Definition.AddMethod?.IsStatic == true;
    public IMetadataType Type => myLoader.Type(Definition.EventType);
  }

  internal class NamedArgument : MetadataAttributeValue, IMetadataAttributeNamedArgument
  {
    public NamedArgument(string memberName, IMetadataType memberType, object value) : base(value)
    {
      MemberName = memberName;
      MemberType = memberType;
    }

    public string MemberName { get; }
    public IMetadataType MemberType { get; }
  }

  public static class MetadataEntityAttributesEx
  {
    private static IEnumerable<Mono.Cecil.CustomAttribute> CecilAttributes(IMetadataEntity entity)
    {
      switch (entity)
      {
        case CecilTypeInfo type: return type.Definition.CustomAttributes;
        case CecilMethod method: return method.Definition.CustomAttributes;
        case CecilField field: return field.Definition.CustomAttributes;
        case CecilEvent @event: return @event.Definition.CustomAttributes;
        default: return Enumerable.Empty<Mono.Cecil.CustomAttribute>();
      }
    }

    extension(IMetadataEntity entity)
    {
      public IEnumerable<IMetadataCustomAttribute> CustomAttributes => CecilAttributes(entity).Select(a => new CecilAttribute(a, entity.Assembly));

      public MetadataTypeReference[] CustomAttributesTypeNames => CecilAttributes(entity)
        .Select(a => new MetadataTypeReference(a.AttributeType.FullName, AssemblyNameInfo.Parse(a.AttributeType.Resolve()?.Module.Assembly.FullName ?? a.AttributeType.Scope.ToString())))
        .ToArray();
    }

    public static IEnumerable<IMetadataCustomAttribute> GetCustomAttributes(this IMetadataEntity entity, string attributeFullName) =>
      entity.CustomAttributes.Where(a => a.TypeName == attributeFullName);

    public static IEnumerable<IMetadataCustomAttribute> GetCustomAttributes(this IMetadataAssembly assembly, string attributeFullName) =>
      assembly.CustomAttributes.Where(a => a.TypeName == attributeFullName);

    extension(IMetadataTypeInfo type)
    {
      public IMetadataEvent[] GetEvents() => type is CecilTypeInfo cecil && type.Assembly is CecilAssembly assembly
        ? cecil.Definition.Events.Select(e => (IMetadataEvent) new CecilEvent(assembly.Loader, e)).ToArray()
        : new IMetadataEvent[0];

      public IMetadataTypeInfo[] GetNestedTypes() => type is CecilTypeInfo cecil && type.Assembly is CecilAssembly assembly
        ? cecil.Definition.NestedTypes.Select(assembly.Loader.Wrap).ToArray()
        : new IMetadataTypeInfo[0];
    }

    extension(MethodSignature signature)
    {
      public IMetadataType[] ParameterTypes => signature.Parameters;
    }

    extension(MetadataToken)
    {
      public static MetadataToken Nil => new MetadataToken(0);
    }
  }
}

namespace JetBrains.Metadata.Reader.API
{
  public class MetadataInterfaceImplementation
  {
    public MetadataInterfaceImplementation(IMetadataClassType @interface) { Interface = @interface; }
    public IMetadataClassType Interface { get; }
  }

  public static class MetadataCompilerGeneratedEx
  {
    extension(IMetadataTypeInfo type)
    {
      /// <summary>Made by the compiler: marked [CompilerGenerated] or named so that C# can't name it ("&lt;&gt;c__DisplayClass0_0").</summary>
      public bool IsCompilerGenerated() =>
        type.Name.StartsWith("<") || type.CustomAttributes.Any(a => a.TypeName == "System.Runtime.CompilerServices.CompilerGeneratedAttribute");

      public MetadataInterfaceImplementation[] InterfaceImplementations => type.Interfaces.Select(i => new MetadataInterfaceImplementation(i)).ToArray();
    }

    extension(IMetadataClassType type)
    {
      public bool IsCompilerGenerated() => type.Type.IsCompilerGenerated();

      /// <summary>The class the compiler makes for a lambda's captured variables.</summary>
      public bool IsClosureFrameType() => type.Type != null && type.Type.IsCompilerGenerated() && type.Type.Name.Contains("DisplayClass");
    }

    extension(IMetadataTypeParameterReferenceType type)
    {
      public IMetadataTypeModifier[] TypeModifiers => new IMetadataTypeModifier[0];
      public bool Pinned => false;
    }
  }
}

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataAssemblyReferencesEx
  {
    extension(IMetadataAssembly assembly)
    {
      public AssemblyNameInfo[] ReferencedAssembliesNames => assembly is CecilAssembly cecil
        ? cecil.Definition.MainModule.AssemblyReferences.Select(r => AssemblyNameInfo.Parse(r.FullName)).ToArray()
        : new AssemblyNameInfo[0];
    }
  }
}
