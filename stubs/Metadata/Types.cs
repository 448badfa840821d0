// Stand-in for the platform's metadata reader (JetBrains.Metadata.Reader.API): assemblies, type
// definitions, type usages (class, array, pointer, by-ref, type parameter), methods and fields,
// read with Mono.Cecil. One MetadataLoader keeps one wrapper per definition, so wrappers of the same
// definition are the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Cecil;
using MetadataToken = JetBrains.Metadata.Access.MetadataToken;

namespace JetBrains.Metadata.Reader.API
{
  public enum ElementType : byte
  {
    END = 0, VOID = 1, BOOLEAN = 2, CHAR = 3, Char = 3, I1 = 4, U1 = 5, I2 = 6, U2 = 7, I4 = 8, U4 = 9, I8 = 10, U8 = 11,
    R4 = 12, R8 = 13, STRING = 14, PTR = 15, BYREF = 16, VALUETYPE = 17, CLASS = 18, VAR = 19, ARRAY = 20,
    GENERICINST = 21, TYPEDBYREF = 22, I = 24, U = 25, FNPTR = 27, OBJECT = 28, SZARRAY = 29, MVAR = 30
  }

  public class AssemblyId
  {
    public AssemblyId(Guid mvid) { Mvid = mvid; }
    public Guid Mvid { get; }
    public override bool Equals(object obj) => obj is AssemblyId other && other.Mvid == Mvid;
    public override int GetHashCode() => Mvid.GetHashCode();
    public override string ToString() => Mvid.ToString();
  }

  public interface IMetadataAssembly
  {
    AssemblyNameInfo AssemblyName { get; }
    AssemblyId Id { get; }
    VirtualFileSystemPath Location { get; }
    bool HasCustomAttribute(string attributeFullName);
    MetadataLoader Loader { get; }
    IEnumerable<IMetadataTypeInfo> GetTypes();
    IMetadataTypeInfo GetTypeInfoFromQualifiedName(string fullName, bool caseSensitive);
    IEnumerable<IMetadataCustomAttribute> CustomAttributes { get; }
    IImageBodyReader CreateImageBodyReader();
  }

  public interface IImageBodyReader : IDisposable
  {
    byte[] GetFieldInitialValue(IMetadataField field);
    IMethodBody GetMethodBody(IMetadataMethod method);
  }

  public interface IMetadataCustomAttribute
  {
    string TypeName { get; }
    MetadataAttributeValue[] ConstructorArguments { get; }
    /// <summary>Field and property values set by name, with their types.</summary>
    IMetadataAttributeNamedArgument[] NamedArguments { get; }
    IMetadataAssembly Assembly { get; }
  }

  /// <summary>An attribute argument; type values are given as types.</summary>
  public class MetadataAttributeValue
  {
    public MetadataAttributeValue(object value) { Value = value; }
    public object Value { get; }
  }

  public interface IMetadataEntity
  {
    MetadataToken Token { get; }
    IMetadataAssembly Assembly { get; }
  }

  public interface IMetadataTypeInfo : IMetadataEntity
  {
    string Name { get; }
    string NamespaceName { get; }
    string FullyQualifiedName { get; }
    AssemblyNameInfo DeclaringAssemblyName { get; }
    IMetadataTypeInfo DeclaringType { get; }
    IMetadataClassType Base { get; }
    IMetadataClassType[] Interfaces { get; }
    IMetadataTypeParameter[] TypeParameters { get; }
    bool IsBeforeFieldInit { get; }
    bool IsInterface { get; }
    bool IsAbstract { get; }
    IMetadataMethod[] GetMethods();
    IMetadataField[] GetFields();
    IEnumerable<IMetadataCustomAttribute> CustomAttributes { get; }
  }

  /// <summary>A type as it is used: a class type with arguments, an array, a pointer, a by-ref or a type parameter.</summary>
  public interface IMetadataType
  {
    string FullName { get; }
    string AssemblyQualifiedName { get; }
    string PresentableName { get; }
  }

  public interface IMetadataClassType : IMetadataType
  {
    IMetadataTypeInfo Type { get; }
    IMetadataType[] Arguments { get; }
  }

  public interface IMetadataArrayType : IMetadataType
  {
    IMetadataType ElementType { get; }
    uint Rank { get; }
  }

  public interface IMetadataPointerType : IMetadataType
  {
    IMetadataType Type { get; }
  }

  public interface IMetadataReferenceType : IMetadataType
  {
    IMetadataType Type { get; }
  }

  public interface IMetadataTypeParameterReferenceType : IMetadataType
  {
    IMetadataTypeParameter TypeParameter { get; }
  }

  public enum TypeParameterKind { Type, Method }

  public interface IMetadataTypeParameter
  {
    string Name { get; }
    uint Index { get; }
    TypeParameterKind Kind { get; }
  }

  public interface IMetadataParameter
  {
    string Name { get; }
    IMetadataType Type { get; }
    int Position { get; }
  }

  public interface IMetadataReturnValue
  {
    IMetadataType Type { get; }
  }

  public class MethodSignature
  {
    public MethodSignature(bool hasThis, IMetadataType returnType, IMetadataType[] parameters)
    {
      HasThis = hasThis;
      ReturnType = returnType;
      Parameters = parameters;
    }

    public bool HasThis { get; }
    public IMetadataType ReturnType { get; }
    public IMetadataType[] Parameters { get; }
    public int ParamCount => Parameters.Length;
  }

  public interface IMetadataTypeMember : IMetadataEntity
  {
    string Name { get; }
    IMetadataTypeInfo DeclaringType { get; }
    bool IsStatic { get; }
  }

  public interface IMetadataMethod : IMetadataTypeMember
  {
    IMetadataParameter[] Parameters { get; }
    IMetadataReturnValue ReturnValue { get; }
    MethodSignature Signature { get; }
    IMetadataTypeParameter[] TypeParameters { get; }
    bool IsVirtual { get; }
    bool IsAbstract { get; }
    bool IsSpecialName { get; }
    IEnumerable<IMetadataCustomAttribute> CustomAttributes { get; }
  }

  /// <summary>A method of a multi-dimensional array type (Get, Set, Address, .ctor); it has no definition.</summary>
  public interface IMetadataArrayMethod : IMetadataMethod
  {
    IMetadataArrayType ArrayType { get; }
  }

  public interface IMetadataField : IMetadataTypeMember
  {
    IMetadataType Type { get; }
    bool IsLiteral { get; }
    object ConstantValue { get; }
  }

  public interface ILocalVariable : IMethodBodyLocalVariable
  {
    int Index { get; }
    IMetadataType Type { get; }
  }

  public enum ExceptionHandlerType { Typed, Filter, Finally, Fault }

  public interface IMethodBodyExceptionHandler
  {
    ExceptionHandlerType Type { get; }
    int TryOffset { get; }
    int TryLength { get; }
    int HandlerOffset { get; }
    int HandlerLength { get; }
    int FilterOffset { get; }
    IMetadataType CatchType { get; }
  }

  public interface IMethodBody
  {
    JetBrains.Metadata.IL.Instruction[] Instructions { get; }
    ILocalVariable[] LocalVariables { get; }
    IMethodBodyExceptionHandler[] ExceptionHandlers { get; }
    int MaxStackSize { get; }
  }

  public class MethodSpecification
  {
    public MethodSpecification(IMetadataMethod method, IMetadataClassType ownerType = null, IMetadataType[] varargParameters = null)
    {
      Method = method;
      OwnerType = ownerType ?? method.DeclaringType.ToClassType();
      VarargParameters = varargParameters;
    }

    public IMetadataMethod Method { get; }
    public IMetadataClassType OwnerType { get; }
    public IMetadataType[] VarargParameters { get; }
    public override string ToString() => $"{OwnerType.FullName}.{Method.Name}";
  }

  public class MethodInstantiation
  {
    public MethodInstantiation(MethodSpecification methodSpecification, IMetadataType[] genericArguments = null)
    {
      MethodSpecification = methodSpecification;
      GenericArguments = genericArguments ?? Array.Empty<IMetadataType>();
    }

    public MethodSpecification MethodSpecification { get; }
    public IMetadataType[] GenericArguments { get; }
    public override string ToString() => MethodSpecification.ToString();
  }

  public class FieldSpecification : IEquatable<FieldSpecification>
  {
    public FieldSpecification(IMetadataField field, IMetadataClassType ownerType = null)
    {
      Field = field;
      OwnerType = ownerType ?? field.DeclaringType.ToClassType();
    }

    public IMetadataField Field { get; }
    public IMetadataClassType OwnerType { get; }
    public bool Equals(FieldSpecification other) => other != null && Equals(Field, other.Field) && OwnerType.IsEqualTo(other.OwnerType);
    public override bool Equals(object obj) => Equals(obj as FieldSpecification);
    public override int GetHashCode() => Field.GetHashCode();
    public override string ToString() => $"{OwnerType.FullName}.{Field.Name}";
  }

  internal class CecilAssembly : IMetadataAssembly
  {
    internal readonly AssemblyDefinition Definition;

    public CecilAssembly(MetadataLoader loader, AssemblyDefinition definition, string path)
    {
      Loader = loader;
      Definition = definition;
      AssemblyName = AssemblyNameInfo.Parse(definition.FullName);
      Id = new AssemblyId(definition.MainModule.Mvid);
      Location = new VirtualFileSystemPath(path);
    }

    public AssemblyNameInfo AssemblyName { get; }
    public AssemblyId Id { get; }
    public VirtualFileSystemPath Location { get; }
    public MetadataLoader Loader { get; }
    public bool HasCustomAttribute(string attributeFullName) => Definition.CustomAttributes.Any(a => a.AttributeType.FullName == attributeFullName);
    public IEnumerable<IMetadataTypeInfo> GetTypes() => Definition.MainModule.GetTypes().Select(Loader.Wrap);

    public IMetadataTypeInfo GetTypeInfoFromQualifiedName(string fullName, bool caseSensitive) =>
      GetTypes().FirstOrDefault(t => string.Equals(t.FullyQualifiedName, fullName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));

    public IEnumerable<IMetadataCustomAttribute> CustomAttributes => Definition.CustomAttributes.Select(a => new CecilAttribute(a, this));
    public IImageBodyReader CreateImageBodyReader() => new ImageBodyReader(Loader);
    public override string ToString() => AssemblyName.FullName;
  }

  internal class ImageBodyReader : IImageBodyReader
  {
    private readonly MetadataLoader myLoader;
    public ImageBodyReader(MetadataLoader loader) { myLoader = loader; }
    public byte[] GetFieldInitialValue(IMetadataField field) => ((CecilField) field).Definition.InitialValue;
    public IMethodBody GetMethodBody(IMetadataMethod method) => (method as CecilMethod)?.Body;
    public void Dispose() { }
  }

  internal class CecilAttribute : IMetadataCustomAttribute
  {
    private readonly CustomAttribute myAttribute;

    public CecilAttribute(CustomAttribute attribute, IMetadataAssembly assembly)
    {
      myAttribute = attribute;
      TypeName = attribute.AttributeType.FullName;
      Assembly = assembly;
    }

    // Read on demand: type values are resolved, which the attributes nobody reads never need.
    private object Value(object value) => value is TypeReference type ? Assembly.Loader.Type(type) : value;
    public IMetadataAttributeNamedArgument[] NamedArguments => myAttribute.Properties.Concat(myAttribute.Fields)
      .Select(a => (IMetadataAttributeNamedArgument) new NamedArgument(a.Name, Assembly.Loader.Type(a.Argument.Type), Value(a.Argument.Value))).ToArray();

    public string TypeName { get; }
    public MetadataAttributeValue[] ConstructorArguments => myAttribute.ConstructorArguments.Select(a => new MetadataAttributeValue(Value(a.Value))).ToArray();
    public IMetadataAssembly Assembly { get; }
  }

  internal class CecilTypeInfo : IMetadataTypeInfo
  {
    private readonly MetadataLoader myLoader;
    internal readonly TypeDefinition Definition;

    public CecilTypeInfo(MetadataLoader loader, TypeDefinition definition)
    {
      myLoader = loader;
      Definition = definition;
    }

    public MetadataToken Token => new MetadataToken(Definition.MetadataToken.ToUInt32());
    public IMetadataAssembly Assembly => myLoader.Wrap(Definition.Module.Assembly);
    public string Name => Definition.Name;
    public string NamespaceName => Definition.Namespace;
    public string FullyQualifiedName => Definition.FullName.Replace('/', '+');
    public AssemblyNameInfo DeclaringAssemblyName => Assembly.AssemblyName;
    public IMetadataTypeInfo DeclaringType => myLoader.Wrap(Definition.DeclaringType);
    public IMetadataClassType Base => (IMetadataClassType) myLoader.Type(Definition.BaseType);
    public IMetadataClassType[] Interfaces => Definition.Interfaces.Select(i => (IMetadataClassType) myLoader.Type(i.InterfaceType)).ToArray();
    public IMetadataTypeParameter[] TypeParameters => Definition.GenericParameters.Select(myLoader.Wrap).ToArray();
    public bool IsBeforeFieldInit => Definition.IsBeforeFieldInit;
    public bool IsInterface => Definition.IsInterface;
    public bool IsAbstract => Definition.IsAbstract;
    internal MetadataLoader Loader => myLoader;
    internal bool IsValueType => Definition.IsValueType;
    internal bool IsEnum => Definition.IsEnum;
    public IMetadataMethod[] GetMethods() => Definition.Methods.Select(myLoader.Wrap).ToArray();
    public IMetadataField[] GetFields() => Definition.Fields.Select(myLoader.Wrap).ToArray();
    public IEnumerable<IMetadataCustomAttribute> CustomAttributes => Definition.CustomAttributes.Select(a => new CecilAttribute(a, Assembly));
    public override string ToString() => FullyQualifiedName;
  }

  internal class CecilTypeParameter : IMetadataTypeParameter
  {
    private readonly GenericParameter myParameter;
    public CecilTypeParameter(GenericParameter parameter) { myParameter = parameter; }
    public string Name => myParameter.Name;
    public uint Index => (uint) myParameter.Position;
    public TypeParameterKind Kind => myParameter.Type == GenericParameterType.Method ? TypeParameterKind.Method : TypeParameterKind.Type;
    public override string ToString() => Name;
  }

  internal class CecilMethod : IMetadataMethod
  {
    private readonly MetadataLoader myLoader;
    internal readonly MethodDefinition Definition;
    private IMethodBody myBody;

    public CecilMethod(MetadataLoader loader, MethodDefinition definition)
    {
      myLoader = loader;
      Definition = definition;
    }

    public MetadataToken Token => new MetadataToken(Definition.MetadataToken.ToUInt32());
    public IMetadataAssembly Assembly => myLoader.Wrap(Definition.Module.Assembly);
    public string Name => Definition.Name;
    public IMetadataTypeInfo DeclaringType => myLoader.Wrap(Definition.DeclaringType);
    public bool IsStatic => Definition.IsStatic;
    public bool IsVirtual => Definition.IsVirtual;
    public bool IsAbstract => Definition.IsAbstract;
    public bool IsSpecialName => Definition.IsSpecialName;
    public IMetadataParameter[] Parameters => Definition.Parameters.Select(p => (IMetadataParameter) new Parameter(p.Name, myLoader.Type(p.ParameterType), p.Index)).ToArray();
    public IMetadataReturnValue ReturnValue => new Parameter(null, myLoader.Type(Definition.ReturnType), -1);
    public MethodSignature Signature => new MethodSignature(Definition.HasThis, ReturnValue.Type, Parameters.Select(p => p.Type).ToArray());
    public IMetadataTypeParameter[] TypeParameters => Definition.GenericParameters.Select(myLoader.Wrap).ToArray();
    public IEnumerable<IMetadataCustomAttribute> CustomAttributes => Definition.CustomAttributes.Select(a => new CecilAttribute(a, Assembly));
    internal IMethodBody Body => Definition.HasBody ? myBody ??= new JetBrains.Metadata.IL.MethodBody(myLoader, Definition.Body) : null;
    public override string ToString() => $"{DeclaringType.FullyQualifiedName}.{Name}";
  }

  internal class ArrayMethod : IMetadataArrayMethod
  {
    public ArrayMethod(IMetadataArrayType arrayType, string name, IMetadataType returnType, IMetadataType[] parameters, IMetadataTypeInfo arrayInfo)
    {
      ArrayType = arrayType;
      Name = name;
      ReturnValue = new Parameter(null, returnType, -1);
      Parameters = parameters.Select((p, i) => (IMetadataParameter) new Parameter("i" + i, p, i)).ToArray();
      DeclaringType = arrayInfo;
    }

    public IMetadataArrayType ArrayType { get; }
    public MetadataToken Token => new MetadataToken(0);
    public IMetadataAssembly Assembly => DeclaringType.Assembly;
    public string Name { get; }
    public IMetadataTypeInfo DeclaringType { get; }
    public bool IsStatic => false;
    public bool IsVirtual => false;
    public bool IsAbstract => false;
    public bool IsSpecialName => Name == ".ctor";
    public IMetadataParameter[] Parameters { get; }
    public IMetadataReturnValue ReturnValue { get; }
    public MethodSignature Signature => new MethodSignature(true, ReturnValue.Type, Parameters.Select(p => p.Type).ToArray());
    public IMetadataTypeParameter[] TypeParameters => Array.Empty<IMetadataTypeParameter>();
    public IEnumerable<IMetadataCustomAttribute> CustomAttributes => Enumerable.Empty<IMetadataCustomAttribute>();
  }

  internal class CecilField : IMetadataField
  {
    private readonly MetadataLoader myLoader;
    internal readonly FieldDefinition Definition;

    public CecilField(MetadataLoader loader, FieldDefinition definition)
    {
      myLoader = loader;
      Definition = definition;
    }

    public MetadataToken Token => new MetadataToken(Definition.MetadataToken.ToUInt32());
    public IMetadataAssembly Assembly => myLoader.Wrap(Definition.Module.Assembly);
    public string Name => Definition.Name;
    public IMetadataTypeInfo DeclaringType => myLoader.Wrap(Definition.DeclaringType);
    public bool IsStatic => Definition.IsStatic;
    public bool IsLiteral => Definition.IsLiteral;
    public object ConstantValue => Definition.Constant;
    public IMetadataType Type => myLoader.Type(Definition.FieldType);
    public override string ToString() => $"{DeclaringType.FullyQualifiedName}.{Name}";
  }

  internal class Parameter : IMetadataParameter, IMetadataReturnValue
  {
    public Parameter(string name, IMetadataType type, int position)
    {
      Name = name;
      Type = type;
      Position = position;
    }

    public string Name { get; }
    public IMetadataType Type { get; }
    public int Position { get; }
  }

  internal class ClassType : IMetadataClassType
  {
    public ClassType(IMetadataTypeInfo type, IMetadataType[] arguments)
    {
      Type = type;
      Arguments = arguments;
    }

    public IMetadataTypeInfo Type { get; }
    public IMetadataType[] Arguments { get; }

    public string FullName => Arguments.Length == 0 || Arguments.All(a => a is IMetadataTypeParameterReferenceType)
      ? Type.FullyQualifiedName
      : $"{Type.FullyQualifiedName}[{string.Join(",", Arguments.Select(a => "[" + a.AssemblyQualifiedName + "]"))}]";

    public string AssemblyQualifiedName => $"{FullName}, {Type.DeclaringAssemblyName.FullName}";
    public string PresentableName => Arguments.Length == 0 ? Type.FullyQualifiedName : $"{Type.FullyQualifiedName.Split('`')[0]}<{string.Join(", ", Arguments.Select(a => a.PresentableName))}>";
    public override bool Equals(object obj) => obj is IMetadataType type && this.IsEqualTo(type);
    public override int GetHashCode() => Type.GetHashCode();
    public override string ToString() => PresentableName;
  }

  internal class ArrayType : IMetadataArrayType
  {
    public ArrayType(IMetadataType elementType, uint rank)
    {
      ElementType = elementType;
      Rank = rank;
    }

    public IMetadataType ElementType { get; }
    public uint Rank { get; }
    public string FullName => ElementType.FullName + (Rank == 1 ? "[]" : "[" + new string(',', (int) Rank - 1) + "]");
    public string AssemblyQualifiedName => ElementType.AssemblyQualifiedName.Insert(ElementType.FullName.Length, FullName.Substring(ElementType.FullName.Length));
    public string PresentableName => ElementType.PresentableName + FullName.Substring(ElementType.FullName.Length);
    public override bool Equals(object obj) => obj is IMetadataType type && this.IsEqualTo(type);
    public override int GetHashCode() => ElementType.GetHashCode() ^ (int) Rank;
    public override string ToString() => PresentableName;
  }

  internal class PointerType : IMetadataPointerType
  {
    public PointerType(IMetadataType type) { Type = type; }
    public IMetadataType Type { get; }
    public string FullName => Type.FullName + "*";
    public string AssemblyQualifiedName => FullName;
    public string PresentableName => Type.PresentableName + "*";
    public override bool Equals(object obj) => obj is IMetadataType type && this.IsEqualTo(type);
    public override int GetHashCode() => Type.GetHashCode() + 1;
    public override string ToString() => PresentableName;
  }

  internal class ReferenceType : IMetadataReferenceType
  {
    public ReferenceType(IMetadataType type) { Type = type; }
    public IMetadataType Type { get; }
    public string FullName => Type.FullName + "&";
    public string AssemblyQualifiedName => FullName;
    public string PresentableName => "ref " + Type.PresentableName;
    public override bool Equals(object obj) => obj is IMetadataType type && this.IsEqualTo(type);
    public override int GetHashCode() => Type.GetHashCode() + 2;
    public override string ToString() => PresentableName;
  }

  internal class TypeParameterReferenceType : IMetadataTypeParameterReferenceType
  {
    public TypeParameterReferenceType(IMetadataTypeParameter parameter) { TypeParameter = parameter; }
    public IMetadataTypeParameter TypeParameter { get; }
    public string FullName => TypeParameter.Name;
    public string AssemblyQualifiedName => FullName;
    public string PresentableName => FullName;
    public override bool Equals(object obj) => obj is IMetadataType type && this.IsEqualTo(type);
    public override int GetHashCode() => TypeParameter.GetHashCode();
    public override string ToString() => PresentableName;
  }
}
