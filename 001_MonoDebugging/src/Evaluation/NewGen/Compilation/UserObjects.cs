/*
 * Describes objects that exist only in the debugger session by name and assembly-qualified type
 * name, and bundles module, token and symbol data for compiling code against a method or type.
 * UserObjectsUtil turns an IUserObjects store into UserObject descriptors and finds a numbered
 * name that isn't taken yet. MethodInfoForCompilation carries those descriptors together with the
 * method token, IL offset and symbol reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using JetBrains;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  public class AdditionalCreatedObject
  {
    public AdditionalCreatedObject(string name, string fullName, string type)
    {
      Name = name;
      FullName = fullName;
      Type = type;
    }

    public string Name { get; }
    public string FullName { get; }

    /// <summary>
    /// Contains type information. Should contains assemblyQName for roslyn.
    /// Some samples:
    /// "Namespace.Type"
    /// "Namespace.Type, assemblyName"
    /// "Namespace.Type&lt;Namespace2.Type2&gt;, assemblyName1
    /// </summary>
    public string Type { get; }
  }

  public class ImmediateSyntheticObject: AdditionalCreatedObject
  {
    /// <summary>
    /// Type comes from the metadata type's AssemblyQualifiedName, which matches the
    /// assembly-qualified format documented on Type.
    /// </summary>
    public ImmediateSyntheticObject(string name, string fullName, IMetadataType metadataType) : base(name, name,
      metadataType.AssemblyQualifiedName)
    {
    }
  }

  public class UserObject: AdditionalCreatedObject
  {
    public UserObject(string name, string fullName, string type) : base(name, fullName, type)
    {
    }
  }

  public static class UserObjectsUtil
  {
    /// <summary>
    /// Builds a fresh list each call, in the order GetAllObjects returns the values.
    /// </summary>
    public static IReadOnlyList<UserObject> GetUserObjects<TValue>(this IUserObjects<TValue> userObjects,
      IValueFetchOptions options) where TValue : class
    {
      var result = new List<UserObject>();
      var valueReferences = userObjects.GetAllObjects(options);
      foreach (var valueReference in valueReferences)
      {
        // Null values and values without a declared type are skipped. DefaultName is used as both
        // Name and FullName.
        var metadataType = valueReference?.DeclaredType;
        if (metadataType != null)
        {
          var name = valueReference.DefaultName;
          result.Add(new UserObject(name, name, metadataType.AssemblyQualifiedName!));
        }
      }

      return result;
    }

    /// <summary>
    /// Tries namePrefix followed by 0, 1, 2 and so on until GetObject returns null. For example,
    /// with prefix "obj" where obj0 and obj1 exist, the result is "obj2". The loop has no upper
    /// limit.
    /// </summary>
    public static string GetFirstFreeName<TValue>(this IUserObjects<TValue> userObjects, string namePrefix,
      IEvaluationOptions evaluationOptions) where TValue : class
    {
      int i = 0;
      while (userObjects.GetObject($"{namePrefix}{i}", evaluationOptions) != null)
      {
        ++i;
      }

      return $"{namePrefix}{i}";
    }
  }

  public class InfoForCompilationBase
  {
    public DebuggerModuleMetadata Module { get; }

    public InfoForCompilationBase(DebuggerModuleMetadata module)
    {
      Module = module;
    }
  }

  public class MethodInfoForCompilation: InfoForCompilationBase
  {
    public int MethodToken { get; }
    public int ILOffset { get; }
    /// <summary>
    /// Null when no local signature token is supplied.
    /// </summary>
    public int? LocalSigToken { get; }
    public IManagedSymbolMethod SymbolMethod { get; }
    public IManagedSymbolReader SymbolReader { get; }
    public IReadOnlyList<AdditionalCreatedObject> UserObjects { get; }
    public int MethodVersion { get; }

    /// <summary>
    /// methodVersion defaults to 1 when the caller doesn't pass it.
    /// </summary>
    public MethodInfoForCompilation(DebuggerModuleMetadata module, int methodToken, int ilOffset, int? localSigToken,
      IManagedSymbolMethod symbolMethod,
      IManagedSymbolReader symbolReader,
      IReadOnlyList<AdditionalCreatedObject> userObjects, int methodVersion = 1) :
      base(module)
    {
      MethodToken = methodToken;
      ILOffset = ilOffset;
      LocalSigToken = localSigToken;
      SymbolMethod = symbolMethod;
      SymbolReader = symbolReader;
      UserObjects = userObjects;
      MethodVersion = methodVersion;
    }
  }

  /// <summary>
  /// Pairs a module with a metadata type token, for compiling against a type rather than a method.
  /// </summary>
  public class TypeInfoForCompilation: InfoForCompilationBase
  {
    public int TypeToken { get; }

    public TypeInfoForCompilation(DebuggerModuleMetadata module, int typeToken) : base(module)
    {
      TypeToken = typeToken;
    }
  }
}
