/*
 * Driven by the StartProcessing and OnProcessTerminating calls. It reports completion through the
 * StreamingFinished and RundownFinished signals and exposes the session header and a nullable stop
 * reason as read-only properties.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface IClrDataProvider
  {
    void StartProcessing();
    void OnProcessTerminating();

    ISimpleSignal StreamingFinished { get; }

    ISimpleSignal RundownFinished { get; }

    IReadonlyProperty<SessionHeader> SessionHeader { get; }

    IReadonlyProperty<CollectorSessionStopReason?> StopReason { get; }
  }
}
