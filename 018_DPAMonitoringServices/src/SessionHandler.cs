using DPA.Core.ControllerScope;
using DPA.Core.Session;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Services.EventHandlers;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services
{
  /// <summary>
  /// Feeds one monitored session: converts the runtime's counter, metric, GC and exception events
  /// into the session's model events until the collector session stops.
  /// </summary>
  public class SessionHandler
  {
    private readonly ViewableProperty<bool> myFinished = new ViewableProperty<bool>(false);

    public SessionHandler(Lifetime lifetime, MediatorSessionId sessionId, ProtocolDotNetSession session,
      CounterProtocolSessionSettings settings, IClrEvents clrEvents, IControlEvents controlEvents)
    {
      var sessionLifetime = Lifetime.Define(lifetime, $"MonitoringSession {sessionId}");
      var config = new CounterProducerConfiguration(settings);
      new CounterEventHandler(sessionLifetime.Lifetime, session.OnCounter, config).Subscribe(clrEvents);
      new MetricEventHandler(sessionLifetime.Lifetime, session.OnCounter, config).Subscribe(clrEvents);
      new GcEventHandler(sessionLifetime.Lifetime, session).Subscribe(clrEvents);
      new ExceptionEventHandler(sessionLifetime.Lifetime, session).Subscribe(clrEvents);

      // The session ends when its events end or the collector reports why it stopped.
      clrEvents.EventsFinished.Advise(sessionLifetime.Lifetime, _ => Finish(sessionLifetime));
      controlEvents.StopReason.Advise(sessionLifetime.Lifetime, _ => Finish(sessionLifetime));
    }

    public IReadonlyProperty<bool> Finished => myFinished;

    private void Finish(LifetimeDefinition sessionLifetime)
    {
      myFinished.Value = true;
      sessionLifetime.Terminate();
    }
  }
}
