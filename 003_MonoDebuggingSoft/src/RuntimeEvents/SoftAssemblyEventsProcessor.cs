/*
 * Reacts to VM start, assembly load, assembly unload and type load events, with each path
 * funnelling into one guarded routine that processes an assembly at most once. A shared set
 * records processed assemblies. It is filled under a write lock by ProcessLoadedAssemblyIfNeeded
 * and emptied by the unload handler. Processing updates assembly filters, prints output, reads
 * symbols, feeds document URLs to the path resolver and binds breakpoints for the manifest module.
 * It can also raise symbol-format notifications. Each handler logs exceptions instead of
 * propagating them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Collections.Synchronized;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.Soft.RuntimeInvocation;
using Mono.Debugging.Soft.Utils;
using FileVersionInfo = System.Diagnostics.FileVersionInfo;
using MethodInfo = System.Reflection.MethodInfo;
using StackTrace = System.Diagnostics.StackTrace;
using Thread = System.Threading.Thread;

namespace Mono.Debugging.Soft.RuntimeEvents;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class SoftAssemblyEventsProcessor
{
  private static readonly ILogger ourLogger = Logger.GetLogger<SoftAssemblyEventsProcessor>();

  /// <summary>
  /// Membership gates both load processing, which skips members, and unload handling, which ignores
  /// non-members; equality uses the mirror comparer.
  /// </summary>
  private readonly SynchronizedSet<AssemblyMirror> myProcessedAssemblies =
    new SynchronizedSet<AssemblyMirror>(null,MirrorEqualityComparer<Mirror>.Instance);

  /// <summary>
  /// Recursive write lock, so a nested call on the same thread that already holds it does not
  /// deadlock.
  /// </summary>
  private readonly System.Threading.ReaderWriterLockSlim myProcessAssemblyLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

  [Injected]
  public SoftDebuggerSession Session { get; protected internal set; }
  [Injected]
  public HeuristicPathResolver HeuristicPathResolver { get; protected internal set; }
  [Injected]
  public IDebuggerMethodResolver MethodResolver { get; protected internal set; }

  public void HandleAssemblyLoadEvents(AssemblyLoadEvent @event)
  {
    var assembly = @event.Assembly;
    try
    {
      ourLogger.Trace($"HandleAssemblyLoadEvents for assembly: {assembly.GetName()} for AppDomain {assembly.Domain.FriendlyName} started");
      var corelibAssembly = assembly.Domain.Corlib;
      ProcessLoadedAssemblyIfNeeded(assembly);
      // The domain's corlib is processed alongside the loaded assembly; when it is already in the
      // set, the call returns at once.
      ProcessLoadedAssemblyIfNeeded(corelibAssembly);
    }
    catch (Exception ex)
    {
      ourLogger.Error(ex, $"Failed to HandleAssemblyLoadEvents for assembly: {assembly.GetName()} for AppDomain {assembly.Domain.FriendlyName}");
    }
    finally
    {
      ourLogger.Trace($"HandleAssemblyLoadEvents for assembly: {assembly.GetName()} for AppDomain {assembly.Domain.FriendlyName} Ended");
    }
  }
  public void HandleAssemblyUnloadEvents(AssemblyUnloadEvent @event)
  {
    var assembly = @event.Assembly;
    try
    {
        // Assemblies never processed, such as skipped evaluation assemblies, get no unload
        // notification.
        if(!myProcessedAssemblies.Contains(assembly))
          return;
        ourLogger.Trace($"HandleAssemblyUnloadEvents for assembly {assembly} for AppDomain {assembly.Domain.FriendlyName} Started");
        var location = assembly.Location;
        Session.RaiseModuleUnloaded(new ModuleLoadedEventArgs(assembly.GetName(), location, assembly.Domain.FriendlyName, assembly.ManifestModule.ModuleVersionId));
        Session.AppDomainsManager.RemoveAssemblyInfo(assembly);

        if (Session.AssemblyFilters != null)
        {
          var filterIndex = Session.AssemblyFilters.IndexOf(assembly);
          if (filterIndex != -1)
            Session.AssemblyFilters.RemoveAt(filterIndex);
        }

        Session.OnDebuggerOutput(false, "Unloaded assembly: " + (location ?? "<unknown>") + "\n");
    }
    catch (Exception e)
    {
      ourLogger.Error(e, $"Failed to HandleAssemblyUnloadEvents");
    }
    finally
    {
      ourLogger.Trace($"HandleAssemblyUnloadEvents Ended");
      // Removal sits in finally, so the assembly leaves the set even if an unload step threw, and
      // a later load of it is processed again.
      myProcessedAssemblies.Remove(assembly);
    }
  }
  internal void ProcessLoadedAssemblyIfNeeded(AssemblyMirror assembly)
  {
    // Cheap check without the lock, then a recheck under the write lock, so two threads racing on
    // one assembly process it only once.
    if(myProcessedAssemblies.Contains(assembly))
      return;
    var name = assembly.GetName();
    // Generated evaluation assemblies are never added to the set, so they are neither processed
    // nor reported on unload.
    if (name.FullName.StartsWith("___GeneratedEvaluationAssembly___"))
    {
      ourLogger.Trace($"Skip assembly {name.FullName}");
      return;
    }

    using var lock_ = myProcessAssemblyLock.UsingWriteLock();
    if(myProcessedAssemblies.Contains(assembly))
      return;
    var appDomainName = assembly.Domain.FriendlyName;
    try
    {
      ourLogger.Trace($"Process Loaded Assembly: {name} for AppDomain: {appDomainName} Started");
      // Marked before the work below, so a failure part-way is logged once and not retried on
      // later events.
      myProcessedAssemblies.Add(assembly);
      // The suffix appears only when UpdateAssemblyFilters returns false and UserAssemblyNames is
      // set; with UserAssemblyNames null it is always empty.
      var userCodeSuffix = !Session.UpdateAssemblyFilters(assembly) && Session.UserAssemblyNames != null ? " [External]" : "";
      Session.OnDebuggerOutput(false, "Loaded assembly: " + assembly.Location + userCodeSuffix + "\n");
      // Old-runtime warning: for example Foo.dll with Foo.pdb but no Foo.dll.mdb, on a VM below
      // 2.16, not nunit.framework and without experimental full pdb support, yields an Info
      // notification.
      if (!File.Exists(assembly.Location + ".mdb") && File.Exists(Path.ChangeExtension(assembly.Location, "pdb")) &&
          !Session.VirtualMachine.Version.AtLeast(2, 16) &&
          !ShouldIgnoreFullPdbWarnings(name) &&
          !Session.IsExperimentalFullPdbSupportEnabled())
        Session.RaiseTargetNotificationSent(new NotificationEventArgs(
          $"Debug symbols for assembly '{name.Name}' could not be loaded correctly. Old versions of Mono runtime don't support .pdb files",
          NotificationType.Info, NotificationSubject.None, exceptionOnContinue: false));
      var resolver = (SoftDebuggerMethodResolver)MethodResolver;
      // Cached method resolutions for the whole domain are dropped before the module is announced
      // and breakpoints are bound.
      resolver.ResetCache(assembly.Domain);
      Session.RaiseModuleLoaded(new ModuleLoadedEventArgs(name, assembly.Location, appDomainName, assembly.ManifestModule.ModuleVersionId));
      // The reader may be null when no symbols were found; the later steps that use it all check
      // for that.
      var reader =  Session.AppDomainsManager.GetOrCreateAssemblyInfo(assembly).GetOrCreateModuleInfo(assembly.ManifestModule).Reader;
      // Document URLs reach the heuristic path resolver only when symbols were read and the option
      // is on.
      if (reader is not null &&Session.Options.EnableHeuristicPathResolve) 
        HeuristicPathResolver.AddDocumentInfos(reader.GetDocuments().Select(doc => doc.Url));
      Session.BreakpointsManager.BindBreakEventsForModule(assembly.ManifestModule, Session.Options.EnableExternalSourceDebug);
      // On 2.16 or newer the warning depends on the symbols actually read: a full, non-portable
      // pdb triggers it, with exceptionOnContinue true, unlike the older-runtime case.
      if (Session.VirtualMachine.Version.AtLeast(2, 16) &&
          reader is not null &&
          reader.IsPdb() && !reader.IsPortable() &&
          !ShouldIgnoreFullPdbWarnings(name) && !Session.IsExperimentalFullPdbSupportEnabled())
        Session.RaiseTargetNotificationSent(new NotificationEventArgs(
        $"Debug symbols for assembly '{name.Name}' could not be loaded correctly. Mono runtime doesn't support the full pdb format.",
          NotificationType.Info, NotificationSubject.None, exceptionOnContinue: true));
    }
    catch (Exception ex)
    {
      ourLogger.Error(ex, $"Process Loaded Assembly: {name} for AppDomain: {appDomainName} Failed");
    }
    finally
    {
      ourLogger.Trace($"Process Loaded Assembly: {name} for AppDomain: {appDomainName} Ended");
    }
  }

  /// <summary>
  /// Virtual; the default excludes only nunit.framework, compared case-insensitively.
  /// </summary>
  protected virtual bool ShouldIgnoreFullPdbWarnings(AssemblyName assemblyName)
  {
    return assemblyName.Name.Equals("nunit.framework", StringComparison.OrdinalIgnoreCase);
  }


  /// <summary>
  /// Order: mark the session started, announce corlib, bind break events for System.Exception, fire
  /// ProcessStarted, update type load filters from all break events, then process corlib through
  /// the guarded routine.
  /// </summary>
  public void HandleVmStartEvents()
  {
    ourLogger.Trace($"HandleVMStartEvents started");
    Session.OnStarted();
    var corlibAssembly = Session.VirtualMachine.RootDomain.Corlib;
    ourLogger.Info("VMVersion" +
                   ": " + Session.VirtualMachine.Version.VMVersion + ", Protocol Version: " +
                   Session.VirtualMachine.Version);
    Session.RaiseModuleLoaded(new ModuleLoadedEventArgs(corlibAssembly.GetName(), corlibAssembly.Location, corlibAssembly.Domain.FriendlyName, corlibAssembly.ManifestModule.ModuleVersionId));
    // Returns null rather than throwing when the type is missing, in which case exception break
    // events are not bound here.
    var exceptionType = corlibAssembly.GetType("System.Exception", false, false);
    if (exceptionType != null) 
      Session.BreakpointsManager.BindBreakEventsForType(exceptionType);
    Session.SoftRuntimeEventsManager.ProcessStarted.Fire(Unit.Instance);
    Session.UpdateTypeLoadFilters(Session.BreakpointsManager.BreakEvents);
    ProcessLoadedAssemblyIfNeeded(corlibAssembly);
    ourLogger.Trace($"HandleVMStartEvents ended");
  }
  public void HandleTypeLoadEvents(TypeLoadEvent @event, out bool typeAlreadyLoaded)
  {
    var type = @event.Type;
    typeAlreadyLoaded = false;
    try
    {
      ourLogger.Trace($"HandleTypeLoadEvents for type:{type.FullName} Started");
      ProcessLoadedAssemblyIfNeeded(type.Assembly);
      Session.AppDomainsManager.ProcessType(type);
      ourLogger.Trace($"Try bind breakpoints for type: {type.FullName}");
      Session.BreakpointsManager.BindBreakEventsForType(type);
      // Stays false if any earlier step threw, since the catch only logs.
      if (Session.TypeLoadManager.AlreadyLoadedTypes.Contains(type))
        typeAlreadyLoaded = true;
      Session.SoftRuntimeEventsManager.TypeLoaded.Fire(@event.Type);
    }
    catch (Exception ex)
    {
      ourLogger.Error(ex, $"Failed to HandleTypeLoadEvents for type: {type.FullName}");
    }
    finally
    {
      ourLogger.Trace($"HandleTypeLoadEvents for type: {type.FullName} Ended");
    }
    
  }
}
