using System.Collections.Generic;
using Autofac;
using System.Linq;
using JetBrains.Lifetimes;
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
  /// 001 and 003 for the soft debugger kind, and what they report to the front end.
  /// </summary>
  public class SoftDebuggerSession : DebuggerSession, IHotReloadSession
  {
    /// <param name="userAssemblyNames">Names of the assemblies that are user code, null when all are.</param>
    public SoftDebuggerSession(Lifetime lifetime, VirtualMachine virtualMachine, IEnumerable<string> userAssemblyNames = null)
      : base(lifetime, new SoftDebuggerType(), new[] { typeof(DebuggerSession).Assembly, typeof(SoftDebuggerSession).Assembly },
             builder => builder.RegisterType<HeuristicPathResolver>().SingleInstance())
    {
      VirtualMachine = virtualMachine;
      UserAssemblyNames = userAssemblyNames?.ToHashSet();
      Options = new SoftDebuggerSessionOptions { EvaluationOptions = base.Options.EvaluationOptions };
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
    /// <summary>Loads the assembly file into the frame's app domain, like Assembly.LoadFrom there.</summary>
    public Value LoadAssembly(IStackFrame frame, string path)
    {
      var domain = ((SoftStackFrame) frame).Frame.Domain;
      domain.LoadAssemblyFrom(path);
      return new ObjectMirror(domain.TypeByName("System.Reflection.Assembly"));
    }

    public void RemoveAppDomain(ulong id)
    {
    }
  }
}
