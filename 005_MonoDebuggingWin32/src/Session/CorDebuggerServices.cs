using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.ExternalProviders
{
  public interface IOutputAssemblyInfo
  {
    FileSystemPath AssemblyLocation { get; }
  }

  public interface IOutputAssembliesInfo
  {
    [CanBeNull] IOutputAssemblyInfo TryOutputAssemblyInfo(AssemblyNameInfo assemblyName);
  }

  /// <summary>
  /// The IDE's build output: where the assemblies of the solution were written, to find the symbols
  /// of modules the runtime loaded from memory.
  /// </summary>
  public interface IOutputAssembliesProvider
  {
    [CanBeNull] IOutputAssembliesInfo CachedOutputAssembliesInfo { get; }
    Task<IOutputAssembliesInfo> GetOutputAssemblies();
  }
}

namespace Mono.Debugging.Win32.Breakpoints
{
  /// <summary>Sees a breakpoint before the runtime's queued callbacks are considered.</summary>
  public interface IEarlyBreakpointHandler
  {
    bool TryHandleBreakpoint(CorThread thread, ICorDebugBreakpoint breakpoint);
  }

  public interface IBreakpointHandler
  {
    bool TryHandleBreakpoint(CorThread thread, ICorDebugBreakpoint breakpoint);
  }
}

namespace Mono.Debugging.Win32.Breakpoints.DataBreakpoints
{
  /// <summary>
  /// Data breakpoints: hardware watches on memory, set per thread; none is set unless asked.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDataBreakpoints
  {
    public void OnThreadCreated(ICorDebugThread thread)
    {
    }

    public void OnAfterGarbageCollection()
    {
    }

    public void ProcessDataBreakpointTriggered(CorDataBreakpointEventArgs args)
    {
    }
  }
}

namespace Mono.Debugging.Win32.Enc
{
  /// <summary>Edit-and-continue deltas waiting for their module to load.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class EncDeltaApplier
  {
    public bool ApplyDeltasIfNeeded(CorModuleInfo moduleInfo, out string failedToApplyMessage)
    {
      failedToApplyMessage = null;
      return true;
    }
  }

  public class RemappingData
  {
    public RemappingData(int newIlOffset, bool isLeaf)
    {
      NewIlOffset = newIlOffset;
      IsLeaf = isLeaf;
    }

    public int NewIlOffset { get; }
    public bool IsLeaf { get; set; }
  }

  /// <summary>
  /// Where the active statements of a method edited by edit-and-continue moved, per method version.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class ActiveStatementsRemappingManager
  {
    private readonly Dictionary<(Guid, uint), Dictionary<(int, int), RemappingData>> myData = new Dictionary<(Guid, uint), Dictionary<(int, int), RemappingData>>();

    public void Add(Guid mvid, uint token, int oldIlOffset, int version, RemappingData data)
    {
      if (!myData.TryGetValue((mvid, token), out var offsets))
        myData[(mvid, token)] = offsets = new Dictionary<(int, int), RemappingData>();
      offsets[(oldIlOffset, version)] = data;
    }

    public bool ContainsKey(Guid mvid, uint token) => myData.ContainsKey((mvid, token));

    public bool TryGetNewRemappingData(Guid mvid, uint token, int oldIlOffset, int version, out RemappingData data)
    {
      data = null;
      return myData.TryGetValue((mvid, token), out var offsets) && offsets.TryGetValue((oldIlOffset, version), out data);
    }

    public bool TrySetIsNonLeaf(Guid mvid, uint token, int oldIlOffset, int version)
    {
      if (!TryGetNewRemappingData(mvid, token, oldIlOffset, version, out var data))
        return false;
      data.IsLeaf = false;
      return true;
    }
  }
}

namespace Mono.Debugging.Win32.RazorPathResolution
{
  /// <summary>
  /// Razor views compiled into an assembly name their .cshtml sources; such assemblies are kept to
  /// map the views' paths.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class RazorFilePathResolverManager
  {
    private const string RazorCompiledItemAttribute = "Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute";
    private readonly List<CorModuleMetadata> myRazorAssemblies = new List<CorModuleMetadata>();

    public IReadOnlyList<CorModuleMetadata> RazorAssemblies => myRazorAssemblies;

    public void CreateAndAddResolver(CorModuleMetadata metadata)
    {
      if (metadata.MetadataAssembly.HasCustomAttribute(RazorCompiledItemAttribute) && !myRazorAssemblies.Contains(metadata))
        myRazorAssemblies.Add(metadata);
    }
  }
}

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class ModuleMetadataStorage
  {
  }
}
