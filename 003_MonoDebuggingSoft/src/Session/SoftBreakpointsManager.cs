using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Soft.RuntimeEvents;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// A component that may claim a breakpoint hit before the session reports it.
  /// </summary>
  public interface IBreakpointHandler
  {
    bool HandleBreakpoint(BreakpointEvent request);
  }

  /// <summary>
  /// The runtime requests a break event was bound to.
  /// </summary>
  public class SoftBreakEventInfo
  {
    public List<EventRequest> Requests { get; } = new List<EventRequest>();
    public bool IsBound => Requests.Count > 0;
  }

  /// <summary>
  /// Binds the front end's break events to runtime requests as the types and modules they need load:
  /// a breakpoint by the sequence point of its line, a catchpoint by its exception type.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftBreakpointsManager
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SoftBreakpointsManager>();
    private readonly SoftDebuggerSession mySession;
    private readonly Dictionary<BreakEvent, SoftBreakEventInfo> myInfos = new Dictionary<BreakEvent, SoftBreakEventInfo>();

    public SoftBreakpointsManager(SoftDebuggerSession session)
    {
      mySession = session;
    }

    public IReadOnlyList<BreakEvent> BreakEvents
    {
      get { lock (myInfos) return myInfos.Keys.ToList(); }
    }

    /// <summary>
    /// A new break event waits for the modules and types that can bind it; the type-load filter names
    /// them from the next app domain creation on.
    /// </summary>
    public void Add(BreakEvent breakEvent)
    {
      lock (myInfos)
        myInfos[breakEvent] = new SoftBreakEventInfo();
      mySession.GetComponent<SoftAppDomainEventsProcessor>().QueueBreakEventForTypeLoadFilter(breakEvent);
    }

    public SoftBreakEventInfo GetBreakEventInfo(BreakEvent breakEvent)
    {
      lock (myInfos)
        return myInfos.TryGetValue(breakEvent, out var info) ? info : null;
    }

    /// <summary>The break event the runtime request was bound for, null when none.</summary>
    public BreakEvent GetBreakEvent(EventRequest request)
    {
      lock (myInfos)
        return myInfos.FirstOrDefault(p => p.Value.Requests.Contains(request)).Key;
    }

    public void BindBreakEventsForModule(ModuleMirror module, bool enableExternalSourceDebug)
    {
      var reader = mySession.AppDomainsManager.GetOrCreateAssemblyInfo(module.Assembly).GetOrCreateModuleInfo(module).Reader;
      if (reader == null)
        return;
      foreach (var breakpoint in BreakEvents.OfType<Breakpoint>().Where(b => b.Enabled && !GetBreakEventInfo(b).IsBound))
        foreach (var (method, point) in reader.GetLinePoints(breakpoint.FileName, breakpoint.Line))
        {
          var methodMirror = module.Assembly.Types.SelectMany(t => t.GetMethods()).FirstOrDefault(m => m.MetadataToken == (int) method.Token);
          if (methodMirror == null)
            continue;
          Bind(breakpoint, mySession.VirtualMachine.CreateBreakpointRequest(methodMirror, point.IlOffset));
          ourLogger.Trace($"Breakpoint {breakpoint} bound in {methodMirror.FullName}");
        }
    }

    public void BindBreakEventsForType(TypeMirror type)
    {
      foreach (var catchpoint in BreakEvents.OfType<Catchpoint>().Where(c => c.Enabled && c.ExceptionName == type.FullName && !GetBreakEventInfo(c).IsBound))
        Bind(catchpoint, mySession.VirtualMachine.CreateExceptionRequest(type));
      BindBreakEventsForModule(type.Module, mySession.Options.EnableExternalSourceDebug);
    }

    private void Bind(BreakEvent breakEvent, EventRequest request)
    {
      request.Enable();
      lock (myInfos)
        myInfos[breakEvent].Requests.Add(request);
    }
  }
}
