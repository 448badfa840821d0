/*
 * Resolves debuggee type names and wraps resolved types with their runtime handles. A string name
 * is parsed into a metadata type first; a subclass then resolves it against the frame's app domain
 * or a given app domain id. Subclasses also produce the reified types and track whether each one
 * has been initialized. CorReifiedType pairs a lite metadata type with its ICorDebugType.
 * ConstructCorType builds that runtime type for a class type from the module loaded in the app
 * domain.
 */
using System;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.TypeSystem
{
  /// <summary>The debugger's helpers in the debuggee, per app domain.</summary>
  public interface IDebuggingHelper
  {
    void RemoveAppDomain(ulong id);
  }

  /// <summary>
  /// The types of the debuggee by name: a name is parsed, then resolved against the assemblies of
  /// the frame's app domain by the engine's universe.
  /// </summary>
  public abstract class TypeUniverseBase<TValue> : ITypeUniverse where TValue : class
  {
    protected TypeUniverseBase()
    {
      // GetType() is the concrete subclass, so log entries carry the subclass's name rather than
      // this base's.
      Logger = JetBrains.Util.Logging.Logger.GetLogger(GetType());
    }

    protected ILogger Logger { get; }
    /// <summary>
    /// These three are not set by the constructor, so code that reads them during construction sees
    /// null.
    /// </summary>
    [Injected] public IValueServicesFacade<TValue> ValueServices { get; protected internal set; }
    [Injected] public IMetadataLiteInvocator<TValue> Invocator { get; protected internal set; }
    [Injected] public IDebuggingHelper DebuggingHelper { get; protected internal set; }

    public IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, string assemblyQualifiedName)
    {
      var parsed = TypeNamesUtil.ParseTypeName(assemblyQualifiedName);
      // A name the parser cannot read ends resolution here with null instead of reaching the
      // subclass.
      return parsed == null ? null : GetTypeByAssemblyQualifiedName(frame, parsed);
    }

    /// <summary>
    /// The cast is needed: without it, an IMetadataClassType argument binds to this same, more
    /// specific overload, and the call recurses without end.
    /// </summary>
    public IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataClassType typeName) =>
      GetTypeByAssemblyQualifiedName(frame, (IMetadataType) typeName);

    /// <summary>
    /// Resolution is keyed either by an app domain id or by a frame, from which the subclass takes
    /// the app domain.
    /// </summary>
    public abstract IMetadataTypeLite GetTypeByAssemblyQualifiedName(ulong appDomainId, IMetadataType parsedTypeName);
    public abstract IMetadataTypeLite GetTypeByFullName(IStackFrame frame, string fullName);
    public abstract IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataType parsedTypeName);
    public abstract IReifiedType GetReifiedType(ulong appDomain, IMetadataTypeLite metadataType);

    /// <summary>
    /// Subclasses keep the initialized mark for each reified type; this base only declares the
    /// pair.
    /// </summary>
    protected abstract bool IsTypeInitialized(IReifiedType reifiedType);
    protected abstract void MarkTypeInitialized(IReifiedType reifiedType);
  }
}

namespace Mono.Debugging.Win32.TypeSystem
{
  /// <summary>A type of the debuggee with its runtime type handle in an app domain.</summary>
  public class CorReifiedType : IReifiedType
  {
    /// <summary>
    /// CreateInstance reads CorType from this object to get the type parameters and the class
    /// holding the constructor.
    /// </summary>
    public CorReifiedType(IMetadataTypeLite metadataType, ICorDebugType corType, CorTypeUniverse universe, IValueServicesFacade<ICorValue> valueServices,
      IMetadataLiteInvocator<ICorValue> invocator, IDebuggingHelper debuggingHelper)
    {
      MetadataType = metadataType;
      CorType = corType;
      Universe = universe;
    }

    public IMetadataTypeLite MetadataType { get; }
    public ICorDebugType CorType { get; }
    public CorTypeUniverse Universe { get; }
  }
}

namespace Mono.Debugging.Tools
{
  public static class MetadataLiteTools
  {
    /// <summary>
    /// The extension block adds an instance property to JetMetadataTypeLite that reads its
    /// underlying Type.
    /// </summary>
    extension(JetMetadataTypeLite type)
    {
      /// <summary>The metadata type behind the lite one.</summary>
      public IMetadataType MetadataType => type.Type;
    }
  }
}

namespace Mono.Debugging.Win32
{
  public static class CorTypeConstructionEx
  {
    /// <summary>
    /// A static member in this block can be called as CorMetadataUtil.ConstructCorType, as if it
    /// were declared there.
    /// </summary>
    extension(CorMetadataUtil)
    {
      /// <summary>The runtime type of a class type in the app domain: its class from the module that defines it.</summary>
      public static ICorDebugType ConstructCorType(IMetadataType type, ICorDebugAppDomain appDomain, CorDebuggerSession session)
      {
        // Type arguments are built by this same method, so a generic type with a non-class
        // argument throws here as well.
        if (!(type is IMetadataClassType classType))
          throw new NotSupportedException($"Only class types are constructed: {type.FullName}");
        // The defining module is the first loaded module whose assembly full name equals the
        // type's; an unknown app domain or no match throws InvalidOperationException.
        var assemblyName = classType.Type.Assembly?.AssemblyName?.FullName;
        var module = session.AppDomainsManager.GetAppDomainInfoById(appDomain.GetID())?.GetAllModules()
                       .FirstOrDefault(m => m.Metadata?.MetadataAssembly.AssemblyName?.FullName == assemblyName)
                     ?? throw new InvalidOperationException($"The module of {type.FullName} is not loaded");
        // Arguments are built first, depth first: for List`1 of a class C, C is constructed, then
        // passed when List`1 is parameterized.
        var arguments = classType.Arguments.Select(argument => ConstructCorType(argument, appDomain, session)).ToArray();
        // The class is looked up by the type's definition token in the found module; a non-generic
        // class gets an empty argument array.
        return module.Module.GetClassFromToken(classType.Type.Token.Value).GetParameterizedType(CorElementType.ELEMENT_TYPE_CLASS, arguments);
      }
    }
  }
}
