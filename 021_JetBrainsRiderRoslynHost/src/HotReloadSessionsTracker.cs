using JetBrains.Lifetimes;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Model;

namespace JetBrains.Rider.Roslyn.Host
{
  /// <summary>
  /// Keeps a front end hot reload session active for as long as the backend tracks it; a session
  /// that the worker's exit marked terminated stays so.
  /// </summary>
  public static class HotReloadSessionsTracker
  {
    public static void Start(Lifetime lifetime, BackendHotReloadManagerModel session, RiderWorkerHost workerHost)
    {
      if (lifetime.IsNotAlive) return;
      session.Status.Value = Status.Active;
      lifetime.OnTermination(() =>
      {
        if (!workerHost.WorkerExitedUnexpectedly.Value)
          session.Status.Value = Status.Terminated;
      });
    }
  }
}
