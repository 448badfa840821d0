/*
 * Resolves parsed type names to metadata types within a debuggee app domain and builds reified
 * runtime types from them. A lookup finds the app domain and picks an optional priority module,
 * which is the module of the frame's current function when the name carries no assembly. It then
 * runs a transformer that rebuilds the parsed type tree, looking each class up in candidate
 * modules in order: the named assembly, the priority module, the core library, and optionally all
 * the rest. Failures inside the transformer are logged and become null. A set of debugger types
 * records which types have been marked initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Tools;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Metadata;
using Mono.Debugging.Win32.Utils;


namespace Mono.Debugging.Win32.TypeSystem {

/// <summary>
/// Type universe that reflects the .NET based debugger type system.
/// </summary>
[DebuggerSessionComponent(typeof (CorDebuggerType))]
public class CorTypeUniverse : TypeUniverseBase<ICorValue> {

  [Injected] public CorAppDomainsManager AppDomainsManager { get; protected internal set; }

  [Injected] public CorDebuggerSession Session { get; protected internal set; }


  /// <summary>
  /// Keyed by the wrapped debugger type, not by the reified wrapper, so separate CorReifiedType
  /// instances over equal debugger types share one initialized flag.
  /// </summary>
  private readonly HashSet<ICorDebugType> myInitializedTypes = new HashSet<ICorDebugType>();

  public override IMetadataTypeLite GetTypeByAssemblyQualifiedName(ulong appDomainId, IMetadataType parsedTypeName) {
    var appDomainInfo = AppDomainsManager.GetAppDomainInfoById(appDomainId);

    // An unknown app domain throws. Null is returned only when the type itself can't be resolved.
    if (appDomainInfo == null)
      throw new InvalidOperationException($"App domain {appDomainId} is not loaded");

    // No priority module here, so resolution depends on the assembly named in the type and on the
    // core library.
    var resultType = this.GetType(appDomainInfo, parsedTypeName, null);
    return resultType == null ? null : resultType.ToLite();
  }


  public override IMetadataTypeLite GetTypeByFullName(IStackFrame frame, string fullName) {
    // Full-name lookups search all modules. A bare name still tries the frame's module and the
    // core library first, but then falls through to every other loaded module.
    return GetTypeByParsedName(frame, TypeNamesUtil.ParseTypeName(fullName), true);
  }

  public override IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataType parsedTypeName) {
    return GetTypeByParsedName(frame, parsedTypeName);
  }

  private IMetadataTypeLite GetTypeByParsedName(IStackFrame frame, IMetadataType parsedTypeName, bool searchInAllModules = false) {
    ulong appDomainId = frame.GetAppDomainId();
    var appDomainInfo = AppDomainsManager.GetAppDomainInfoById(appDomainId);

    if (appDomainInfo == null)
      throw new InvalidOperationException($"App domain {appDomainId} is not loaded");

    // With no assembly in the name, the frame's current function decides the priority module. For
    // example, a bare name is looked up in the caller's own module before the core library, so a
    // same-named type there wins.
    if (parsedTypeName.AssemblyQualification.IsNullOrEmpty()) {
      var corDebugFunction = frame.CorFrame().GetFunction();
      var corDebugModule = corDebugFunction.GetModule();

      var currentModule = AppDomainsManager.GetOrCreateModuleInfo(corDebugModule);

      var resultType = this.GetType(appDomainInfo, parsedTypeName, currentModule, searchInAllModules);
      return resultType == null ? null : resultType.ToLite();

    } else {
      // With an assembly named, no frame module is added, and the named assembly is the first
      // place searched.
      var resultType = this.GetType(appDomainInfo, parsedTypeName, null, searchInAllModules);
      return resultType == null ? null : resultType.ToLite();
    }
  }

  [CanBeNull]
  private IMetadataType GetType(CorAppDomainInfo appDomainInfo, IMetadataType parsedTypeName, [CanBeNull] CorModuleInfo priorityModuleToSearch, bool searchInAllModules = false) {
    try {
      // Any exception from the transformer is logged at trace level and turned into null. This
      // includes the ones thrown when no module holds a class or the app domain has no core
      // library.
      return parsedTypeName.Transform(new ToRealMetadataTransformer(appDomainInfo, priorityModuleToSearch, Logger, searchInAllModules));
    } catch (Exception e) {
      Logger.Trace($"Type {parsedTypeName.FullName} is not found: {e.Message}");
      return null;
    }
  }

  public override IReifiedType GetReifiedType(ulong appDomain, IMetadataTypeLite metadataType) {
    var appDomainInfo = AppDomainsManager.GetAppDomainInfoById(appDomain);
    if (appDomainInfo == null)
      throw new InvalidOperationException($"AppDomain {appDomain} is not loaded");

    // The cast requires the JetMetadataTypeLite implementation. Any other IMetadataTypeLite fails
    // here with InvalidCastException.
    ICorDebugType corType =  CorMetadataUtil.ConstructCorType(((JetMetadataTypeLite) metadataType).MetadataType, appDomainInfo.AppDomain, Session);
    return new CorReifiedType(metadataType, corType, this, ValueServices, Invocator, DebuggingHelper);
  }

  protected override bool IsTypeInitialized(IReifiedType reifiedType) {
    // Requires a CorReifiedType, which is what both GetReifiedType overloads produce. Other
    // reified types fail the cast.
    var corReifiedType = (CorReifiedType) reifiedType;
    return myInitializedTypes.Contains(corReifiedType.CorType);
  }

  protected override void MarkTypeInitialized(IReifiedType reifiedType) {
    var corReifiedType = (CorReifiedType) reifiedType;
    myInitializedTypes.Add(corReifiedType.CorType);
  }

  internal CorReifiedType GetReifiedType(ICorDebugType corDebugType) {
    // Works the other way round from the public overload: it starts from an existing debugger type
    // and derives its metadata type, with no app domain lookup.
    var metadataType = CorMetadataUtil.GetMetadataType(corDebugType, Session);
    return new CorReifiedType(metadataType.ToLite(), corDebugType, this, ValueServices, Invocator, DebuggingHelper);
  }

  /// <summary>
  /// Rebuilds a parsed type tree into real metadata types. Arrays, pointers and references wrap an
  /// inner type that is already transformed, while each class is searched for in the app domain's
  /// candidate modules. A class found nowhere throws.
  /// </summary>
  private class ToRealMetadataTransformer : MetadataTypeTransformerBase<IMetadataType> {
    private readonly CorAppDomainInfo myAppDomainInfo;
    [CanBeNull] private readonly CorModuleInfo myPriorityModuleToSearch;
    private readonly ILogger myLogger;
    private readonly bool mySearchInAllModules;

    public ToRealMetadataTransformer(CorAppDomainInfo appDomainInfo, [CanBeNull] CorModuleInfo priorityModuleToSearch,
      ILogger logger, bool searchInAllModules = false) : base(EmptyArray<IMetadataType>.Instance, EmptyArray<IMetadataType>.Instance) {
      myAppDomainInfo = appDomainInfo;
      myPriorityModuleToSearch = priorityModuleToSearch;
      myLogger = logger;
      mySearchInAllModules = searchInAllModules;
    }

    protected override IMetadataType CreateArray(IMetadataType elementType, uint rank, int[] arrayTypeLBounds, uint[] arrayTypeSizes, IMetadataTypeModifier[] arrayTypeTypeModifiers, bool arrayTypePinned) {
      return MetadataTypeFactory.CreateArrayType(elementType, rank, arrayTypeSizes, arrayTypeLBounds, arrayTypeTypeModifiers, arrayTypePinned);
    }

    protected override IMetadataType CreatePointer(IMetadataType underlyingType, IMetadataTypeModifier[] pointerTypeTypeModifiers, bool pointerTypePinned) {
      return MetadataTypeFactory.CreatePointerType(underlyingType, pointerTypeTypeModifiers, pointerTypePinned);
    }

    protected override IMetadataType CreateReference(IMetadataType underlyingType, IMetadataTypeModifier[] referenceTypeTypeModifiers, bool referenceTypePinned) {
      if (underlyingType == null)
        return null;
      return MetadataTypeFactory.CreateReferenceType(underlyingType, referenceTypeTypeModifiers, referenceTypePinned);
    }

    private IEnumerable<CorModuleInfo> GetCandidateModules(IMetadataTypeInfo classInfo) {
      var assemblyName = classInfo.DeclaringAssemblyName;

      CorModuleInfo corModuleInfo = null;
      
      if (assemblyName != null) {
        // An exact full assembly name match, which includes version, culture and public key token,
        // is tried first. Only then does the simple name count, so a loaded assembly of another
        // version can still match. Modules without metadata never match because of the
        // null-conditional.
        corModuleInfo = myAppDomainInfo.GetAllModules().FirstOrDefault(info => info.Metadata?.MetadataAssembly.AssemblyName?.FullName == assemblyName.FullName) ??
                        myAppDomainInfo.GetAllModules().FirstOrDefault(info => info.Metadata?.MetadataAssembly.AssemblyName?.Name == assemblyName.Name);
        if (corModuleInfo != null)
          yield return corModuleInfo;
      }

      if (myPriorityModuleToSearch != null)
        yield return myPriorityModuleToSearch;

      // This is an iterator, so the core library lookup, and the throw when it is missing, happen
      // only if the earlier candidates did not yield the type.
      yield return myAppDomainInfo.GetAllModules().FirstOrDefault(info => info.IsCorLib) ??
                   throw new InvalidOperationException($"CorLib is not found in app domain {myAppDomainInfo.Id}");
      
     
      if (mySearchInAllModules) {
        // Remaining modules come last, in app domain order, skipping the assembly match and the
        // core library already tried.
        foreach (var aModule in myAppDomainInfo.GetAllModules().Where(x => x != corModuleInfo && !x.IsCorLib))
          yield return aModule;
      }
    }

    [CanBeNull]
    private IMetadataTypeInfo TryGetRealType(CorModuleInfo corModuleInfo, IMetadataTypeInfo classInfo) {
      // Modules whose metadata isn't loaded are skipped, and the search moves on to the next
      // candidate.
      if (corModuleInfo.Metadata == null) {
        myLogger.Trace($"Assembly {corModuleInfo.Module.GetNameSafe()} has no loaded metadata");
        return null;
      }

      var resultType = corModuleInfo.Metadata.MetadataAssembly.GetTypeInfoFromQualifiedName(classInfo.FullyQualifiedName, false);
      // An UnresolvedTypeInfo result means this assembly lacks the type, so it is treated as not
      // found.
      if (resultType is UnresolvedTypeInfo) {
        myLogger.Trace($"Type {classInfo.AssemblyQualifiedName} is not found is assembly {corModuleInfo.Module.GetNameSafe()}");
        return null;

      } else {
        return resultType;
      }
    }

    protected override IMetadataType CreateClass(IMetadataTypeInfo classInfo, IMetadataType[] genericTypeArguments) {
      // The first candidate that has the type wins, so an earlier module shadows a same-named type
      // in a later one.
      foreach (var corModuleInfo in GetCandidateModules(classInfo)) {
        var resultType = TryGetRealType(corModuleInfo, classInfo);
        if (resultType != null)
          return MetadataTypeFactory.CreateClassType(resultType, genericTypeArguments, null, false);
      }

      // Reached only when every candidate misses. GetType catches this and returns null.
      throw new InvalidOperationException($"Assembly that contains type {classInfo.AssemblyQualifiedName} is not found");
    }
  }
}
}
