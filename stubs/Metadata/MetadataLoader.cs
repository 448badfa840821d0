// Stand-in for the metadata reader (JetBrains.Metadata.Reader.API, JetBrains.Metadata.Utils), begun
// for part 019: assembly names and loading assemblies' metadata through Mono.Cecil (files for their
// assembly-level attributes; files or bytes for the debugger's types, members and method bodies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Cecil;

namespace JetBrains.Metadata.Utils
{
  public class AssemblyNameInfo : IEquatable<AssemblyNameInfo>
  {
    private readonly AssemblyName myName;
    private AssemblyNameInfo(AssemblyName name) { myName = name; }
    public AssemblyNameInfo(string fullName) : this(new AssemblyName(fullName)) { }

    public static AssemblyNameInfo Parse(string fullName) => new AssemblyNameInfo(new AssemblyName(fullName));
    public static explicit operator AssemblyNameInfo(string fullName) => Parse(fullName);
    public static AssemblyNameInfo Create(AssemblyName name) => new AssemblyNameInfo(name);

    public string Name => myName.Name;
    public Version Version => myName.Version ?? new Version(0, 0, 0, 0);
    public string Culture => string.IsNullOrEmpty(myName.CultureName) ? null : myName.CultureName;
    public bool IsRetargetable => (myName.Flags & AssemblyNameFlags.Retargetable) != 0;
    public string FullName => myName.FullName;
    public byte[] GetPublicKey() => myName.GetPublicKey() is { Length: > 0 } key ? key : null;
    public byte[] GetPublicKeyToken() => myName.GetPublicKeyToken();
    public bool Equals(AssemblyNameInfo other) => other != null && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase);
    public override bool Equals(object obj) => Equals(obj as AssemblyNameInfo);
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? "");
    public override string ToString() => FullName;
  }

}

namespace JetBrains.Metadata.Reader.API
{
  /// <summary>
  /// Loads assemblies from files or bytes; references are resolved next to them, then in the
  /// directories given, then in the running runtime's directory.
  /// </summary>
  public class MetadataLoader : IDisposable
  {
    private readonly Dictionary<object, object> myWrappers = new Dictionary<object, object>();
    private readonly Resolver myResolver;

    private readonly List<AssemblyDefinition> myLoaded = new List<AssemblyDefinition>();

    public MetadataLoader(VirtualFileSystemPath[] searchPaths) : this(searchPaths.Select(p => p.FullPath).ToArray()) { }

    public MetadataLoader(params string[] searchDirectories)
    {
      myResolver = new Resolver(this);
      foreach (var directory in searchDirectories) myResolver.AddSearchDirectory(directory);
      myResolver.AddSearchDirectory(Path.GetDirectoryName(typeof(object).Assembly.Location));
    }

    private class Resolver : DefaultAssemblyResolver
    {
      private readonly MetadataLoader myLoader;
      public Resolver(MetadataLoader loader) { myLoader = loader; }
      public void Add(AssemblyDefinition assembly) => RegisterAssembly(assembly);

      public override AssemblyDefinition Resolve(AssemblyNameReference name)
      {
        lock (myLoader.myWrappers)
          foreach (var known in myLoader.myWrappers.Keys.OfType<AssemblyDefinition>())
            if (known.Name.Name == name.Name) return known;
        var assembly = base.Resolve(name);
        myLoader.Wrap(assembly);
        return assembly;
      }
    }

    public IMetadataAssembly LoadFrom(string path)
    {
      var assembly = AssemblyDefinition.ReadAssembly(path, new ReaderParameters { AssemblyResolver = myResolver, InMemory = true });
      myResolver.AddSearchDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
      myResolver.Add(assembly);
      return Wrap(assembly, path);
    }

    public IMetadataAssembly LoadFrom(byte[] image)
    {
      var assembly = AssemblyDefinition.ReadAssembly(new MemoryStream(image), new ReaderParameters { AssemblyResolver = myResolver });
      myResolver.Add(assembly);
      return Wrap(assembly);
    }

    public IMetadataAssembly TryLoad(AssemblyNameInfo name)
    {
      try { return Wrap(myResolver.Resolve(AssemblyNameReference.Parse(name.FullName))); }
      catch (AssemblyResolutionException) { return null; }
    }

    public IMetadataTypeInfo GetWellKnownType(ElementType type) => GetTypeInfo(MetadataTypeEx.WellKnownName(type));

    public IMetadataTypeInfo GetTypeInfo(string fullName) =>
      Wrap(myResolver.Resolve(AssemblyNameReference.Parse(typeof(object).Assembly.FullName)).MainModule.GetType(fullName));

    internal IMetadataAssembly Wrap(AssemblyDefinition assembly, string path = null) =>
      assembly == null ? null : Get(assembly, () => new CecilAssembly(this, assembly, path ?? assembly.MainModule.FileName));

    internal IMetadataTypeInfo Wrap(TypeDefinition type) => type == null ? null : Get(type, () => new CecilTypeInfo(this, type));
    internal IMetadataMethod Wrap(MethodDefinition method) => method == null ? null : Get(method, () => new CecilMethod(this, method));
    internal IMetadataField Wrap(FieldDefinition field) => field == null ? null : Get(field, () => new CecilField(this, field));
    internal IMetadataTypeParameter Wrap(GenericParameter parameter) => Get(parameter, () => new CecilTypeParameter(parameter));

    private T Get<T>(object key, Func<T> create)
    {
      lock (myWrappers)
      {
        if (myWrappers.TryGetValue(key, out var wrapper)) return (T) wrapper;
        var created = create();
        myWrappers[key] = created;
        return created;
      }
    }

    /// <summary>The usage type of a Cecil type reference; type parameters map to their definitions.</summary>
    internal IMetadataType Type(TypeReference type)
    {
      switch (type)
      {
        case null: return null;
        case GenericInstanceType instance:
          return new ClassType(Wrap(Resolve(instance.ElementType)), instance.GenericArguments.Select(Type).ToArray());
        case Mono.Cecil.ArrayType array: return new ArrayType(Type(array.ElementType), (uint) array.Rank);
        case Mono.Cecil.PointerType pointer: return new PointerType(Type(pointer.ElementType));
        case ByReferenceType byRef: return new ReferenceType(Type(byRef.ElementType));
        case IModifierType modifier: return Type(modifier.ElementType);
        case PinnedType pinned: return Type(pinned.ElementType);
        case SentinelType sentinel: return Type(sentinel.ElementType);
        case GenericParameter parameter: return new TypeParameterReferenceType(Wrap(DefinitionOf(parameter)));
        default:
          var definition = Resolve(type);
          var info = Wrap(definition);
          // An open generic definition used as a type stands for itself over its own parameters.
          var arguments = definition.HasGenericParameters && !(type is TypeDefinition)
            ? Array.Empty<IMetadataType>()
            : definition.GenericParameters.Select(p => (IMetadataType) new TypeParameterReferenceType(Wrap(p))).ToArray();
          return new ClassType(info, arguments);
      }
    }

    internal TypeDefinition Resolve(TypeReference type) =>
      type.Resolve() ?? throw new InvalidOperationException($"Cannot resolve type {type.FullName}");

    private static GenericParameter DefinitionOf(GenericParameter parameter)
    {
      if (parameter.Owner is MethodReference method && !(method is MethodDefinition))
        return method.Resolve()?.GenericParameters[parameter.Position] ?? parameter;
      if (parameter.Owner is TypeReference type && !(type is TypeDefinition))
        return type.Resolve()?.GenericParameters[parameter.Position] ?? parameter;
      return parameter;
    }

    /// <summary>Null when the file is missing or not an assembly; the error goes to <paramref name="onError"/>.</summary>
    public IMetadataAssembly TryLoadFrom(VirtualFileSystemPath path, Func<AssemblyNameInfo, bool> loadReferencesFilter,
      bool loadReferences, Action<Exception> onError)
    {
      try
      {
        var definition = AssemblyDefinition.ReadAssembly(path.FullPath);
        myLoaded.Add(definition);
        return Wrap(definition, path.FullPath);
      }
      catch (Exception e) when (e is System.IO.IOException || e is BadImageFormatException || e is UnauthorizedAccessException)
      {
        onError?.Invoke(e);
        return null;
      }
    }

    public void Dispose()
    {
      foreach (var definition in myLoaded)
        definition.Dispose();
      myLoaded.Clear();
      myResolver.Dispose();
    }
  }

}
