/*
 * Keeps, for one debugger session, a map from the runtime's app domain ID to a per-domain record,
 * and inside each record maps from the runtime's assembly and module objects to their records.
 * Records are made on first request. A module record reads its debug symbols through a callback
 * from the manager and loads its metadata lazily from the module's file. Each domain gets a
 * lifetime nested in the manager's, and each module gets one nested in its domain's. Disposing a
 * domain therefore ends the lifetimes of all its modules, along with the metadata loaders tied to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.UnmangedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// What the debugger knows of the debuggee's app domains and the modules loaded into them.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorAppDomainsManager : IAppDomainsManager
  {
    /// <summary>
    /// Parent of every domain record's nested lifetime.
    /// </summary>
    private readonly Lifetime myLifetime;
    private readonly CorDebuggerSession mySession;
    /// <summary>
    /// Guarded by a lock on the dictionary itself, which every member of this class takes.
    /// </summary>
    private readonly Dictionary<uint, CorAppDomainInfo> myDomains = new Dictionary<uint, CorAppDomainInfo>();

    public CorAppDomainsManager(Lifetime lifetime, CorDebuggerSession session)
    {
      myLifetime = lifetime;
      mySession = session;
    }

    public IEnumerable<CorAppDomainInfo> AppDomains
    {
      // A copy is returned so callers can enumerate it while other threads add or remove domains.
      get { lock (myDomains) return myDomains.Values.ToList(); }
    }

    public CorAppDomainInfo GetOrCreateAppDomainInfo(ICorDebugAppDomain appDomain)
    {
      lock (myDomains)
      {
        var id = appDomain.GetID();
        // Only the first call for an ID creates a record; later calls get that same record, even
        // when they pass another interface object for the same domain.
        if (!myDomains.TryGetValue(id, out var info))
          myDomains[id] = info = new CorAppDomainInfo(appDomain, myLifetime, ReadSymbols);
        return info;
      }
    }

    /// <summary>The symbols beside the module's file; a module loaded from memory gets its symbols later.</summary>
    [CanBeNull]
    private IManagedSymbolReader ReadSymbols(CorModuleInfo moduleInfo) =>
      moduleInfo.Module.IsInMemory() ? null :
        mySession.SymbolReaderFactory.CreateManagedSymbolReaderForAssembly(moduleInfo.Lifetime, FileSystemPath.TryParse(moduleInfo.Module.GetNameSafe()),
          mySession.SymbolsKind, moduleInfo, mySession.PathResolutionManager, mySession.FileExistenceCache)?.Reader;

    /// <summary>
    /// Looks up without creating, so it gives null for a domain never seen or already removed.
    /// </summary>
    [CanBeNull]
    public CorAppDomainInfo TryGetAppDomainInfo(ICorDebugAppDomain appDomain)
    {
      lock (myDomains)
        return myDomains.TryGetValue(appDomain.GetID(), out var info) ? info : null;
    }

    [CanBeNull]
    public CorAppDomainInfo GetAppDomainInfoById(ulong id)
    {
      // Only the low 32 bits of the id are used, since the keys are uint; 0x1_0000_0002 finds
      // domain 2.
      lock (myDomains)
        return myDomains.TryGetValue((uint) id, out var info) ? info : null;
    }

    /// <summary>
    /// Explicit implementation that hands the same record out as the client-side interface.
    /// </summary>
    IAppDomainInfo IAppDomainsManager.GetAppDomainInfoById(ulong id) => GetAppDomainInfoById(id);

    public bool RemoveAppDomianInfo(ICorDebugAppDomain appDomain)
    {
      lock (myDomains)
      {
        var id = appDomain.GetID();
        // An unknown domain returns false and disposes nothing.
        if (!myDomains.TryGetValue(id, out var info))
          return false;
        // Disposing first ends the domain's lifetime and, through the nesting, every module
        // lifetime and metadata loader under it, before the entry is dropped.
        info.Dispose();
        return myDomains.Remove(id);
      }
    }

    /// <summary>
    /// Creates the domain record too when the assembly's domain has none yet.
    /// </summary>
    public CorAssemblyInfo GetOrCreateAssemblyInfo(ICorDebugAssembly assembly) =>
      GetOrCreateAppDomainInfo(assembly.GetAppDomain()).GetOrCreateAssemblyInfo(assembly);

    public CorModuleInfo GetOrCreateModuleInfo(ICorDebugModule module) =>
      GetOrCreateAppDomainInfo(module.GetAssembly().GetAppDomain()).GetOrCreateModuleInfo(module);

    /// <summary>
    /// Creates nothing: null when either the domain or the module has no record.
    /// </summary>
    [CanBeNull]
    public CorModuleInfo TryGetModuleInfo(ICorDebugModule module) =>
      TryGetAppDomainInfo(module.GetAssembly().GetAppDomain())?.TryGetModuleInfo(module);
  }

  /// <summary>
  /// The records of one app domain. A single lock object (myModules) guards both dictionaries.
  /// </summary>
  public class CorAppDomainInfo : IAppDomainInfo, IDisposable
  {
    /// <summary>
    /// Nested in the manager's lifetime; each module lifetime is nested in this one.
    /// </summary>
    private readonly LifetimeDefinition myLifetime;
    /// <summary>
    /// The manager's ReadSymbols, run once per new module.
    /// </summary>
    private readonly Func<CorModuleInfo, IManagedSymbolReader> myReadSymbols;
    private readonly Dictionary<ICorDebugAssembly, CorAssemblyInfo> myAssemblies = new Dictionary<ICorDebugAssembly, CorAssemblyInfo>();
    private readonly Dictionary<ICorDebugModule, CorModuleInfo> myModules = new Dictionary<ICorDebugModule, CorModuleInfo>();

    public CorAppDomainInfo(ICorDebugAppDomain appDomain, Lifetime lifetime, Func<CorModuleInfo, IManagedSymbolReader> readSymbols)
    {
      myReadSymbols = readSymbols;
      AppDomain = appDomain;
      Id = appDomain.GetID();
      myLifetime = lifetime.CreateNested();
    }

    public ICorDebugAppDomain AppDomain { get; }
    public uint Id { get; }

    public CorAssemblyInfo GetOrCreateAssemblyInfo(ICorDebugAssembly assembly)
    {
      lock (myModules)
      {
        // One assembly record per runtime assembly object; a repeat call returns the existing one.
        if (!myAssemblies.TryGetValue(assembly, out var info))
          myAssemblies[assembly] = info = new CorAssemblyInfo(assembly);
        return info;
      }
    }

    public CorModuleInfo GetOrCreateModuleInfo(ICorDebugModule module)
    {
      lock (myModules)
      {
        if (!myModules.TryGetValue(module, out var info))
        {
          // The record is stored before symbols are read, and it gets its own nested lifetime
          // first because the callback reads the record's Module and Lifetime.
          myModules[module] = info = new CorModuleInfo(module, myLifetime.Lifetime.CreateNested());
          // The callback runs while the lock is held. Reader stays null for a module loaded from
          // memory or when no symbol reader is made.
          info.Reader = myReadSymbols(info);
        }
        return info;
      }
    }

    [CanBeNull]
    public CorModuleInfo TryGetModuleInfo(ICorDebugModule module)
    {
      lock (myModules)
        return myModules.TryGetValue(module, out var info) ? info : null;
    }

    /// <summary>The attributes of this type on the loaded assemblies that have metadata.</summary>
    public IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(string attributeTypeName) =>
      GetAllModules().Where(m => m.Metadata != null).SelectMany(m => m.Metadata.MetadataAssembly.CustomAttributes).Where(a => a.TypeName == attributeTypeName);

    /// <summary>
    /// A snapshot, so the list does not change under a caller that enumerates it.
    /// </summary>
    public IReadOnlyList<CorModuleInfo> GetAllModules()
    {
      lock (myModules)
        return myModules.Values.ToList();
    }

    /// <summary>
    /// Assembly records own no lifetime, so removal only drops the entry.
    /// </summary>
    internal bool RemoveAssembly(ICorDebugAssembly assembly)
    {
      lock (myModules)
        return myAssemblies.Remove(assembly);
    }

    internal bool RemoveModule(ICorDebugModule module)
    {
      lock (myModules)
      {
        // An unknown module gives false without disposing anything.
        if (!myModules.TryGetValue(module, out var info))
          return false;
        // Ends the module's lifetime, which also ends every metadata loader made for it.
        info.Dispose();
        return myModules.Remove(module);
      }
    }

    /// <summary>
    /// Ends the lifetime only; the dictionaries keep their entries.
    /// </summary>
    public void Dispose() => myLifetime.Terminate();
  }

  public class CorAssemblyInfo
  {
    public CorAssemblyInfo(ICorDebugAssembly assembly)
    {
      Assembly = assembly;
    }

    public ICorDebugAssembly Assembly { get; }
  }

  /// <summary>
  /// A loaded module: its metadata read from the module file, and its debug symbols once found.
  /// </summary>
  public class CorModuleInfo : IMetadataImportHolder, IDisposable
  {
    /// <summary>
    /// Owned by this record and ended by Dispose.
    /// </summary>
    private readonly LifetimeDefinition myLifetime;
    /// <summary>
    /// Replaced by every InvalidateModuleMetadata call; the constructor sets the first one, so it
    /// is never null.
    /// </summary>
    private Lazy<CorModuleMetadata> myMetadata;

    public CorModuleInfo(ICorDebugModule module, LifetimeDefinition lifetime)
    {
      Module = module;
      myLifetime = lifetime;
      // Only sets up the lazy load; nothing is read from disk until Metadata is first used.
      InvalidateModuleMetadata();
    }

    public ICorDebugModule Module { get; }
    public Lifetime Lifetime => myLifetime.Lifetime;
    /// <summary>
    /// Asked of the runtime on each access rather than stored.
    /// </summary>
    public Guid Mvid => Module.GetMvid();
    /// <summary>
    /// Forces the metadata load. With no metadata, as for a module in memory, the null name matches
    /// neither pattern and the result is false.
    /// </summary>
    public bool IsCorLib => Metadata?.MetadataAssembly.AssemblyName?.Name is "System.Private.CoreLib" or "mscorlib";
    [CanBeNull] public IManagedSymbolReader Reader { get; set; }
    /// <summary>
    /// Null when the module is in memory or its file cannot be loaded as an assembly.
    /// </summary>
    [CanBeNull] public CorModuleMetadata Metadata => myMetadata.Value;

    /// <summary>Metadata is read again on next use, e.g. after the runtime loaded a class.</summary>
    public void InvalidateModuleMetadata() => myMetadata = new Lazy<CorModuleMetadata>(() => CorModuleMetadata.TryLoad(Module, Lifetime));

    public void Dispose() => myLifetime.Terminate();
  }

  public class CorModuleMetadata
  {
    /// <summary>
    /// Private so that TryLoad is the only way to make one, and only from a file that loaded.
    /// </summary>
    private CorModuleMetadata(IMetadataAssembly metadataAssembly, FileSystemPath assemblyLocation)
    {
      MetadataAssembly = metadataAssembly;
      AssemblyLocation = assemblyLocation;
    }

    public IMetadataAssembly MetadataAssembly { get; }
    public FileSystemPath AssemblyLocation { get; }

    [CanBeNull]
    public static CorModuleMetadata TryLoad(ICorDebugModule module, Lifetime lifetime)
    {
      // A module loaded from memory has no file to read.
      if (module.IsInMemory())
        return null;
      var location = FileSystemPath.TryParse(module.GetNameSafe());
      // Each load gets its own loader, so every reload after invalidation adds one. All of them
      // last until the module's lifetime ends.
      var loader = new MetadataLoader(Array.Empty<VirtualFileSystemPath>());
      // Registering the loader on the lifetime disposes it when the module record is disposed.
      lifetime.OnTermination(loader);
      var assembly = loader.TryLoadFrom(location.ToVirtualFileSystemPath(), _ => false, false, null);
      // The parsed path is kept so compiler references can be built from the module file.
      return assembly == null ? null : new CorModuleMetadata(assembly, location);
    }
  }

  public static class CorAppDomainsInfoUtilEx
  {
    /// <summary>
    /// A static extension block, so the method below is called as
    /// AppDomainsInfoUtil.GetModulesForMvid(manager, mvid).
    /// </summary>
    extension(Mono.Debugging.Client.AppDomainsInfo.AppDomainsInfoUtil)
    {
      /// <summary>The modules of every app domain that were loaded from the assembly with this mvid.</summary>
      public static IEnumerable<CorModuleInfo> GetModulesForMvid(CorAppDomainsManager manager, Guid mvid) =>
        manager.AppDomains.SelectMany(domain => domain.GetAllModules()).Where(module => module.Mvid == mvid);
    }
  }

  /// <summary>
  /// Static helpers to drop records through the manager or a domain record.
  /// </summary>
  public static class CorAppDomainsInfoUntil
  {
    /// <summary>
    /// Does nothing when the assembly's domain has no record.
    /// </summary>
    public static void RemoveAssemblyInfo(CorAppDomainsManager manager, ICorDebugAssembly assembly) =>
      manager.TryGetAppDomainInfo(assembly.GetAppDomain())?.RemoveAssembly(assembly);

    /// <summary>
    /// Disposes the module's lifetime as well when it has a record.
    /// </summary>
    public static void RemoveModuleInfo(CorAppDomainInfo appDomainInfo, ICorDebugModule module) =>
      appDomainInfo.RemoveModule(module);
  }
}
