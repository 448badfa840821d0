using System.Collections.Generic;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Processing;
using DPA.Core.Session.Impl;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util.Concurrency.Threading;

namespace DPA.Core.ControllerScope
{
  /// <summary>
  /// The mediator's number for a process session, unique while the solution is open.
  /// </summary>
  public readonly record struct MediatorSessionId(long Value)
  {
    public static explicit operator long(MediatorSessionId id) => id.Value;

    public override string ToString() => Value.ToString();
  }

  /// <summary>
  /// The environment variables of a process about to start, which the mediator may still add to.
  /// </summary>
  public class StartingEnvironmentVars
  {
    public IDictionary<string, string> Variables { get; } = new Dictionary<string, string>();
  }

  /// <summary>
  /// What the mediator tells the process launcher: the collector parameters and the storage handle
  /// to pass to the collector in the process (both default when no collector is to attach), the
  /// name of the event that detaches the profiler, and whether the session reads another session's
  /// events.
  /// </summary>
  public class ProcessResult
  {
    public ProcessResult(MediatorSessionId sessionId, CollectorParameters collectorParameters, InterProcessHandle streamingHandle,
      string detachEventName = null, bool isDependent = false)
    {
      SessionId = sessionId;
      CollectorParameters = collectorParameters;
      StreamingHandle = streamingHandle;
      DetachEventName = detachEventName;
      IsDependent = isDependent;
    }

    public MediatorSessionId SessionId { get; }
    public CollectorParameters CollectorParameters { get; }
    public InterProcessHandle StreamingHandle { get; }
    public string DetachEventName { get; }
    public bool IsDependent { get; }

    public override string ToString() => $"{SessionId}: {CollectorParameters} {StreamingHandle} detach: {DetachEventName} dependent: {IsDependent}";
  }

  /// <summary>
  /// The session header and the stop reason of a collector session, set by the mediator.
  /// </summary>
  public class ControlEvents : IControlEvents
  {
    public ViewableProperty<SessionHeader> HeaderController { get; } = new ViewableProperty<SessionHeader>();
    public ViewableProperty<CollectorSessionStopReason> StopReasonController { get; } = new ViewableProperty<CollectorSessionStopReason>();

    public IReadonlyProperty<SessionHeader> Header => HeaderController;
    public IReadonlyProperty<CollectorSessionStopReason> StopReason => StopReasonController;
  }

  public static class ClrDataProviderControlEx
  {
    /// <summary>
    /// Passes the header and the stop reason the provider reads on to the control events, on the
    /// given scheduler.
    /// </summary>
    public static void GenerateControlEvents(this ClrDataProvider clrDataProvider, ControlEvents controlEvents, SequentialScheduler scheduler, Lifetime lifetime)
    {
      clrDataProvider.SessionHeader.Advise(lifetime, header =>
      {
        if (header != null) scheduler.Queue(() => controlEvents.HeaderController.Value = header);
      });
      clrDataProvider.StopReason.Advise(lifetime, reason =>
      {
        if (reason.HasValue) scheduler.Queue(() => controlEvents.StopReasonController.Value = reason.Value);
      });
    }
  }
}
