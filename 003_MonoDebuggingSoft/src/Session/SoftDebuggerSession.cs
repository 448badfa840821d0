using System;
using System.Collections.Generic;
using Autofac;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Events;
using Mono.Debugging.HotReload;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.RuntimeEvents;
using Mono.Debugging.Soft.TypeLoadHelp;

namespace Mono.Debugging.Soft
{
  /// <summary>The debugger kind of Mono's soft debugger.</summary>
  public class SoftDebuggerType : DebuggerType
  {
  }

  public class SoftDebuggerSessionOptions : DebuggerSessionOptions
  {
    public HotReloadOptions HotReload { get; } = new HotReloadOptions();
    public bool ExperimentalFullPdbSupport { get; set; }
  }

  /// <summary>
  /// A session over a soft-debugger connection to a Mono runtime: the session components of parts
  /// 001 and 003 for the soft debugger kind, and what they report to the front end. From its creation
  /// on, the session hands the runtime's events to their processors and handlers.
  /// </summary>
  public class SoftDebuggerSession : DebuggerSession, IHotReloadSession
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SoftDebuggerSession>();
    private readonly SoftAssemblyEventsProcessor myAssemblyEvents;
    private readonly SoftAppDomainEventsProcessor myAppDomainEvents;
    private readonly List<IBreakpointHandler> myBreakpointHandlers;
    private readonly List<ISoftDebuggerUnhandledExceptionHandler> myExceptionHandlers;

    /// <param name="userAssemblyNames">Names of the assemblies that are user code, null when all are.</param>
    /// <param name="register">The caller's registrations, such as the IDE's ITypeDebugInfoProvider.</param>
    public SoftDebuggerSession(Lifetime lifetime, VirtualMachine virtualMachine, IEnumerable<string> userAssemblyNames = null, Action<ContainerBuilder> register = null)
      : base(lifetime, new SoftDebuggerType(), new[] { typeof(DebuggerSession).Assembly, typeof(SoftDebuggerSession).Assembly }, register)
    {
      VirtualMachine = virtualMachine;
      UserAssemblyNames = userAssemblyNames?.ToHashSet();
      Options = new SoftDebuggerSessionOptions { EvaluationOptions = base.Options.EvaluationOptions };
      // The handlers are created now: some listen to runtime events from their constructor.
      myAssemblyEvents = GetComponent<SoftAssemblyEventsProcessor>();
      myAppDomainEvents = GetComponent<SoftAppDomainEventsProcessor>();
      myBreakpointHandlers = GetComponents<IBreakpointHandler>().ToList();
      myExceptionHandlers = GetComponents<ISoftDebuggerUnhandledExceptionHandler>().ToList();
      lifetime.OnTermination(virtualMachine.Detach);
      new System.Threading.Thread(DispatchEvents) { IsBackground = true, Name = "Soft debugger events" }.Start();
    }

    public VirtualMachine VirtualMachine { get; }
    public new SoftDebuggerSessionOptions Options { get; }
    public ISet<string> UserAssemblyNames { get; }
    /// <summary>The loaded assemblies that are user code.</summary>
    public List<AssemblyMirror> AssemblyFilters { get; } = new List<AssemblyMirror>();
    public bool IsStarted { get; private set; }

    public SoftTypeLoadManager TypeLoadManager => GetComponent<SoftTypeLoadManager>();
    public SoftBreakpointsManager BreakpointsManager => GetComponent<SoftBreakpointsManager>();
    public new SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager AppDomainsManager => GetComponent<SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager>();
    public SoftRuntimeEventsManager SoftRuntimeEventsManager => GetComponent<SoftRuntimeEventsManager>();
    public SoftDebuggingHelper DebuggingHelper => GetComponent<SoftDebuggingHelper>();
    public SoftThreadsManager ThreadsManager => GetComponent<SoftThreadsManager>();
    public SoftTypeUniverse TypeUniverse => GetComponent<SoftTypeUniverse>();
    HotReloadOptions IHotReloadSession.HotReload => Options.HotReload;

    public void OnStarted() => IsStarted = true;

    public void RaiseTargetNotificationSent(NotificationEventArgs args) => RaiseTargetNotificationSent(args.Message, args.Type, args.Subject);

    public bool IsExperimentalFullPdbSupportEnabled() => Options.ExperimentalFullPdbSupport;

    /// <summary>
    /// Adds the assembly to the user-code filters when it is user code; false when it is not, or
    /// when no user assemblies are named.
    /// </summary>
    public bool UpdateAssemblyFilters(AssemblyMirror assembly)
    {
      if (UserAssemblyNames == null || !UserAssemblyNames.Contains(assembly.GetName().Name))
        return false;
      AssemblyFilters.Add(assembly);
      return true;
    }

    /// <summary>
    /// Handles the runtime's event sets until it dies or the debugger detaches; the debuggee is resumed
    /// after each set unless one of its events stops it.
    /// </summary>
    private void DispatchEvents()
    {
      for (var set = VirtualMachine.GetNextEventSet(); set != null; set = VirtualMachine.GetNextEventSet())
      {
        var resume = true;
        foreach (var @event in set.Events)
          try
          {
            resume &= Dispatch(@event);
          }
          catch (Exception e)
          {
            ourLogger.Error(e, $"Failed to handle {@event.GetType().Name}");
          }
        if (resume)
          VirtualMachine.Resume();
        if (set.Events.Any(e => e is VMDeathEvent))
          return;
      }
    }

    /// <summary>Hands the event to its processor or handlers; false when it stops the debuggee.</summary>
    private bool Dispatch(Event @event)
    {
      switch (@event)
      {
        case VMStartEvent _:
          myAssemblyEvents.HandleVmStartEvents();
          return true;
        case VMDeathEvent _:
          TargetEvent.Fire(new TargetEventArgs(TargetEventType.TargetExited));
          return true;
        case AppDomainCreateEvent e:
          myAppDomainEvents.HandleAppDomainCreateEvents(e);
          return true;
        case AppDomainUnloadEvent e:
          myAppDomainEvents.HandleAppDomainUnloadEvents(e);
          return true;
        case AssemblyLoadEvent e:
          myAssemblyEvents.HandleAssemblyLoadEvents(e);
          return true;
        case AssemblyUnloadEvent e:
          myAssemblyEvents.HandleAssemblyUnloadEvents(e);
          return true;
        case TypeLoadEvent e:
          myAssemblyEvents.HandleTypeLoadEvents(e, out _);
          return true;
        case BreakpointEvent e:
          if (myBreakpointHandlers.Any(handler => handler.HandleBreakpoint(e)))
            return true;
          TargetEvent.Fire(new TargetEventArgs(TargetEventType.TargetHitBreakpoint) { BreakEvent = BreakpointsManager.GetBreakEvent(e.Request) });
          return false;
        case ExceptionEvent e:
          if (myExceptionHandlers.Any(handler => handler.ShouldContinueOnException(e.Exception)))
            return true;
          TargetEvent.Fire(new TargetEventArgs(TargetEventType.UnhandledException));
          return false;
        default:
          return true;
      }
    }

    public void UpdateTypeLoadFilters(IEnumerable<BreakEvent> breakEvents)
    {
      var builder = TypeLoadManager.CreateFilterBuilder();
      foreach (var breakEvent in breakEvents)
        builder.WithBreakEvent(breakEvent);
      TypeLoadManager.UpdateTypeLoadFilters(builder.Build());
    }
  }

  /// <summary>
  /// Helpers of evaluations in the debuggee: assemblies loaded there; no per app domain state is kept yet.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftDebuggingHelper : IDebuggingHelper<Value>
  {
    /// <summary>Runs Assembly.LoadFrom with the file in the frame's app domain, on the frame's thread; null when its corlib has no such method.</summary>
    public Value LoadAssembly(IStackFrame frame, string path)
    {
      var mirror = ((SoftStackFrame) frame).Frame;
      var type = mirror.Domain.Corlib.GetType("System.Reflection.Assembly", false, false);
      var loadFrom = type?.GetMethods().FirstOrDefault(m => m.Name == "LoadFrom" && m.GetParameters().Select(p => p.ParameterType.FullName).SequenceEqual(new[] { "System.String" }));
      return loadFrom == null ? null : type.InvokeMethod(mirror.Thread, loadFrom, new Value[] { new StringMirror(mirror.Domain, path) });
    }

    public void RemoveAppDomain(ulong id)
    {
    }
  }
}
