/*
 * Keeps the session's registry of app domains, each domain's assemblies, each assembly's module
 * with its symbol reader, and a by-name index of loaded types. SoftDebuggerAppDomainsManager owns
 * these maps and guards domains, assemblies and the type index with a single lock, the domain
 * dictionary. Mirror-keyed maps compare by virtual machine and id through MirrorEqualityComparer,
 * not by object reference. Callers go from domain to assembly to module to Reader. Each assembly
 * lives under a nested lifetime, and the symbol reader is created under it the first time it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.Soft.MdbSymbols;

namespace Mono.Debugging.Evaluation.RuntimeInvocation
{
  public interface IDebuggerMethodResolver
  {
  }
}

namespace Mono.Debugging.Soft.Utils
{
  /// <summary>
  /// Mirrors are equal when they stand for the same object of the same virtual machine.
  /// </summary>
  public class MirrorEqualityComparer<T> : IEqualityComparer<T> where T : Mirror
  {
    /// <summary>
    /// One shared comparer instance serves every mirror-keyed dictionary of this type argument.
    /// </summary>
    public static readonly MirrorEqualityComparer<T> Instance = new MirrorEqualityComparer<T>();

    /// <summary>
    /// Two distinct mirror objects for the same runtime object are equal. Null equals only null:
    /// ReferenceEquals covers the case where both are null, and the null checks reject the case
    /// where just one is.
    /// </summary>
    public bool Equals(T x, T y) => ReferenceEquals(x, y) || x != null && y != null && x.VirtualMachine == y.VirtualMachine && x.Id == y.Id;
    /// <summary>
    /// Hashes only the id, which matches Equals because equal mirrors share their id; mirrors from
    /// different machines with one id share a bucket and are told apart by Equals.
    /// </summary>
    public int GetHashCode(T obj) => obj.Id.GetHashCode();
  }

  public static class SymbolReaderEx
  {
    /// <summary>
    /// Any reader other than the .mdb one counts as a PDB reader.
    /// </summary>
    public static bool IsPdb(this IManagedSymbolReader reader) => !(reader is ManagedMdbSymbolReader);

    /// <summary>Only portable PDBs are read here, so every PDB reader is a portable one.</summary>
    public static bool IsPortable(this IManagedSymbolReader reader) => reader.IsPdb();
  }
}

namespace Mono.Debugging.Soft.RuntimeInvocation
{
  /// <summary>
  /// Methods found by name per app domain; nothing here resolves any yet, so there is no cache to drop.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftDebuggerMethodResolver : IDebuggerMethodResolver
  {
    public void ResetCache(AppDomainMirror domain)
    {
    }
  }
}

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// What the debugger knows of one app domain of the debuggee: its assemblies and their modules.
  /// </summary>
  public class SoftDebuggerAppDomainsInfo
  {
    private readonly SoftDebuggerAppDomainsManager myManager;
    /// <summary>
    /// Assemblies of this domain. The manager reads and writes this private map under its own lock.
    /// </summary>
    private readonly Dictionary<AssemblyMirror, SoftAssemblyInfo> myAssemblies = new Dictionary<AssemblyMirror, SoftAssemblyInfo>(Utils.MirrorEqualityComparer<AssemblyMirror>.Instance);

    /// <summary>
    /// Private, so infos come only from the nested manager's GetOrCreateAppDomainInfo.
    /// </summary>
    private SoftDebuggerAppDomainsInfo(SoftDebuggerAppDomainsManager manager, AppDomainMirror domain)
    {
      myManager = manager;
      Domain = domain;
    }

    public AppDomainMirror Domain { get; }

    /// <summary>
    /// Nested so that it can reach the info's private constructor and its assembly map.
    /// </summary>
    [DebuggerSessionComponent(typeof(SoftDebuggerType))]
    public class SoftDebuggerAppDomainsManager
    {
      private readonly Lifetime myLifetime;
      private readonly Dictionary<AppDomainMirror, SoftDebuggerAppDomainsInfo> myDomains = new Dictionary<AppDomainMirror, SoftDebuggerAppDomainsInfo>(Utils.MirrorEqualityComparer<AppDomainMirror>.Instance);
      /// <summary>
      /// Maps a full type name to every loaded type of that name. A list can hold several types,
      /// for example the same type loaded in two domains.
      /// </summary>
      private readonly Dictionary<string, List<TypeMirror>> myTypesByName = new Dictionary<string, List<TypeMirror>>();
      private readonly SoftDebuggerManagedSymbolReaderFactory mySymbolReaderFactory;

      public SoftDebuggerAppDomainsManager(Lifetime lifetime)
      {
        myLifetime = lifetime;
        // A single factory is shared by every assembly info this manager creates.
        mySymbolReaderFactory = new SoftDebuggerManagedSymbolReaderFactory(lifetime);
      }

      public SoftDebuggerAppDomainsInfo GetOrCreateAppDomainInfo(AppDomainMirror domain)
      {
        lock (myDomains)
        {
          // Creating on a miss inside the lock ensures concurrent callers get the same info.
          if (!myDomains.TryGetValue(domain, out var info))
            myDomains[domain] = info = new SoftDebuggerAppDomainsInfo(this, domain);
          return info;
        }
      }

      /// <summary>
      /// Disposes each assembly info of the domain, ending its lifetime, before removing the
      /// domain. Returns false when the domain was never registered.
      /// </summary>
      public bool RemoveAppDomianInfo(AppDomainMirror domain)
      {
        lock (myDomains)
        {
          if (!myDomains.TryGetValue(domain, out var info))
            return false;
          foreach (var assembly in info.myAssemblies.Values)
            assembly.Dispose();
          return myDomains.Remove(domain);
        }
      }

      public SoftAssemblyInfo GetOrCreateAssemblyInfo(AssemblyMirror assembly)
      {
        // The domain is registered on demand, so an assembly from a domain not yet seen still gets
        // a home.
        var domainInfo = GetOrCreateAppDomainInfo(assembly.Domain);
        lock (myDomains)
        {
          if (!domainInfo.myAssemblies.TryGetValue(assembly, out var info))
            domainInfo.myAssemblies[assembly] = info = new SoftAssemblyInfo(assembly, myLifetime.CreateNested(), mySymbolReaderFactory);
          return info;
        }
      }

      public void RemoveAssemblyInfo(AssemblyMirror assembly)
      {
        lock (myDomains)
        {
          // An unknown domain or assembly makes this call a no-op.
          if (!myDomains.TryGetValue(assembly.Domain, out var domainInfo) || !domainInfo.myAssemblies.TryGetValue(assembly, out var info))
            return;
          info.Dispose();
          domainInfo.myAssemblies.Remove(assembly);
          // Also removes the assembly's types from every name list; name keys whose lists become
          // empty stay in the index.
          foreach (var types in myTypesByName.Values)
            types.RemoveAll(t => t.Assembly == assembly);
        }
      }

      /// <summary>Remembers a type the runtime reported as loaded, to find it by name later.</summary>
      public void ProcessType(TypeMirror type)
      {
        lock (myDomains)
        {
          // The dictionary uses the default ordinal string comparer, and a type already in its
          // list is not added twice.
          if (!myTypesByName.TryGetValue(type.FullName, out var types))
            myTypesByName[type.FullName] = types = new List<TypeMirror>();
          if (!types.Contains(type))
            types.Add(type);
        }
      }

      /// <summary>
      /// The loaded types of the name; when none was reported yet, the runtime is asked for them.
      /// </summary>
      public IEnumerable<TypeMirror> ForceGetTypesForName(string name, bool askRuntime, bool ignoreCase)
      {
        // Keys match by ordinal comparison, case-insensitive when ignoreCase is set:
        // "system.string" then finds types stored under "System.String". The result is a copy
        // taken inside the lock.
        List<TypeMirror> known;
        lock (myDomains)
          known = myTypesByName.Where(p => string.Equals(p.Key, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
            .SelectMany(p => p.Value).ToList();
        // Known types win even when askRuntime is true; the runtime is asked only when the index
        // has no match.
        if (known.Count > 0 || !askRuntime)
          return known;
        // Uses the virtual machine of the first registered domain. With no domain known, the empty
        // known list is returned.
        var vm = myDomains.Keys.FirstOrDefault()?.VirtualMachine;
        return vm?.GetTypes(name, ignoreCase) ?? (IEnumerable<TypeMirror>) known;
      }
    }
  }

  public class SoftAssemblyInfo : IDisposable
  {
    /// <summary>
    /// Terminated by Dispose; the module's symbol reader is created under this lifetime.
    /// </summary>
    private readonly LifetimeDefinition myLifetime;
    private readonly SoftDebuggerManagedSymbolReaderFactory myFactory;
    /// <summary>
    /// Only one module info is held per assembly. The first module passed in is kept, and later
    /// calls return that info whatever module they pass.
    /// </summary>
    private SoftModuleInfo myModuleInfo;

    public SoftAssemblyInfo(AssemblyMirror assembly, LifetimeDefinition lifetime, SoftDebuggerManagedSymbolReaderFactory factory)
    {
      Assembly = assembly;
      myLifetime = lifetime;
      myFactory = factory;
    }

    public AssemblyMirror Assembly { get; }

    public SoftModuleInfo GetOrCreateModuleInfo(ModuleMirror module) =>
      myModuleInfo ??= new SoftModuleInfo(module, myLifetime.Lifetime, myFactory);

    public void Dispose() => myLifetime.Terminate();
  }

  /// <summary>
  /// A module and its debug symbols, read once from the files beside the assembly.
  /// </summary>
  public class SoftModuleInfo
  {
    /// <summary>
    /// Lazy builds the reader once, on the first read of Reader; its default thread-safe mode means
    /// concurrent first reads produce a single reader.
    /// </summary>
    private readonly Lazy<IManagedSymbolReader> myReader;

    public SoftModuleInfo(ModuleMirror module, Lifetime lifetime, SoftDebuggerManagedSymbolReaderFactory factory)
    {
      Module = module;
      // A module without a file path gets no reader, and so does a module for which the factory
      // finds no symbols. BindBreakEventsForModule skips modules whose reader is null.
      myReader = new Lazy<IManagedSymbolReader>(() => module.FullyQualifiedName == null ? null :
        factory.CreateManagedSymbolReaderForAssembly(lifetime, FileSystemPath.Parse(module.FullyQualifiedName), DebugSymbolsKind.Any, null, null, null)?.Reader);
    }

    public ModuleMirror Module { get; }
    public IManagedSymbolReader Reader => myReader.Value;
  }
}
