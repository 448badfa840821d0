/*
 * Keeps per-domain bookkeeping in step with app domains being created and unloaded, and holds
 * break events back until the next domain creation. QueueBreakEventForTypeLoadFilter only
 * enqueues. HandleAppDomainCreateEvents registers the domain, drains the shared queue into a
 * filter builder and pushes the result to the session's type load manager.
 * HandleAppDomainUnloadEvents drops the domain's cached method resolutions, helper entry and
 * manager info, logging rather than throwing on failure.
 */
using System;
using System.Collections.Concurrent;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.Soft.RuntimeInvocation;
using Mono.Debugging.Soft.TypeLoadHelp;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.RuntimeEvents;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class SoftAppDomainEventsProcessor
{
  private static readonly ILogger ourLogger = Logger.GetLogger<SoftAppDomainEventsProcessor>();
  [Injected] public SoftDebuggerSession Session { get; protected internal set; }
  [Injected]
  public IDebuggerMethodResolver MethodResolver { get; protected internal set; }
  [Injected]
  public SoftDebuggerAppDomainsInfo.SoftDebuggerAppDomainsManager AppDomainsManager { get; protected internal set; }

  /// <summary>
  /// Shared between the enqueue method and the create handler; a concurrent queue lets the two run
  /// on different threads.
  /// </summary>
  private readonly ConcurrentQueue<BreakEvent> myTypeLoadEventsQueue =
    new ConcurrentQueue<BreakEvent>();
  public void HandleAppDomainCreateEvents(AppDomainCreateEvent @event)
  {
    var appDomain = @event.Domain;
    AppDomainsManager.GetOrCreateAppDomainInfo(appDomain);
    var typeLoadFilterBuilder = Session.TypeLoadManager.CreateFilterBuilder();

    // Events whose breakpoint info is gone by now are discarded, not requeued.
    while (myTypeLoadEventsQueue.TryDequeue(out var breakEvent))
      if (Session.BreakpointsManager.GetBreakEventInfo(breakEvent) != null)
        typeLoadFilterBuilder.WithBreakEvent(breakEvent);
    
    // The queued events are added to the filters in force on every domain creation, even when the queue was empty.
    Session.TypeLoadManager.UpdateTypeLoadFilters(typeLoadFilterBuilder.Build());
    ourLogger.Trace($" AppDomain Created Id - {appDomain.Id}");
  }

  public void HandleAppDomainUnloadEvents(AppDomainUnloadEvent @event)
  {
    var appDomain = @event.Domain;
    try
    {
      // If the injected resolver is not a SoftDebuggerMethodResolver, the cast throws, the catch
      // below logs it and the remaining cleanup steps are skipped.
      var resolver = (SoftDebuggerMethodResolver)MethodResolver;
      resolver.ResetCache(appDomain);
      Session.DebuggingHelper.RemoveAppDomain((ulong)appDomain.Id);
      AppDomainsManager.RemoveAppDomianInfo(appDomain);
    }
    catch (Exception e)
    {
      ourLogger.Error(e, $"Failed to handle {nameof(AppDomainUnloadEvent)} {appDomain.Id}");
    }
    finally
    {
      // Logged from finally, so the trace appears whether or not cleanup succeeded.
      ourLogger.Trace($"AppDomain Unloaded Id - {appDomain.Id}");
    }
  }

  public void QueueBreakEventForTypeLoadFilter(BreakEvent breakEvent)
  {
    myTypeLoadEventsQueue.Enqueue(breakEvent);
  }
    
}
