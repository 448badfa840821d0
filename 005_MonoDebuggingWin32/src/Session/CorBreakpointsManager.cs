/*
 * Binds each front-end breakpoint to runtime function breakpoints in every module whose symbols
 * place code on its file and line, and maps a runtime breakpoint hit back to its front-end
 * breakpoint. Add binds in the modules already loaded, BindBreakEventsForModule binds all known
 * breakpoints in a newly loaded module, and RebindBreakpointsForModule drops a module's function
 * breakpoints before binding again. All of them share one map, guarded by locking it.
 */
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Breakpoints
{
  /// <summary>
  /// Binds the front end's breakpoints to function breakpoints of the runtime when the modules
  /// holding their lines load, and finds the breakpoint of a hit.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorBreakpointsManager
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CorBreakpointsManager>();
    private readonly CorAppDomainsManager myAppDomainsManager;
    /// <summary>
    /// One list per front-end breakpoint; an empty list means it is not bound in any module yet.
    /// </summary>
    private readonly Dictionary<Breakpoint, List<ICorDebugFunctionBreakpoint>> myBreakpoints = new Dictionary<Breakpoint, List<ICorDebugFunctionBreakpoint>>();

    public CorBreakpointsManager(CorAppDomainsManager appDomainsManager)
    {
      myAppDomainsManager = appDomainsManager;
    }

    public IReadOnlyList<Breakpoint> Breakpoints
    {
      // Returns a copy, so callers can bind without holding the lock.
      get { lock (myBreakpoints) return myBreakpoints.Keys.ToList(); }
    }

    /// <summary>
    /// A new breakpoint is bound in every module already loaded, and later in the modules to come.
    /// </summary>
    public void Add(Breakpoint breakpoint)
    {
      lock (myBreakpoints)
        myBreakpoints[breakpoint] = new List<ICorDebugFunctionBreakpoint>();
      // Binding runs outside the lock, because Bind takes the lock for each function it touches.
      foreach (var module in myAppDomainsManager.AppDomains.SelectMany(domain => domain.GetAllModules()))
        Bind(breakpoint, module);
    }

    public void BindBreakEventsForModule(ICorDebugModule module)
    {
      var moduleInfo = myAppDomainsManager.GetOrCreateModuleInfo(module);
      foreach (var breakpoint in Breakpoints)
        Bind(breakpoint, moduleInfo);
    }

    /// <summary>After edit-and-continue the functions have new versions: bind them anew.</summary>
    public void RebindBreakpointsForModule(ICorDebugModule module)
    {
      // Removal must come first: Bind skips any function that still holds a breakpoint of the same
      // front-end breakpoint. Only this module's breakpoints are deactivated, and one is dropped
      // only when deactivation returns 0.
      lock (myBreakpoints)
        foreach (var functionBreakpoints in myBreakpoints.Values)
          functionBreakpoints.RemoveAll(b => b.GetFunction().GetModule() == module && b.Activate(0) == 0);
      BindBreakEventsForModule(module);
    }

    [CanBeNull]
    public BreakEvent GetBreakpoint(ICorDebugBreakpoint breakpoint)
    {
      // Linear search over every list; null when no front-end breakpoint owns the hit.
      lock (myBreakpoints)
        return myBreakpoints.FirstOrDefault(pair => pair.Value.Contains(breakpoint)).Key;
    }

    /// <summary>A disabled breakpoint lets the thread go on.</summary>
    public bool ShouldContinueOnBreakpoint(CorThread thread, ICorDebugBreakpoint breakpoint) =>
      !(GetBreakpoint(breakpoint)?.Enabled ?? false);

    private void Bind(Breakpoint breakpoint, CorModuleInfo moduleInfo)
    {
      var reader = moduleInfo.Reader;
      // Without symbols there are no line points, so nothing is bound in this module.
      if (reader == null)
        return;
      foreach (var (method, point) in reader.GetLinePoints(breakpoint.FileName, breakpoint.Line))
      {
        var function = moduleInfo.Module.GetFunctionFromToken(method.Token);
        lock (myBreakpoints)
        {
          // Keeps one breakpoint per function, so binding the same module twice adds nothing.
          if (myBreakpoints[breakpoint].Any(b => b.GetFunction() == function))
            continue;
          var functionBreakpoint = function.CreateBreakpoint((uint) point.IlOffset);
          functionBreakpoint.Activate(1);
          myBreakpoints[breakpoint].Add(functionBreakpoint);
        }
        ourLogger.Trace($"Breakpoint {breakpoint} bound at {method.Token:X8}+{point.IlOffset}");
      }
    }
  }
}
