/*
 * Opens a module file with a PEReader and reads its metadata to hash method bodies and to find the
 * state machine type of an async or iterator method. The constructor keeps the PE reader and its
 * metadata reader for the object's whole life and reads the module's MVID once. Every later query
 * goes through these two readers, so nothing may be called after Dispose. GetMethodsHashes finds
 * methods by type full name and simple name, then hashes each one through CalculateHash. Type
 * names on both the lookup path and the attribute path come from GetFullName, which joins the
 * namespace with '.' and nested types with '+'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using DPA.Core.Processing.Impl.ActualIssuesService;
using DPA.Core.Storage.Dal;
using DPA.Core.Util;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Session.Metadata
{
  /// <summary>
  /// Reads a module file's metadata: method bodies for their hashes and the state machine a method
  /// runs in.
  /// </summary>
  public sealed class ModuleMetadata : IModuleMetadata, IDisposable
  {
    private readonly PEReader myPeReader;
    private readonly MetadataReader myReader;

    public ModuleMetadata(FileSystemPath modulePath)
    {
      ModulePath = modulePath;
      // The PEReader takes the opened stream and by default disposes it along with itself, so
      // Dispose below also closes the file. A missing or locked file makes the constructor throw.
      myPeReader = new PEReader(File.OpenRead(modulePath.FullPath));
      myReader = myPeReader.GetMetadataReader();
      MVID = myReader.GetGuid(myReader.GetModuleDefinition().Mvid);
    }

    public FileSystemPath ModulePath { get; }
    public Guid MVID { get; }
    public bool IsImageBodyLoaded => myPeReader.IsEntireImageAvailable;

    /// <summary>
    /// A hash of the method's IL; null for a method without a body.
    /// </summary>
    public MethodBodyHash? CalculateHash(MetadataToken methodToken)
    {
      // Only the token's row id is used. The caller must therefore pass a method definition token
      // of this module, as GetMethodsHashes does when it builds tokens from handles.
      var definition = myReader.GetMethodDefinition(MetadataTokens.MethodDefinitionHandle((int) methodToken.Rid));
      // An RVA of zero marks a method with no IL, such as an abstract or extern method, so there
      // is no body to read.
      if (definition.RelativeVirtualAddress == 0) return null;
      var il = myPeReader.GetMethodBody(definition.RelativeVirtualAddress).GetILBytes();
      return new MethodBodyHash(HashEx.ComputeBytesHash(il));
    }

    public List<KeyValuePair<MetadataToken, MethodBodyHash>> GetMethodsHashes(TypeFqnAndMethodName typeFqnAndMethodName)
    {
      var hashes = new List<KeyValuePair<MetadataToken, MethodBodyHash>>();
      foreach (var typeHandle in myReader.TypeDefinitions)
      {
        var type = myReader.GetTypeDefinition(typeHandle);
        if (GetFullName(type) != typeFqnAndMethodName.TypeFqn) continue;
        foreach (var methodHandle in type.GetMethods())
        {
          // Methods match by simple name only, so every overload with that name is hashed. Methods
          // without a body are left out, and an empty list comes back when nothing matches.
          if (myReader.GetString(myReader.GetMethodDefinition(methodHandle).Name) != typeFqnAndMethodName.MethodName) continue;
          var token = new MetadataToken((uint) MetadataTokens.GetToken(methodHandle));
          var hash = CalculateHash(token);
          if (hash.HasValue) hashes.Add(new KeyValuePair<MetadataToken, MethodBodyHash>(token, hash.Value));
        }
      }
      return hashes;
    }

    /// <summary>
    /// The state machine type named by the method's AsyncStateMachine or IteratorStateMachine
    /// attribute, as "Namespace.Type+Nested"; null when the method has none.
    /// </summary>
    public string GetStateMachineAttribute(MetadataToken methodToken)
    {
      var definition = myReader.GetMethodDefinition(MetadataTokens.MethodDefinitionHandle((int) methodToken.Rid));
      foreach (var attributeHandle in definition.GetCustomAttributes())
      {
        var attribute = myReader.GetCustomAttribute(attributeHandle);
        var name = GetAttributeTypeName(attribute);
        if (name != "System.Runtime.CompilerServices.AsyncStateMachineAttribute" &&
            name != "System.Runtime.CompilerServices.IteratorStateMachineAttribute") continue;
        var value = attribute.DecodeValue(new TypeNameProvider());
        // The single argument is a System.Type, which TypeNameProvider decodes to its serialized
        // name. Any '/' becomes '+' so the name matches GetFullName's form. An argument count
        // other than one, or a value that is not a string, gives null.
        return value.FixedArguments.Length == 1 ? (value.FixedArguments[0].Value as string)?.Replace('/', '+') : null;
      }
      return null;
    }

    /// <summary>
    /// Builds namespace plus name for an attribute type referenced from another module, or uses
    /// GetFullName for a type defined here. Any other constructor shape gives null, so such an
    /// attribute never matches.
    /// </summary>
    private string GetAttributeTypeName(CustomAttribute attribute)
    {
      switch (attribute.Constructor.Kind)
      {
        case HandleKind.MemberReference:
          var parent = myReader.GetMemberReference((MemberReferenceHandle) attribute.Constructor).Parent;
          if (parent.Kind != HandleKind.TypeReference) return null;
          var reference = myReader.GetTypeReference((TypeReferenceHandle) parent);
          return myReader.GetString(reference.Namespace) + "." + myReader.GetString(reference.Name);
        case HandleKind.MethodDefinition:
          return GetFullName(myReader.GetTypeDefinition(myReader.GetMethodDefinition((MethodDefinitionHandle) attribute.Constructor).GetDeclaringType()));
        default:
          return null;
      }
    }

    /// <summary>
    /// Recurses through the declaring types. For Inner nested in Outer in namespace A.B, it yields
    /// "A.B.Outer+Inner". The namespace is read only at the outermost type, and an empty namespace
    /// leaves the bare name.
    /// </summary>
    private string GetFullName(TypeDefinition type)
    {
      var name = myReader.GetString(type.Name);
      var declaring = type.GetDeclaringType();
      if (!declaring.IsNil) return GetFullName(myReader.GetTypeDefinition(declaring)) + "+" + name;
      var ns = myReader.GetString(type.Namespace);
      return ns.Length == 0 ? name : ns + "." + name;
    }

    public void Dispose() => myPeReader.Dispose();

    /// <summary>
    /// Decodes the type arguments of attributes as their serialized names.
    /// </summary>
    private sealed class TypeNameProvider : ICustomAttributeTypeProvider<string>
    {
      public string GetPrimitiveType(PrimitiveTypeCode typeCode) => typeCode.ToString();
      public string GetSystemType() => "System.Type";
      public string GetSZArrayType(string elementType) => elementType + "[]";
      public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => reader.GetString(reader.GetTypeDefinition(handle).Name);
      public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) =>
        reader.GetString(reader.GetTypeReference(handle).Namespace) + "." + reader.GetString(reader.GetTypeReference(handle).Name);
      public string GetTypeFromSerializedName(string name) => name;
      /// <summary>
      /// Every enum argument is decoded as a 32-bit integer, whatever its declared underlying type.
      /// </summary>
      public PrimitiveTypeCode GetUnderlyingEnumType(string type) => PrimitiveTypeCode.Int32;
      public bool IsSystemType(string type) => type == "System.Type";
    }
  }
}
