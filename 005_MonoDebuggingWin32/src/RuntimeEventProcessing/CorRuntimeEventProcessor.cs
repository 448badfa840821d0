/*
 * Receives the runtime's managed debugging callbacks and turns them into debugger session state
 * and events. Most callback methods only wrap their arguments in an event-args object and queue it
 * to the main debugger thread, either through QueueRuntimeTask, which runs a handler via
 * HandleEvent, or through QueueContinueIfNecessary, which only resumes the process. HandleEvent
 * postpones an event when its thread is suspended or already has pending events; those tasks sit
 * in a list and a per-thread index until InterceptContinue replays them and reports whether one of
 * them needs the process to stay stopped. The handlers keep app domain, assembly and module
 * bookkeeping current, load symbols, bind breakpoints, print debugger output, and report
 * breakpoint, step and break stops to the session. Each handler signals through the args' Continue
 * flag whether the process should be resumed afterwards, and resuming only happens in the COM
 * debug kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;
using JetBrains.Util.Util.MessageDispatching;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Events;
using Mono.Debugging.ExternalProviders;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Breakpoints;
using Mono.Debugging.Win32.Breakpoints.DataBreakpoints;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Enc;
using Mono.Debugging.Win32.RazorPathResolution;
using Mono.Debugging.Win32.Steppers;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.RuntimeEventProcessing;

/// <summary>
/// Registered as a session component for CorDebuggerType, and it also implements IContinueHandler,
/// whose InterceptContinue member replays postponed events and reports whether the process must
/// stay stopped.
/// </summary>
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorRuntimeEventProcessor : ICorDebugManagedCallbacks, IContinueHandler
{
  /// <summary>
  /// OnCreateProcess compares the result of SetDesiredNGENCompilerFlags with this code and treats a
  /// match as the attach case, which it only traces.
  /// </summary>
  private const int NgenNotSupportedHResult = unchecked((int) 0x80131C13);
  /// <summary>
  /// OnModuleLoad compares the result of SetJITCompilerFlags with this code so it can trace a ZAP
  /// module separately from an unexpected failure.
  /// </summary>
  private const int ModuleIsZappedHResult = unchecked((int) 0x8013131D);
  /// <summary>
  /// The catch filters in HandleEvent and in the queued continue use this code so that a
  /// COMException carrying it is traced instead of propagating.
  /// </summary>
  private const int ProcessTerminatedHResult = unchecked((int) 0x80131301);

  /// <summary>
  /// Fired at the end of OnCreateThread, after data breakpoints have already been told about the
  /// new thread.
  /// </summary>
  private readonly ISignal<CorThreadEventArgs> myOnThreadCreated = new Signal<CorThreadEventArgs>();
  public ISource<CorThreadEventArgs> OnThreadCreated => myOnThreadCreated;

  /// <summary>
  /// Fired at the end of OnThreadExit, after the exit line has been written to debugger output.
  /// </summary>
  private readonly ISignal<CorThreadEventArgs> myOnThreadExited = new Signal<CorThreadEventArgs>();
  public ISource<CorThreadEventArgs> OnThreadExited => myOnThreadExited;

  /// <summary>
  /// Fired by FrameIPChanged. OnFunctionRemapOpportunity reaches it after a remap completes,
  /// passing the thread, the IL frame and the old and new IL offsets.
  /// </summary>
  private readonly ISignal<FrameIPChangeArg> myOnFrameIpChanged = new Signal<FrameIPChangeArg>();
  public ISource<FrameIPChangeArg> OnFrameIPChanged => myOnFrameIpChanged;

  /// <summary>
  /// OnFunctionRemapComplete fires this after rebinding breakpoints. OnFunctionRemapOpportunity
  /// subscribes once to it so it can report the IP change after the runtime has finished the remap.
  /// </summary>
  public ISignal<CorFunctionRemapCompleteEventArgs> OnFunctionRemapCompleteCalled { get; } =
    new Signal<CorFunctionRemapCompleteEventArgs>();

  /// <summary>
  /// Fired directly as the handler for ExceptionUnwind callbacks, so those events go through the
  /// same queueing and postponing path as the other handlers.
  /// </summary>
  private readonly ISignal<CorExceptionUnwind2EventArgs> myOnExceptionUnwind2 =
    new Signal<CorExceptionUnwind2EventArgs>();

  public ISource<CorExceptionUnwind2EventArgs> OnExceptionUnwind2 => myOnExceptionUnwind2;

  /// <summary>
  /// Postponed tasks in the order they arrived. InterceptContinue walks this list and removes only
  /// the tasks it has run, so skipped tasks stay in their place.
  /// </summary>
  private readonly List<PostponedTask> myPostponedTasks = new List<PostponedTask>();

  /// <summary>
  /// Per-thread index of the same PostponedTask objects held in myPostponedTasks.
  /// HasPostponedEvents reads it so that later events of a thread queue up behind earlier ones, and
  /// a thread's entry is removed when its last task is taken.
  /// </summary>
  private readonly Dictionary<uint, List<PostponedTask>> myPostponedTasksTracking =
    new Dictionary<uint, List<PostponedTask>>();

  /// <summary>
  /// Set only while InterceptContinue runs tasks, and reset in its finally block, so a nested call
  /// returns false instead of walking the list twice.
  /// </summary>
  private bool myIsProcessingPostponedTasks;

  /// <summary>
  /// Used only in OnModuleLoad for in-memory modules, to find the built assembly whose symbols can
  /// be read from disk.
  /// </summary>
  private readonly IOutputAssembliesProvider myOutputAssembliesProvider;

  /// <summary>
  /// Only stores its dependencies. ThreadsManager, CorExceptionEventsProcessor and
  /// CorDataBreakpoints come in through injected properties, so they are not available inside the
  /// constructor.
  /// </summary>
  public CorRuntimeEventProcessor(ILogger logger, CorDebuggerSession session,
    CorAppDomainsManager appDomainsManager, HeuristicPathResolver heuristicPathResolver,
    RazorFilePathResolverManager razorPathResolverManager, ModuleMetadataStorage metadataStorage,
    CorBreakpointsManager breakpointsManager, CorStepper stepper,
    IEnumerable<IEarlyBreakpointHandler> earlyBreakpointHandlers, IEnumerable<IBreakpointHandler> breakpointHandlers,
    IOutputAssembliesProvider outputAssembliesProvider)
  {
    myOutputAssembliesProvider = outputAssembliesProvider;
    Session = session;
    AppDomainsManager = appDomainsManager;
    HeuristicPathResolver = heuristicPathResolver;
    RazorPathResolverManager = razorPathResolverManager;
    MetadataStorage = metadataStorage;
    BreakpointsManager = breakpointsManager;
    Stepper = stepper;
    EarlyBreakpointHandlers = earlyBreakpointHandlers;
    BreakpointHandlers = breakpointHandlers;
    Logger = logger;
  }

  public ILogger Logger { get; }

  public CorDebuggerSession Session { get; }
  public CorAppDomainsManager AppDomainsManager { get; }
  public HeuristicPathResolver HeuristicPathResolver { get; }
  public RazorFilePathResolverManager RazorPathResolverManager { get; }
  public ModuleMetadataStorage MetadataStorage { get; }
  public CorBreakpointsManager BreakpointsManager { get; }
  public CorStepper Stepper { get; }
  public IEnumerable<IEarlyBreakpointHandler> EarlyBreakpointHandlers { get; }
  public IEnumerable<IBreakpointHandler> BreakpointHandlers { get; }

  /// <summary>
  /// These are property-injected, not constructor parameters. Handlers such as OnBreakpoint,
  /// OnCreateThread and HandleEvent dereference them, so they must be set before any callback is
  /// handled.
  /// </summary>
  [Injected] internal IThreadsManager<ICorThread> ThreadsManager { get; set; }
  [Injected] internal CorExceptionEventsProcessor CorExceptionEventsProcessor { get; set; }
  [Injected] internal CorDataBreakpoints CorDataBreakpoints { get; set; }

  /// <summary>
  /// Handles an Edit and Continue remap opportunity by remapping the active frame of the event's
  /// thread to an IL offset taken from ActiveStatementsRemappingManager. The finally block always
  /// sets Continue to true, and any exception is logged rather than thrown, so the process is
  /// resumed even when the remap fails.
  /// </summary>
  public void OnFunctionRemapOpportunity(CorFunctionRemapOpportunityEventArgs e)
  {
    try
    {
      var oldFunction = e.OldFunction;

      var oldModule = oldFunction.GetModule();
      // The module MVID together with the method token is the key for all lookups in
      // ActiveStatementsRemappingManager below.
      var mvid = Session.AppDomainsManager.GetOrCreateModuleInfo(oldModule).Mvid;

      var token = oldFunction.GetToken();
      // A remap needs the thread's active frame. If the thread is missing, the ArgumentException
      // lands in the catch block below and is logged.
      var thread = e.Thread ?? throw new ArgumentException("CorFunctionRemapOpportunityEventArgs should contain information about thread");
      uint threadId = thread.GetThreadId();

      var oldIlOffset = e.OldILOffset;
      // The old function's version number is passed to the lookup so the offset is matched against
      // the method version that was running.
      uint version = e.OldFunction.GetVersionNumber();

      // If the manager has no entry for this method, nothing is remapped; the finally block still
      // resumes the process.
      if (!Session.ActiveStatementsRemappingManager.ContainsKey(mvid, token))
      {
        Logger.WhenTrace()
          ?.Log($"Could not get remapping data for mvid: {mvid}, token: {token}, threadId: {threadId}");
        return;
      }

      var frame = thread.GetActiveFrame();

      // QI gives null when the frame does not support ICorDebugILFrame2, and the local function
      // checks for that before it calls RemapFunction.
      var frame2 = frame.QI<ICorDebugILFrame2>();

      // When the method is known but this offset has no mapping, the frame is remapped to its old
      // offset, so the instruction pointer keeps its IL position in the new version.
      if (!Session.ActiveStatementsRemappingManager.TryGetNewRemappingData(mvid, token, oldIlOffset, (int )version,
            out var remappingData))
      {
        Logger.Error(
          $"Could not find new IL offset for mvid: {mvid}, token: {token}, threadId: {threadId}, offset: {oldIlOffset}");
        HandleRemapFail(oldIlOffset);
        return;
      }

      // A leaf entry is switched to non-leaf through the manager once it has been used for a
      // remap.
      if (remappingData.IsLeaf)
        Session.ActiveStatementsRemappingManager.TrySetIsNonLeaf(mvid, token, oldIlOffset, (int )version);

      // This is the normal path. For example, if old offset 12 maps to new offset 20,
      // RemapFunction(20) is called and the later IP-change event carries 12 and 20.
      HandleRemapFail(remappingData.NewIlOffset);
      return;

      // Used by both outcomes above. It captures frame, frame2, thread and oldIlOffset from the
      // enclosing method.
      void HandleRemapFail(int newOffset)
      {
        if (frame2 == null)
        {
          Logger.Warn("frame is null");
          return;
        }

        // AssertSucceeded throws on a failed HRESULT. That exception reaches the outer catch
        // before any subscription is made, so no IP change is reported.
        frame2.RemapFunction((uint )newOffset).AssertSucceeded("frame2.RemapFunction((uint) newOffset)");

        var ilFrame = frame.QI<ICorDebugILFrame>();

        if (ilFrame == null) return;

        // The IP change is reported only on the next FunctionRemapComplete signal. AdviseOnce on
        // the eternal lifetime detaches the handler after that first firing.
        OnFunctionRemapCompleteCalled.AdviseOnce(Lifetime.Eternal, _ =>
        {
          var frameArg = new FrameIPChangeArg(thread, ilFrame, oldIlOffset, newOffset);
          FrameIPChanged(frameArg);
        });
      }
    }
    catch (Exception exc)
    {
      Logger.Error(exc, message: "Failed to process OnFunctionRemapOpportunity");
    }
    finally
    {
      // Set in finally so that every exit path, including the early returns and caught exceptions,
      // leaves the process to be continued by HandleEvent.
      e.Continue = true;
    }
  }

  /// <summary>
  /// After a function has been remapped, its body has changed, so breakpoints are rebound in every
  /// module that GetModulesForMvid returns for the same MVID. This lets a module loaded into
  /// several app domains get updated in each.
  /// </summary>
  private void OnFunctionRemapComplete(CorFunctionRemapCompleteEventArgs e)
  {
    CorModuleInfo moduleInfo = AppDomainsManager.GetOrCreateModuleInfo(e.Function.GetModule());

    foreach (var moduleMetadata in AppDomainsInfoUtil.GetModulesForMvid(
               Session.AppDomainsManager, moduleInfo.Mvid))
    {
      Session.BreakpointsManager.RebindBreakpointsForModule(moduleMetadata.Module);
    }

    // Continue is set before the signal fires, so subscribers see it already set and could still
    // change it.
    e.Continue = true;

    OnFunctionRemapCompleteCalled.Fire(e);
  }

  /// <summary>
  /// Runs when the debuggee process is created. It sets NGEN and log options, marks the session as
  /// started, and subscribes to the outside-my-code exception option.
  /// </summary>
  public void OnCreateProcess(CorProcessEventArgs e)
  {
    Logger.Trace(nameof(OnCreateProcess) + " called");

    // This must be turned off or we can't break on our
    // managed assemblies that were NGENed
    if (Session.Options.IgnorePrecompiledAssemblies)
    {
      // With DisableJitOptimizationOnModuleLoad, precompiled code is requested without
      // optimization; otherwise the default flags are used.
      var ngenFlags = Session.Options.DisableJitOptimizationOnModuleLoad
        ? CorDebugJITCompilerFlags.CORDEBUG_JIT_DISABLE_OPTIMIZATION
        : CorDebugJITCompilerFlags.CORDEBUG_JIT_DEFAULT;

      // The HRESULT is checked by hand instead of asserted, so a failure here never stops process
      // startup.
      int hr = e.Process.QueryInterface<ICorDebugProcess2>().SetDesiredNGENCompilerFlags(ngenFlags);

      if (hr == NgenNotSupportedHResult)
      {
        Logger.Trace("The debugger is on the attach operation, SetDesiredNGENCompilerFlags won't do.");
      }
      else
      {
        // Other failures are turned into an exception only so its message can be traced.
        var exception = hr.GetExceptionIfFailed("Unexpected error calling SetDesiredNGENCompilerFlags.");
        if (exception != null) Logger.Trace(exception.Message);
      }
    }

    // Runtime log messages are turned on only in the COM debug kind. They arrive later as
    // LogMessage callbacks and are handled by OnLogMessage.
    if (Session.Options.DebugKind == DebuggerOptions.DebugKind.COM)
      e.Process.EnableLogMessages(1).AssertSucceeded("Could not enable log messages on the process.");

    // Continue is set before Session.OnStarted, so the process is resumed by HandleEvent's finally
    // block even if the steps below throw.
    e.Continue = true;

    Session.OnStarted();
    TrySubscribeOnProcessExceptionsOutsideMyCode();
  }

  /// <summary>
  /// Uses Session.CorProcess rather than the event's process. If that object does not support
  /// ICorDebugProcess8, the method only logs and leaves the runtime's exception callbacks as they
  /// are.
  /// </summary>
  private void TrySubscribeOnProcessExceptionsOutsideMyCode()
  {
    var process8 = Session.CorProcess.QI<ICorDebugProcess8>();
    if (process8 == null)
    {
      Logger.Info($"{nameof(CorDebugProcess)} is not {nameof(ICorDebugProcess8)}, can't customize break on exceptions outside of my code");
      return;
    }

    // The handler stays subscribed for Session.Lifetime and passes each delivered option value to
    // EnableExceptionCallbacksOutsideOfMyCode as an integer flag.
    Session.Options.ProcessExceptionsOutsideMyCode.Advise(Session.Lifetime, breakOnOutsideException =>
    {
      // Failures are caught and logged per value, so a later change of the option is still
      // applied.
      try
      {
        Logger.Info("Set EnableExceptionCallbacksOutsideOfMyCode " + breakOnOutsideException);
        process8.EnableExceptionCallbacksOutsideOfMyCode(breakOnOutsideException.ToInt())
          .AssertSucceeded("process8.EnableExceptionCallbacksOutsideOfMyCode(enabled.ToInt())");
      }
      catch (Exception e)
      {
        Logger.Error(e, $"Failed to {nameof(process8.EnableExceptionCallbacksOutsideOfMyCode)}");
      }
    });
  }

  /// <summary>
  /// The runtime's exit callback carries no exit code, so 0 is reported.
  /// </summary>
  public void OnProcessExit(CorProcessEventArgs e)
  {
    OnProcessExit(0);
  }

  /// <summary>
  /// Both the optional error report and the force-termination flag are passed unchanged into the
  /// TargetExitedEventArgs that the session receives.
  /// </summary>
  internal void OnProcessExit(int exitCode, [CanBeNull] TargetExitedErrorReport errorReport = null,
    bool isForceTerminationRequired = false)
  {
    //this is required to prevent failed assertion for the case of evaluation at termination of debuggee
    Session.SetCanTerminateCorDebug();
    Logger.Info("Target process exited");
    var args = new TargetExitedEventArgs(exitCode, errorReport, isForceTerminationRequired);
    // The session is told about an exit that happens during an evaluation before the target exit
    // event is raised.
    Session.NotifyExitDuringEvalIfNeeded();
    Session.OnTargetEvent(args);
  }

  /// <summary>
  /// CreateAppDomain has already attached to the domain on the callback thread. This handler
  /// registers the domain's info and prints its name and id.
  /// </summary>
  public void OnCreateAppDomain(CorAppDomainEventArgs e)
  {
    var appDomain = e.AppDomain;
    uint id = appDomain.GetID();
    string name = appDomain.GetName();
    AppDomainsManager.GetOrCreateAppDomainInfo(appDomain);

    e.Continue = true;
    Session.OnDebuggerOutput(false, $"Loaded application domain '{name} (id {id})'\n");
  }

  /// <summary>
  /// The domain is removed both from the debugging helper and from the manager. A domain missing
  /// from the manager, such as one that was already unloaded, is only traced.
  /// </summary>
  private void OnAppDomainExit(CorAppDomainEventArgs e)
  {
    var appDomain = e.AppDomain;
    uint id = appDomain.GetID();
    string name = appDomain.GetName();
    Session.DebuggingHelper.RemoveAppDomain(id);
    if (!AppDomainsManager.RemoveAppDomianInfo(appDomain))
    {
      Logger.Trace("Failed to unload app domain {0} (id {1}) because it's not found in map. Possibly already unloaded.",
        name, id);
    }

    e.Continue = true;
    Session.OnDebuggerOutput(false, $"Unloaded application domain '{name} (id {id})'\n");
  }

  /// <summary>
  /// Prints the load to debugger output and creates the assembly info entry in AppDomainsManager.
  /// </summary>
  public void OnAssemblyLoad(CorAssemblyEventArgs e)
  {
    var assembly = e.Assembly;
    string filename = assembly.GetName();
    Session.OnDebuggerOutput(false, "Loaded Assembly '" + filename + "'\n");

    AppDomainsManager.GetOrCreateAssemblyInfo(assembly);
    e.Continue = true;
  }

  /// <summary>
  /// Removes the assembly info through the CorAppDomainsInfoUntil helper, after printing the unload
  /// line.
  /// </summary>
  private void OnAssemblyUnload(CorAssemblyEventArgs e)
  {
    var assembly = e.Assembly;
    string filename = assembly.GetName();
    Session.OnDebuggerOutput(false, "Unloaded Module '" + filename + "'\n");

    CorAppDomainsInfoUntil.RemoveAssemblyInfo(AppDomainsManager, assembly);

    e.Continue = true;
  }

  /// <summary>
  /// Continue is set first, so each early return below still lets HandleEvent resume the process.
  /// Breakpoints are bound only at the end, after symbols, resolvers and Edit and Continue deltas
  /// are in place.
  /// </summary>
  public void OnModuleLoad(CorModuleEventArgs e)
  {
    e.Continue = true;

    var module = e.Module;

    var appDomain = e.AppDomain;
    uint id = appDomain.GetID();
    string applicationDomainName = appDomain.GetName();
    // The parsed module path is used only in output and log text.
    var fsPathModuleName = FileSystemPath.TryParse(module.GetNameSafe());

    // The JIT flags are requested only in the COM debug kind when
    // DisableJitOptimizationOnModuleLoad is set. Failures are only traced, and ZAP modules are
    // recognised by ModuleIsZappedHResult.
    if ((Session.Options.DebugKind == DebuggerOptions.DebugKind.COM) &&
        Session.Options.DisableJitOptimizationOnModuleLoad)
    {
      var hr = module.QueryInterface<ICorDebugModule2>()
        .SetJITCompilerFlags(CorDebugJITCompilerFlags.CORDEBUG_JIT_ENABLE_ENC);
      if (hr.FAILED())
      {
        if (hr == ModuleIsZappedHResult)
        {
          Logger.Trace(
            $"Could not set CORDEBUG_JIT_DISABLE_OPTIMIZATION for the Module {fsPathModuleName.QuoteIfNeeded()} because it's a ZAP module.");
        }
        else
        {
          Logger.Trace(
            $"Unexpected error setting CORDEBUG_JIT_DISABLE_OPTIMIZATION for the Module {fsPathModuleName.QuoteIfNeeded()}. {ExceptionRenderer.RenderException(hr.GetExceptionIfFailed()).Message}");
        }
      }
    }

    Session.OnDebuggerOutput(false,
      $"Loading module {fsPathModuleName} in application domain {id}:{applicationDomainName}\n");

    var symbolsLoaded = false;

    // A non-null Reader on the module info right after this call is taken to mean that symbols
    // were found.
    var moduleInfo = AppDomainsManager.GetOrCreateModuleInfo(module);

    if (moduleInfo.Reader != null)
    {
      Session.OnDebuggerOutput(false,
        $"Symbols for module {fsPathModuleName.QuoteIfNeeded()} loaded\n");
      symbolsLoaded = true;
    }
    else
    {
      Session.OnDebuggerOutput(false,
        $"Pdb file for assembly {fsPathModuleName.FullPath} was not found or failed to read\n");
    }

    // In the COM debug kind, the module's Just My Code status follows symbolsLoaded, so a module
    // without symbols is not treated as user code.
    if ((Session.Options.DebugKind == DebuggerOptions.DebugKind.COM))
    {
      module.SetJustMyCode(symbolsLoaded);
    }

    var metadata = moduleInfo.Metadata;
    var assemblyFromModule = metadata?.MetadataAssembly;
    // Modules without metadata or a metadata assembly skip everything below, including breakpoint
    // binding. OnClassLoad and OnUpdateModuleSymbols also call BindBreakEventsForModule.
    if (assemblyFromModule != null)
    {
      // This is the directory that holds the assembly file. For example, bin\Debug\App.dll gives
      // bin\Debug, which is fed to the heuristic path resolver when that option is on.
      var directoryToUpdateHeuristicResolver = metadata.AssemblyLocation?.Parent;

      if (Session.Options.EnableHeuristicPathResolve &&
          !directoryToUpdateHeuristicResolver.IsNullOrEmpty())
      {
        HeuristicPathResolver.AddDirectory(directoryToUpdateHeuristicResolver);
      }

      // The Razor resolver is added before the assembly name check, so it is created even for
      // modules that return early.
      RazorPathResolverManager.CreateAndAddResolver(metadata);

      // Without an assembly name, the method returns here: no deltas are applied, ModuleLoaded is
      // not raised and no breakpoints are bound.
      if (assemblyFromModule.AssemblyName == null)
      {
        Logger.Trace($"Module {fsPathModuleName} doesn't have metadata or valid assembly name");
        return;
      }

      string failedToApplyMessage;
      // Pending Edit and Continue deltas are applied to the module as it loads. A failure is
      // logged and loading goes on.
      if (!Session.EncDeltaApplier.ApplyDeltasIfNeeded(moduleInfo, out failedToApplyMessage))
        Logger.Error(failedToApplyMessage);

      string assemblyFullName = assemblyFromModule.AssemblyName.FullName;

      if (!string.IsNullOrEmpty(assemblyFullName))
      {
        var assemblyName = new AssemblyName(assemblyFullName);
        // The file path is null when the assembly location is unknown, and ModuleLoadedEventArgs
        // receives it that way.
        string filename = metadata.AssemblyLocation.IsNullOrEmpty() ? null : metadata.AssemblyLocation.FileAccessPath;

        Session.RaiseModuleLoaded(new ModuleLoadedEventArgs(assemblyName, filename, applicationDomainName,
          moduleInfo.Mvid));
      }
      else
      {
        Logger.Warn($"Unable to get assembly full name for {module} module");
      }

      //try to fetch symbols if they are inmemory
      if (module.IsInMemory())
      {
        // The cached info is preferred. Otherwise GetOutputAssemblies().Result blocks the main
        // debugger thread until the task finishes, and a failure leaves outputAssembliesInfo null,
        // so the module's reader is not touched.
        IOutputAssembliesInfo outputAssembliesInfo = myOutputAssembliesProvider.CachedOutputAssembliesInfo;

        if (outputAssembliesInfo is null)
        {
          using (Logger.WhenTrace().StopwatchCookie("GetOutputAssemblies"))
          {
            try
            {
              outputAssembliesInfo = myOutputAssembliesProvider.GetOutputAssemblies().Result;
            }
            catch (Exception ex)
            {
              Logger.Error(ex, "Failed  to get output assemblies");
            }
          }
        }

        if (outputAssembliesInfo != null)
        {
          // The built assembly is matched by assembly name, and its on-disk location is used to
          // read symbols for the in-memory module.
          var assemblyInfo = outputAssembliesInfo.TryOutputAssemblyInfo(assemblyFromModule.AssemblyName);

          var outputAssemblyLocation = assemblyInfo?.AssemblyLocation;

          if (!outputAssemblyLocation.IsNullOrEmpty())
          {
            // This replaces any earlier Reader. A null result from the factory also clears it, and
            // the reader is tied to the module's lifetime.
            moduleInfo.Reader = Session.SymbolReaderFactory.CreateManagedSymbolReaderForAssembly(moduleInfo.Lifetime,
              outputAssemblyLocation, Session.SymbolsKind, moduleInfo,
              Session.PathResolutionManager, Session.FileExistenceCache)?.Reader;
          }
        }
      }

      // Binding happens after the reader is final, so breakpoints can resolve against in-memory
      // symbols as well.
      BreakpointsManager.BindBreakEventsForModule(module);
    }
  }

  // Event was triggered if BindBreakEventsForModule was not success before and update symbols was called
  private void OnUpdateModuleSymbols(CorUpdateModuleSymbolsEventArgs e)
  {
    // Continue is set first. Any exception below is caught and logged, so the process is still
    // resumed.
    e.Continue = true;

    // Other callback types return here without reading the symbol stream.
    if (e.CallbackType != ManagedCallbackType.ManagedCallbackType_OnLoadModule &&
        e.CallbackType != ManagedCallbackType.ManagedCallbackType_OnUpdateModuleSymbols)
      return;

    try
    {
      // The whole symbol stream is copied into a byte array before the reader is created from it.
      byte[] array = e.Stream.ToByteArray();

      var metadataModuleMetadata = AppDomainsManager.GetOrCreateModuleInfo(e.Module).Metadata;
      if (metadataModuleMetadata != null)
        RazorPathResolverManager.CreateAndAddResolver(metadataModuleMetadata);

      var corDebugModule = e.Module;
      var moduleMetadata = AppDomainsManager.GetOrCreateModuleInfo(corDebugModule);

      // The reader is built as Pdb and tied to the module's lifetime. A null result is still
      // stored below, which clears any earlier reader.
      var moduleReader =
        Session.SymbolReaderFactory.CreateManagedSymbolReader(moduleMetadata.Lifetime, array,
            DebugSymbolsKind.Pdb, moduleMetadata,
            Session.PathResolutionManager)
          ?.Reader;

      var moduleName = corDebugModule.GetNameSafe();

      if (moduleReader == null)
        Logger.Trace($"Could not create reader for module {moduleName}");
      else
      {
        // The document URLs from the new symbols are added to the heuristic path resolver, so
        // their source paths can be matched.
        if (Session.Options.EnableHeuristicPathResolve)
          HeuristicPathResolver.AddDocumentInfos(
            moduleReader.GetDocuments().SelectNotNull((IManagedSymbolDocument x) => x.Url));
      }

      moduleMetadata.Reader = moduleReader;

      //It is needed to push code in memory - just my code problem
      corDebugModule.SetJustMyCode(true);

      Logger.Trace($"The reader is successfully created for module: {moduleName}");

      // Bound again now that the module has a reader built from the pushed symbols.
      BreakpointsManager.BindBreakEventsForModule(corDebugModule);
    }
    catch (Exception exc)
    {
      Logger.Error(exc, message: "Failed to process OnUpdateModuleSymbols");
    }
  }

  /// <summary>
  /// If either the app domain or the module is not found, the method traces and returns without
  /// removing anything. Otherwise it raises ModuleUnloaded with the same args type used for
  /// loading, and then removes the module info.
  /// </summary>
  private void OnModuleUnload(CorModuleEventArgs e)
  {
    ICorDebugModule corDebugModule = e.Module;
    var corDebugAppDomain = e.AppDomain;
    uint appDomainId = corDebugAppDomain.GetID();
    string applicationDomainName = corDebugAppDomain.GetName();
    var moduleName = FileSystemPath.TryParse(corDebugModule.GetNameSafe());

    // Looked up with TryGet, unlike the load path, so unloading never creates a new entry.
    var appDomainInfo = AppDomainsManager.TryGetAppDomainInfo(e.AppDomain);
    if (appDomainInfo == null)
    {
      Logger.Trace(
        $"Failed unload module {moduleName} for app domain {applicationDomainName} (id {appDomainId}) because app domain was not found or already unloaded\n");
      return;
    }

    var moduleInfo = appDomainInfo.TryGetModuleInfo(e.Module);

    if (moduleInfo == null)
    {
      Logger.Trace($"Failed unload module {moduleName} for app domain {applicationDomainName} (id {appDomainId}) because the module was not found or already unloaded\n");
      return;
    }

    var moduleMetadata = moduleInfo.Metadata;
    
    var moduleAssembly = moduleInfo.Metadata?.MetadataAssembly;

    // ModuleUnloaded is raised only for modules whose metadata has an assembly with a name. The
    // module info is removed in either case.
    if (moduleMetadata != null && moduleAssembly != null)
    {
      if (moduleAssembly.AssemblyName == null)
      {
        Logger.Trace($"Module {moduleName} doesn't have metadata or valid assembly name");
      }
      else
      {
        var assemblyName = new AssemblyName(moduleAssembly.AssemblyName.FullName);

        string assemblyPath =
          moduleMetadata.AssemblyLocation.IsNullOrEmpty() ? null : moduleMetadata.AssemblyLocation.FileAccessPath;
        
        Session.RaiseModuleUnloaded(new ModuleLoadedEventArgs(assemblyName, assemblyPath, applicationDomainName,
          moduleInfo.Mvid));
      }
    }

    // Removal comes after the unload event, so the module info is still available while the event
    // is raised.
    CorAppDomainsInfoUntil.RemoveModuleInfo(appDomainInfo, corDebugModule);
  }

  /// <summary>
  /// Data breakpoints are told about the thread before output is written and before subscribers are
  /// notified.
  /// </summary>
  public void OnCreateThread(CorThreadEventArgs e)
  {
    // A missing thread throws here, before any output or signal.
    var corDebugThread = e.Thread ?? throw new ArgumentException("CorThreadEventArgs should contain information about thread");
    corDebugThread.GetID(out var threadId).AssertSucceeded("Could not get the ID of a Thread.");
    CorDataBreakpoints.OnThreadCreated(corDebugThread);
    Session.OnDebuggerOutput(false, $"Started Thread {threadId}\n");
    myOnThreadCreated.Fire(e);
  }

  /// <summary>
  /// The thread id is read only for the output line. A missing thread throws before the signal
  /// fires.
  /// </summary>
  private void OnThreadExit(CorThreadEventArgs e)
  {
    int threadId;
    (e.Thread ?? throw new ArgumentException("CorThreadEventArgs should contain information about thread")).GetID(out threadId)
      .AssertSucceeded("Could not get the ID of a Thread.");
    Session.OnDebuggerOutput(false, $"Exited Thread {threadId}\n");
    
    myOnThreadExited.Fire(e);
  }

  /// <summary>
  /// Continue is set before the try block, so a failure here still resumes the process.
  /// </summary>
  private void OnCustomNotification(CorCustomNotificationEventArg e)
  {
    e.Continue = true;
    try
    {
      var thread = e.Thread ?? throw new ArgumentException("CorCustomNotificationEventArg should contain information about thread");
      if (thread.GetCurrentCustomDebuggerNotification() == null) return;

      // The notification is forwarded only while the session is stopped inside an evaluation, for
      // example IsRunning false and IsEvaluating true. Any other state ignores it.
      if (Session.IsRunning || !Session.IsEvaluating) return;

      Session.CrossThreadDependencyNotified.Fire(CorThread.Create(thread));
    }
    catch (Exception exc)
    {
      Logger.Error(exc, message: "Failed to process CustomDebuggerNotification event");
    }
  }

  /// <summary>
  /// Continue is set to false, so this callback never resumes the process. Termination is queued as
  /// a separate main-thread task with the HRESULT and its message as the error report.
  /// </summary>
  private void OnDebuggerError(CorDebuggerErrorEventArgs e)
  {
    e.Continue = false;
    string message = HResultHelpers.GetFullMessageForHr((HResults) e.HResult);
    Logger.Warn($"Debugger Error: {message}\n");
    Session.QueuedTasks.QueueRuntimeEventToMainThread("Force termination", () => { Session.TerminateOnUnrecoverableError(new TargetExitedErrorReport(e.HResult, message)); });
  }

  /// <summary>
  /// Has no body, so only HandleEvent's continue logic applies to this event.
  /// </summary>
  private void OnNameChange(CorThreadEventArgs e)
  {
  }

  /// <summary>
  /// The debuggee timestamp is incremented before any sink is called. Each sink runs in its own try
  /// block, so one that throws does not keep the others from being notified.
  /// </summary>
  private void OnEvalComplete(CorEvalEventArgs e)
  {
    Session.IncrementDebuggeeTimestamp();

    var sinks = Session.GetSinks();
    foreach (var callbacks in sinks)
    {
      try
      {
        callbacks.OnComplete(this, e);
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
      }
    }

    // Continue is false after an evaluation finishes, so the process stays stopped.
    e.Continue = false;
  }

  /// <summary>
  /// Mirrors OnEvalComplete: the timestamp is bumped, each sink's OnException is isolated, and the
  /// process stays stopped.
  /// </summary>
  private void OnEvalException(CorEvalEventArgs e)
  {
    Session.IncrementDebuggeeTimestamp();
    var sinks = Session.GetSinks();
    foreach (var callbacks in sinks)
    {
      try
      {
        callbacks.OnException(this, e);
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
      }
    }

    e.Continue = false;
  }

  /// <summary>
  /// Passes the level, switch name and message on to the session, then continues.
  /// </summary>
  private void OnLogMessage(CorLogMessageEventArgs e)
  {
    Session.OnTargetDebug(e.Level, e.LogSwitchName, e.Message);

    e.Continue = true;
  }

  /// <summary>
  /// Does not set Continue, so whether HandleEvent resumes the process depends on the value the
  /// args already hold.
  /// </summary>
  private void OnClassLoad(CorClassEventArgs args)
  {
    var module = ICorDebugClassEx.GetModule(args.Class);
    var moduleName = ICorDebugModuleEx.GetNameSafe(module);
    Logger.Trace($"Class load event received for module {moduleName}. Resetting it's metadata.");

    // TryGet is used, so a module without info is not created here; InvalidateModuleMetadata is
    // skipped for it, but its breakpoints are still bound.
    var moduleInfo = AppDomainsManager.TryGetModuleInfo(module);

    //Module load events maybe called too late, so we should double check if metadata was initialized
    moduleInfo?.InvalidateModuleMetadata();
    BreakpointsManager.BindBreakEventsForModule(module);
  }

  /// <summary>
  /// Breakpoint handling runs in a fixed order: the evaluation filter, then early handlers, then
  /// the queued-callback check, then regular handlers, then the breakpoint manager's own continue
  /// decision, and finally the stop.
  /// </summary>
  private void OnBreakpoint(CorBreakpointEventArgs e)
  {
    if (Session.IsEvaluating && !Session.NeedStopOnBreakpoint)
    {
      // It is possible for breakpoints to be triggered when a function is being evaluated
      // on an other thread because that thread is paused only when certain locks are not held.
      // (We don't want to deadlock with the evaluated function)
      // However these breakpoints need to be expired silently.
      Logger.Warn("Breakpoint is triggered on evaluation under lock, continue.");
      Logger.Warn($"Current evaluations: [{string.Join(", ", Session.EvaluationInfos.Select((info) => info.EvalDescription))}]");
      e.Continue = true;
      return;
    }

    // Continue is cleared here. Each path below that should let the process run sets it back to
    // true.
    e.Continue = false;
    CorThread thread = CorThread.Create(e.Thread) ?? throw new ArgumentException("CorBreakpointEventArgs should contain information about thread");
    Logger.Trace($"Breakpoint is triggered on thread {thread.ThreadId}");

    // This reset runs before any handler sees the hit.
    Session.ResetTimeStampHandlesAndThreads();

    var process = thread.Thread.GetProcess();

    // An early handler that returns true ends processing with Continue still false, so the process
    // stays stopped unless that handler resumes it itself.
    foreach (var earlyBreakpointHandler in EarlyBreakpointHandlers)
    {
      if(earlyBreakpointHandler.TryHandleBreakpoint(thread, e.Breakpoint))
      {
        Logger.Trace($"Breakpoint is handled by {earlyBreakpointHandler}, continue.");
        return;
      }
    }

    // Early handlers run before this check. If the runtime still has callbacks queued for this
    // thread, the hit is skipped and the process is continued.
    if (process.HasQueuedCallbacks(thread.Thread))
    {
      e.Continue = true;
      return;
    }

    // A regular handler that returns true also ends processing with Continue false.
    foreach (var breakpointHandler in BreakpointHandlers)
    {
      if (breakpointHandler.TryHandleBreakpoint(thread, e.Breakpoint))
      {
        Logger.Trace($"Breakpoint is handled by {breakpointHandler}, continue.");
        return;
      }
    }

    // This is null for breakpoints that the manager did not create. Those hits continue.
    var breakpoint = BreakpointsManager.GetBreakpoint(e.Breakpoint);

    try
    {
      // If ShouldContinueOnBreakpoint throws, the exception is logged and the code goes on to stop
      // at the breakpoint.
      if (breakpoint == null || BreakpointsManager.ShouldContinueOnBreakpoint(thread, e.Breakpoint))
      {
        e.Continue = true;
        return;
      }
    }
    catch (Exception exception)
    {
      Logger.Error(exception, message: nameof(BreakpointsManager.ShouldContinueOnBreakpoint) + "() has thrown an exception");
    }

    // When a breakpoint must stop during an evaluation, OnBreakOnEvaluation is signalled before
    // the stop is reported.
    if (Session.NeedStopOnBreakpoint)
    {
      Session.OnBreakOnEvaluation.Fire();
    }

    // All steppers are deactivated and the hit thread becomes the active thread before the target
    // event is built.
    Stepper.DeactivateAll();
    ThreadsManager.SetActiveThread(thread);
    // Reaching this line with a known breakpoint reports TargetHitBreakpoint, with BreakEvent set
    // to the manager's breakpoint.
    var args = new TargetEventArgs(breakpoint == null ? TargetEventType.TargetInterrupted : TargetEventType.TargetHitBreakpoint)
    {
      Process = Session.GetProcessInfo(),
      Thread = ThreadsManager.GetThread(thread),
      BreakEvent = breakpoint
    };

    Session.OnTargetEvent(args);
  }

  /// <summary>
  /// During an evaluation, step completions are skipped unless NeedStopOnBreakpoint is set. If
  /// Stepper.HandleStepComplete returns true, the stepper has dealt with the event, nothing is
  /// reported and Continue stays false.
  /// </summary>
  private void OnStepComplete(CorStepCompleteEventArgs e)
  {
    if (Session.IsEvaluating && !Session.NeedStopOnBreakpoint)
    {
      e.Continue = true;
      return;
    }

    e.Continue = false;
    CorThread thread = CorThread.Create(e.Thread) ?? throw new ArgumentException("CorStepCompleteEventArgs should contain information about thread");
    // The after-step state is built from the session, the thread, the runtime stepper and the step
    // reason, and the stepper uses it to decide whether it has handled this completion.
    if (Stepper.HandleStepComplete(thread, CorAfterStepState.CreateState(Session, thread, e.Stepper, e.StepReason)))
      return;

    Session.ResetTimeStampHandlesAndThreads();
    ThreadsManager.SetActiveThread(thread);
    TargetEventArgs args =
      new TargetEventArgs(TargetEventType.TargetStopped)
      {
        Process = Session.GetProcessInfo(),
        Thread = ThreadsManager.GetThread(thread)
      };
    Session.OnTargetEvent(args);
  }

  /// <summary>
  /// Reports an interrupt on the break thread. On Windows, a break that lands in Debugger.Launch
  /// becomes a step out instead of a reported stop.
  /// </summary>
  public void OnBreak(CorThreadEventArgs e)
  {
    // During an evaluation, a break either signals OnBreakOnEvaluation and goes on to stop, or is
    // skipped with Continue set when no stop is wanted.
    if (Session.IsEvaluating)
    {
      if (Session.NeedStopOnBreakpoint)
      {
        Session.OnBreakOnEvaluation.Fire();
      }
      else
      {
        e.Continue = true;
        return;
      }
    }

    Session.ResetTimeStampHandlesAndThreads();

    e.Continue = false;
    var corThread = e.Thread ?? throw new ArgumentException("CorThreadEventArgs should contain information about thread");
    var thread = CorThread.Create(corThread);
    ThreadsManager.SetActiveThread(thread);
    // The active thread has already been set when this check runs. A stop inside Debugger.Launch
    // is passed to Session.StepOut, and Continue stays false.
    if (PlatformUtil.IsRunningUnderWindows)
    {
      var frame = corThread.TryGetActiveFrame();
      if (frame != null && FrameUtil.IsDebuggerLaunch(frame, Session))
      {
        Logger.Info("Stopped on Debugger.Launch. Do Step Out");
        Session.StepOut();
        return;
      }
    }

    TargetEventArgs args =
      new TargetEventArgs(TargetEventType.TargetInterrupted)
      {
        Process = Session.GetProcessInfo(),
        Thread = ThreadsManager.GetThread(thread)
      };
    Session.OnTargetEvent(args);
  }

  public void FrameIPChanged(FrameIPChangeArg arg) => myOnFrameIpChanged.Fire(arg);

  /// <summary>
  /// Handles a core debugger runtime event on the main debugger thread.
  /// If the event's thread is suspended or already has postponed events, the event is postponed.
  /// Failures caused by a terminated process or an exited session are logged and swallowed;
  /// the process is continued in "finally" when necessary, and the callback type is traced before and after processing.
  /// </summary>
  private void HandleEvent<TArgs>(Action<TArgs> action, TArgs args) where TArgs : CorEventArgs
  {
    Logger.Trace($"Callback {args.CallbackType} received");
    
    try
    {
      // A negative ThreadId means the event has no thread. Such events are never postponed.
      int threadId = args.ThreadId;
      if (threadId >= 0)
      {
        // Once a thread has postponed events, its later events are postponed too, which keeps them
        // in order. For example, a breakpoint on suspended thread 7 is postponed, and a later step
        // completion on thread 7 waits behind it even if the thread has been resumed by then.
        if (ThreadsManager.IsThreadSuspended((uint) threadId) || HasPostponedEvents((uint) threadId))
        {
          PostponeTask(action, args, (uint) threadId, PostponedTaskPriority.Normal, CouldBeBreakEvent(args.CallbackType));
          // Continue is set so the finally block resumes the process while the event waits in the
          // queue.
          args.Continue = true;
          return;
        }
      }

      action(args);
    }
    catch (COMException ex) when (ex.HResult == ProcessTerminatedHResult)
    {
      Logger.Trace($"Failed to process runtime event: {args.CallbackType}, because process is terminated");
    }
    catch (Exception ex) when (Session.HasExited)
    {
      Logger.Warn(ex, ExceptionOrigin.ExternalSymbol, $"Failed to process runtime event: {args.CallbackType}. But session is terminated");
    }
    finally
    {
      // This runs even when an exception is not matched by the filters above; the process is
      // continued and then the exception propagates.
      ContinueIfNecessary(args);
      
      if (Logger.IsTraceEnabled())
        Logger.Trace($"Process Callback {args.CallbackType} finished");
    }
  }

  /// <summary>
  /// Returns true for callbacks that may stop the process. InterceptContinue does not replay these
  /// while the session is not running. Any value not listed throws ArgumentOutOfRangeException, so
  /// a postponed callback type must appear in this switch.
  /// </summary>
  private static bool CouldBeBreakEvent(ManagedCallbackType callbackType)
  {
    switch (callbackType)
    {
      case ManagedCallbackType.ManagedCallbackType_OnBreakpoint: return true;
      case ManagedCallbackType.ManagedCallbackType_OnAfterGarbageCollection: return false;
      case ManagedCallbackType.ManagedCallbackType_OnAppDomainExit: return false;
      case ManagedCallbackType.ManagedCallbackType_OnBeforeGarbageCollection: return false;
      case ManagedCallbackType.ManagedCallbackType_OnBreak: return true;
      case ManagedCallbackType.ManagedCallbackType_OnBreakpointSetError: return false;
      case ManagedCallbackType.ManagedCallbackType_OnControlCTrap: return false;
      case ManagedCallbackType.ManagedCallbackType_OnCreateAppDomain: return false;
      case ManagedCallbackType.ManagedCallbackType_OnCreateProcess: return false;
      case ManagedCallbackType.ManagedCallbackType_OnCreateThread: return false;
      case ManagedCallbackType.ManagedCallbackType_OnDataBreakpoint: return false;
      case ManagedCallbackType.ManagedCallbackType_OnDebuggerError: return false;
      case ManagedCallbackType.ManagedCallbackType_OnEval: return false;
      case ManagedCallbackType.ManagedCallbackType_OnEvalComplete: return false;
      case ManagedCallbackType.ManagedCallbackType_OnEvalException: return false;
      case ManagedCallbackType.ManagedCallbackType_OnException: return true;
      case ManagedCallbackType.ManagedCallbackType_OnException2: return true;
      case ManagedCallbackType.ManagedCallbackType_OnExitProcess: return false;
      case ManagedCallbackType.ManagedCallbackType_OnExitThread: return false;
      case ManagedCallbackType.ManagedCallbackType_OnFunctionRemapComplete: return false;
      case ManagedCallbackType.ManagedCallbackType_OnFunctionRemapOpportunity: return false;
      case ManagedCallbackType.ManagedCallbackType_OnLoadAssembly: return false;
      case ManagedCallbackType.ManagedCallbackType_OnLoadClass: return false;
      case ManagedCallbackType.ManagedCallbackType_OnLoadModule: return false;
      case ManagedCallbackType.ManagedCallbackType_OnLogMessage: return false;
      case ManagedCallbackType.ManagedCallbackType_OnLogSwitch: return false;
      case ManagedCallbackType.ManagedCallbackType_OnMDANotification: return false;
      case ManagedCallbackType.ManagedCallbackType_OnNameChange: return false;
      case ManagedCallbackType.ManagedCallbackType_OnStepComplete: return true;
      case ManagedCallbackType.ManagedCallbackType_OnUnloadAssembly: return false;
      case ManagedCallbackType.ManagedCallbackType_OnUnloadClass: return false;
      case ManagedCallbackType.ManagedCallbackType_OnUnloadModule: return false;
      case ManagedCallbackType.ManagedCallbackType_OnUpdateModuleSymbols: return false;
      case ManagedCallbackType.ManagedCallbackType_OnExceptionUnwind2: return true;
      case ManagedCallbackType.ManagedCallbackType_OnCustomNotification: return true;
      // Reached for a callback type missing from the switch, which makes HandleEvent throw when it
      // tries to postpone such an event.
      default:
        throw new ArgumentOutOfRangeException(nameof(callbackType), callbackType, null);
    }
  }
  
  /// <summary>
  /// The process is resumed only in the COM debug kind, and only when the args' Continue flag is
  /// set.
  /// </summary>
  private void ContinueIfNecessary<TArgs>(TArgs args) where TArgs : CorEventArgs
  {
    if (ShouldContinue(args)) Session.ThreadsManager.ContinueWithTimeStamp();
  }
  
  // Is used only for corDebug callbacks
  // should not be used for custom most controller runtime events
  public void PostponeTask<TArgs>(Action<TArgs> action, TArgs args, uint threadId, PostponedTaskPriority priority, bool isStopTaskPossibly)
    where TArgs : CorEventArgs
  {
    // The callback type's name becomes the task name used in the postponed-task log lines.
    var eventName = args.CallbackType.ToString();
    Logger.Info($"Received event '{eventName}', but thread {threadId} is suspended, postpone this event");
    
    var task = new PostponedTask(eventName, threadId, () =>
    {
      // Continue is reset to true before the replay, so a handler that does nothing leaves the
      // process free to run.
      args.Continue = true;
      // The thread is looked up again by id in the live thread list, ignoring snapshots. It is
      // null when no such thread exists any more.
      args.Thread = ThreadsManager.GetThreadsIgnoreSnapshots().FirstOrDefault(thread => thread.Id == args.ThreadId)?.Thread?.Thread;
      action(args);
      // The task returns true when the handler cleared Continue, which is how InterceptContinue
      // learns that the process must stay stopped.
      return !args.Continue;
    }, priority, isStopTaskPossibly);
    
    // The task goes into both the ordered list and the per-thread index, which must be kept in
    // step with each other.
    myPostponedTasks.Add(task);
    AddThreadToPostponedTasksTracking(task);
  }
  
  /// <summary>
  /// Creates the thread's list the first time a task is postponed for that thread.
  /// </summary>
  private void AddThreadToPostponedTasksTracking(PostponedTask task)
  {
    if (!myPostponedTasksTracking.TryGetValue(task.ThreadId, out var postponedTasks))
    {
      postponedTasks = new List<PostponedTask>();
      myPostponedTasksTracking[task.ThreadId] = postponedTasks;
    }
      
    postponedTasks.Add(task);
      
  }

  /// <summary>
  /// Low-priority tasks are not counted, so they never force later events of the same thread to be
  /// postponed. A warning is logged whenever the result is true.
  /// </summary>
  private bool HasPostponedEvents(uint threadId)
  {
    myPostponedTasksTracking.TryGetValue(threadId, out var postponedTasks);

    var result = postponedTasks?.Any(task => task.Priority != PostponedTaskPriority.Low) ?? false;

    if(result)
      Logger.Warn($"Thread {threadId} is already added to postponed events");

    return result;
  }

  /// <summary>
  /// A thread without an index entry is ignored.
  /// </summary>
  private void RemoveThreadFromPostponedTasksTracking(PostponedTask task)
  {
    myPostponedTasksTracking.TryGetValue(task.ThreadId, out var postponedTasks);

    if (postponedTasks == null) return;

    // When this is the thread's last task, the whole entry is dropped. The local list is still
    // removed from afterwards, which is harmless.
    if (postponedTasks.Count == 1)
      myPostponedTasksTracking.Remove(task.ThreadId);

    postponedTasks.Remove(task);
  }

  /// <summary>
  /// Returns S_OK to the runtime right away. The handler runs later on the main debugger thread
  /// through HandleEvent, and the callback type's name is used as the queued task's name.
  /// </summary>
  internal int QueueRuntimeTask<TArg>(Action<TArg> action, TArg arg) where TArg : CorEventArgs
  {
    var methodName = arg.CallbackType.ToString();
    
    Session.QueuedTasks.QueueRuntimeEventToMainThread(methodName, () => HandleEvent(action, arg));
    return (int) HResults.S_OK;
  }
  
  
  /// <summary>
  /// Used for callbacks that have no handler. When no continue is needed, nothing is queued.
  /// Otherwise a task that only resumes the process is queued, with the same error filters as
  /// HandleEvent, and that task is never postponed.
  /// </summary>
  private int QueueContinueIfNecessary<TArg>(TArg args) where TArg : CorEventArgs
  {
    if (!ShouldContinue(args))
    {
      Logger.Trace($"{args.CallbackType} is unhandled event, we shouldn't do process continue, so skip it");
      return (int) HResults.S_OK;
    }

    var methodName = args.CallbackType.ToString();
    Session.QueuedTasks.QueueRuntimeEventToMainThread(methodName, () =>
    {
      Logger.WhenTrace()
        ?.Log($"Callback {args.CallbackType} received, it's unhandled event, execute process continue");

      try
      {
        ContinueIfNecessary(args);
      }
      catch (COMException ex) when (ex.HResult == ProcessTerminatedHResult)
      {
        Logger.Trace($"Failed to process runtime event: {args.CallbackType}, because process is terminated");
      }
      catch (Exception ex) when (Session.HasExited)
      {
        Logger.Warn(ex, ExceptionOrigin.ExternalSymbol, $"Failed to process runtime event: {args.CallbackType}. But session is terminated");
      }
      finally
      {
        Logger.WhenTrace()
          ?.Log($"Process Callback {args.CallbackType} finished");
      }
    });
    return (int) HResults.S_OK;
  }

  /// <summary>
  /// Both conditions must hold: in any debug kind other than COM, no event ever resumes the process
  /// through this class.
  /// </summary>
  private bool ShouldContinue<TArg>(TArg args) where TArg : CorEventArgs => Session.Options.DebugKind == DebuggerOptions.DebugKind.COM && args.Continue;

  /// <summary>
  /// The callback methods from here on are invoked by the runtime. Most of them only build args and
  /// queue work, returning S_OK without waiting for the handler.
  /// </summary>
  public int CustomNotification(ICorDebugThread pThread, ICorDebugAppDomain pAppDomain)
  {
    var args = new CorCustomNotificationEventArg(pAppDomain, pThread);
    return QueueRuntimeTask(OnCustomNotification, args);
  }
  public int Breakpoint(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint)
  {
    var args = new CorBreakpointEventArgs(appDomain, thread, breakpoint, ManagedCallbackType.ManagedCallbackType_OnBreakpoint);
    return QueueRuntimeTask(OnBreakpoint, args);
  }
  public int StepComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugStepper stepper, CorDebugStepReason stepReason)
  {
    var args = new CorStepCompleteEventArgs(appDomain, thread, stepper, stepReason, ManagedCallbackType.ManagedCallbackType_OnStepComplete);
    return QueueRuntimeTask(OnStepComplete, args);
  }
  public int Break(ICorDebugAppDomain appDomain, ICorDebugThread thread)
  {
    var args = new CorThreadEventArgs(appDomain, thread, ManagedCallbackType.ManagedCallbackType_OnBreak);
    return QueueRuntimeTask(OnBreak, args);
  }
  public int EvalComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval)
  {
    var args = new CorEvalEventArgs(appDomain, thread, eval, ManagedCallbackType.ManagedCallbackType_OnEvalComplete);
    return QueueRuntimeTask(OnEvalComplete, args);
  }
  public int EvalException(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval)
  {
    var args = new CorEvalEventArgs(appDomain, thread, eval, ManagedCallbackType.ManagedCallbackType_OnEvalException);
    return QueueRuntimeTask(OnEvalException, args);
  }
  public int CreateProcessW(ICorDebugProcess process)
  {
    var args = new CorProcessEventArgs(process, ManagedCallbackType.ManagedCallbackType_OnCreateProcess);
    return QueueRuntimeTask(OnCreateProcess, args);
  }
  public int ExitProcess(ICorDebugProcess process)
  {
    // The args start with Continue false, so the exit is not followed by a continue unless the
    // handler changes it.
    var args = new CorProcessEventArgs(process, ManagedCallbackType.ManagedCallbackType_OnExitProcess){Continue = false};
    return QueueRuntimeTask(OnProcessExit, args);
  }
  public int CreateThread(ICorDebugAppDomain appDomain, ICorDebugThread thread)
  {
    var args = new CorThreadEventArgs(appDomain, thread, ManagedCallbackType.ManagedCallbackType_OnCreateThread);
    return QueueRuntimeTask(OnCreateThread, args);
  }
  public int ExitThread(ICorDebugAppDomain appDomain, ICorDebugThread thread)
  {
    var args = new CorThreadEventArgs(appDomain, thread, ManagedCallbackType.ManagedCallbackType_OnExitThread);
    return QueueRuntimeTask(OnThreadExit, args);
  }
  public int LoadModule(ICorDebugAppDomain appDomain, ICorDebugModule managedModule)
  {
    var args = new CorModuleEventArgs(appDomain, managedModule, ManagedCallbackType.ManagedCallbackType_OnLoadModule);
    return QueueRuntimeTask(OnModuleLoad, args);
  }
  public int UnloadModule(ICorDebugAppDomain appDomain, ICorDebugModule managedModule)
  {
    var args = new CorModuleEventArgs(appDomain, managedModule, ManagedCallbackType.ManagedCallbackType_OnUnloadModule);
    return QueueRuntimeTask(OnModuleUnload, args);
  }
  public int LoadClass(ICorDebugAppDomain appDomain, ICorDebugClass c)
  {
    var args = new CorClassEventArgs(appDomain, c, ManagedCallbackType.ManagedCallbackType_OnLoadClass);
    return QueueRuntimeTask(OnClassLoad, args);
  }
  public int DebuggerError(ICorDebugProcess process, int errorHr, int errorCode)
  {
    var args = new CorDebuggerErrorEventArgs(process, errorHr, errorCode, ManagedCallbackType.ManagedCallbackType_OnDebuggerError);
    return QueueRuntimeTask(OnDebuggerError, args);
  }
  public int LogMessage(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, string pLogSwitchName, string message)
  {
    var args = new CorLogMessageEventArgs(appDomain, thread, level, pLogSwitchName, message, ManagedCallbackType.ManagedCallbackType_OnLogMessage);
    return QueueRuntimeTask(OnLogMessage, args);
  }
  public int CreateAppDomain(ICorDebugProcess process, ICorDebugAppDomain appDomain)
  {
    var args = new CorAppDomainEventArgs(process, appDomain, ManagedCallbackType.ManagedCallbackType_OnCreateAppDomain);
    // Attach is called on the callback thread before queueing, so it happens even if the handling
    // itself is postponed. A failure throws out of this callback.
    appDomain.Attach().AssertSucceeded("e.AppDomain.Attach()");
    return QueueRuntimeTask(OnCreateAppDomain, args);
  }
  public int ExitAppDomain(ICorDebugProcess process, ICorDebugAppDomain appDomain)
  {
    var args = new CorAppDomainEventArgs(process, appDomain, ManagedCallbackType.ManagedCallbackType_OnAppDomainExit);
    return QueueRuntimeTask(OnAppDomainExit, args);
  }
  public int LoadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly)
  {
    var args = new CorAssemblyEventArgs(appDomain, assembly, ManagedCallbackType.ManagedCallbackType_OnLoadAssembly);
    return QueueRuntimeTask(OnAssemblyLoad, args);
  }
  public int UnloadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly)
  {
    var args = new CorAssemblyEventArgs(appDomain, assembly, ManagedCallbackType.ManagedCallbackType_OnUnloadAssembly);
    return QueueRuntimeTask(OnAssemblyUnload, args);
  }
  public int NameChange(ICorDebugAppDomain appDomain, ICorDebugThread thread)
  {
    var args = new CorThreadEventArgs(appDomain, thread, ManagedCallbackType.ManagedCallbackType_OnNameChange);
    return QueueRuntimeTask(OnNameChange, args);
  }
  public int UpdateModuleSymbols(ICorDebugAppDomain appDomain, ICorDebugModule managedModule, SharpGen.Runtime.Win32.IStream stream)
  {
    var args = new CorUpdateModuleSymbolsEventArgs(appDomain, managedModule, stream, ManagedCallbackType.ManagedCallbackType_OnUpdateModuleSymbols);
    return QueueRuntimeTask(OnUpdateModuleSymbols, args);
  }
  public int FunctionRemapOpportunity(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction oldFunction, ICorDebugFunction newFunction, uint oldILoffset)
  {
    var args = new CorFunctionRemapOpportunityEventArgs(appDomain, thread, oldFunction, newFunction, (int) oldILoffset, ManagedCallbackType.ManagedCallbackType_OnFunctionRemapOpportunity);
    return QueueRuntimeTask(OnFunctionRemapOpportunity, args);
  }
  
  /// <summary>
  /// This exception callback goes to CorExceptionEventsProcessor.OnException2, through the usual
  /// queue.
  /// </summary>
  public int Exception(ICorDebugAppDomain ad, ICorDebugThread thread, ICorDebugFrame frame, uint offset, CorDebugExceptionCallbackType eventType, int flags)
  {
    var args = new CorException2EventArgs(ad, thread, frame, (int)offset, eventType, flags, ManagedCallbackType.ManagedCallbackType_OnException2);
    return QueueRuntimeTask(CorExceptionEventsProcessor.OnException2, args);
  }
  public int ExceptionUnwind(ICorDebugAppDomain appDomain, ICorDebugThread thread, CorDebugExceptionUnwindCallbackType eventType, int flags)
  {
    var args = new CorExceptionUnwind2EventArgs(appDomain, thread, eventType, flags, ManagedCallbackType.ManagedCallbackType_OnExceptionUnwind2);
    // The handler is the signal's Fire method, so subscribers to OnExceptionUnwind2 run on the
    // main debugger thread.
    return QueueRuntimeTask(myOnExceptionUnwind2.Fire, args);
  }
  public int FunctionRemapComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugFunction managedFunction)
  {
    var args = new CorFunctionRemapCompleteEventArgs(appDomain, thread, managedFunction, ManagedCallbackType.ManagedCallbackType_OnFunctionRemapComplete);
    return QueueRuntimeTask(OnFunctionRemapComplete, args);
  }

  public int AfterGarbageCollection(ICorDebugProcess processRef)
  {
    var args = new CorProcessEventArgs(processRef);
    // Data breakpoints are refreshed after a garbage collection, queued like other events.
    return QueueRuntimeTask(_ => CorDataBreakpoints.OnAfterGarbageCollection(), args);
  }
  public int DataBreakpoint(ICorDebugProcess processRef, ICorDebugThread threadRef, IntPtr contextRef, uint contextSize)
  {
    // Handled right away on the callback thread, without queueing and without the postponing
    // logic.
    var args = new CorDataBreakpointEventArgs(processRef, threadRef, contextRef, contextSize);
    CorDataBreakpoints.ProcessDataBreakpointTriggered(args);
    return (int) HResults.S_OK;
  }
  /// <summary>
  /// Finds the process either from the controller directly or through it as an app domain. If
  /// neither works, the error is logged and S_OK is returned without queueing a continue.
  /// </summary>
  public int MDANotification(ICorDebugController pController, ICorDebugThread thread, ICorDebugMDA pMda)
  {
    ICorDebugProcess parenProcess;

    try
    {
      parenProcess = pController.QI<ICorDebugProcess>();
      if (parenProcess == null)
      {
        var appDomain = pController.QI<ICorDebugAppDomain>();
        if (appDomain != null)
        {
          appDomain.GetProcess(out parenProcess).AssertSucceeded("Cannot get the appdomain process.");
        }
      }

      if (parenProcess == null)
      {
        throw new InvalidOperationException("Don't know how to retrieve the process out of the given base debug controller.");
      }
    }
    catch (Exception ex)
    {
      Logger.Error(new InvalidOperationException("Error processing a Managed Debugging Assistant notification callback.", ex));
      return (int) HResults.S_OK;
    }

    // An MDA notification has no handler, so only a continue is queued.
    return QueueContinueIfNecessary(new CorMDAEventArgs(pMda, thread, parenProcess, ManagedCallbackType.ManagedCallbackType_OnMDANotification));
  }
  /// <summary>
  /// LogSwitch, UnloadClass, ControlCTrap, BreakpointSetError, BeforeGarbageCollection and the
  /// first-version Exception callback only queue a continue.
  /// </summary>
  public int LogSwitch(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, uint reason, string pLogSwitchName, string pParentName)
  {
    return QueueContinueIfNecessary(new CorLogSwitchEventArgs(appDomain, thread, level, (int)reason, pLogSwitchName, pParentName, ManagedCallbackType.ManagedCallbackType_OnLogSwitch));
  }
  public int UnloadClass(ICorDebugAppDomain appDomain, ICorDebugClass c)
  {
    return QueueContinueIfNecessary(new CorClassEventArgs(appDomain, c, ManagedCallbackType.ManagedCallbackType_OnUnloadClass));
  }
  public int ControlCTrap(ICorDebugProcess process)
  {
    return QueueContinueIfNecessary(new CorProcessEventArgs(process, ManagedCallbackType.ManagedCallbackType_OnControlCTrap));
  }
  public int BreakpointSetError(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint, int errorCode)
  {
    return QueueContinueIfNecessary(new CorBreakpointSetErrorEventArgs(appDomain, thread, null, errorCode, ManagedCallbackType.ManagedCallbackType_OnBreakpointSetError));
  }
  public int BeforeGarbageCollection(ICorDebugProcess processRef)
  {
    return QueueContinueIfNecessary(new CorProcessEventArgs(processRef));
  }
  /// <summary>
  /// This overload only continues the process. Exceptions get their handling through the other
  /// Exception overload.
  /// </summary>
  public int Exception(ICorDebugAppDomain appDomain, ICorDebugThread thread, int unhandled)
  {
    return QueueContinueIfNecessary(new CorExceptionEventArgs(appDomain, thread, unhandled != 0, ManagedCallbackType.ManagedCallbackType_OnException));
  }

  /// <summary>
  /// The IUnknown-style members throw NotSupportedException, so nothing may call them on this
  /// object directly.
  /// </summary>
  public void Dispose() {}
  public SharpGen.Runtime.ShadowContainer Shadow { get; set; }

  public T QueryInterface<T>() where T : class, SharpGen.Runtime.IUnknown
  {
    throw new NotSupportedException();
  }

  public T QueryInterfaceOrNull<T>() where T : class, SharpGen.Runtime.IUnknown
  {
    throw new NotSupportedException();
  }

  public SharpGen.Runtime.Result QueryInterface(Guid riid, out IntPtr vObjectOut)
  {
    throw new NotSupportedException();
  }

  public uint AddRef()
  {
    throw new NotSupportedException();
  }

  public uint Release()
  {
    throw new NotSupportedException();
  }

  /// <summary>
  /// The connection callbacks and EditAndContinueRemap report E_NOTIMPL to the runtime.
  /// </summary>
  public int CreateConnection(ICorDebugProcess processRef, int dwConnectionId, string connNameRef)
  {
    return (int) HResults.E_NOTIMPL;
  }

  public int ChangeConnection(ICorDebugProcess processRef, int dwConnectionId)
  {
    return (int) HResults.E_NOTIMPL;
  }

  public int DestroyConnection(ICorDebugProcess processRef, int dwConnectionId)
  {
    return (int) HResults.E_NOTIMPL;
  }

  public int EditAndContinueRemap(ICorDebugAppDomain appDomainRef, ICorDebugThread threadRef, ICorDebugFunction functionRef, int fAccurate)
  {
    return (int) HResults.E_NOTIMPL;
  }

  /// <summary>
  /// Replays postponed tasks in order. It skips tasks that could stop the process while the session
  /// is not running, and tasks whose thread is still suspended, and stops at the first task that
  /// asks to stay stopped. For example, with [A on suspended thread 3, B on thread 5], A is skipped
  /// and B runs; if B returns true, B is removed, A is kept, and the result is true.
  /// </summary>
  public bool InterceptContinue()
  {
    if(!Session.QueuedTasks.IsMainThread())
    {
      Logger.Error("Continue interception shouldn't be proceeded outside of Main debugger thread");
      return false;
    }
    
    // Returns false right away when nothing is postponed, so the continue goes ahead.
    if(myPostponedTasks.Count == 0)
      return false;

    // Guards against re-entry from a continue issued while a postponed task is running, for
    // example by a runtime invoke.
    if (myIsProcessingPostponedTasks)
    {
      Logger.Warn("Call continue interception recursively, this usually indicates runtime invoke while processing postponed task");
      return false;
    }
    
    var processedTasks = new List<PostponedTask>();
    
    try
    {
      myIsProcessingPostponedTasks = true;
      Logger.WhenTrace()?.Log("Processing postponed debugger tasks");

      // The list is walked directly, and removal is deferred to the finally block so the
      // enumeration itself is not disturbed by the removals.
      foreach (var task in myPostponedTasks)
      {
        // A task that could stop the process is only replayed while the session is running.
        if (!Session.IsRunning && task.IsStopTaskPossibly)
        {
          Logger.WhenTrace()?.Log($"Event {task.TaskName} on thread {task.ThreadId} is a stop event which is not allowed right now");
          continue;
        }
        
        // A task whose thread is still suspended stays queued for a later continue.
        if (ThreadsManager.IsThreadSuspended(task.ThreadId))
        {
          Logger.WhenTrace()?.Log($"Event {task.TaskName} on thread {task.ThreadId} is still suspended");
          continue;
        }
        
        Logger.WhenTrace()?.Log($"Event {task.TaskName} on thread {task.ThreadId} is removed from postponed tasks queue");
        processedTasks.Add(task);
        // Taken out of the per-thread index before it runs, so it no longer counts as a pending
        // event for its thread while it runs.
        RemoveThreadFromPostponedTasksTracking(task);

        Logger.WhenTrace()?.Log($"Processing event {task.TaskName} on thread {task.ThreadId}");
        var mustStop = task.Task();

        Logger.WhenTrace()?.Log($"Event {task.TaskName} should break: {mustStop}");
        
        // Returning true here keeps the process stopped. The tasks after this one stay queued for
        // the next continue.
        if (mustStop)
        {
          return true;
        }
      }
    }
    catch(Exception e)
    {
      // An exception is logged and the method returns false. A task that threw was already added
      // to processedTasks, so it is removed along with the tasks that ran before it.
      Logger.Error(e);
    }
    finally
    {
      myIsProcessingPostponedTasks = false;
      // Only tasks that were actually run are removed, including one that requested the stop.
      // Skipped tasks keep their order in the list.
      myPostponedTasks.RemoveRange(processedTasks);
    }

    return false;
  }
}
