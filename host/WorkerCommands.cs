using System.IO;
using System.Threading.Tasks;
using JetBrains.Roslyn.Host;
using JetBrains.Roslyn.Host.Models;

namespace Host
{
  public partial class HostCommands
  {
    /// <summary>The worker offers self-profiling: a session it starts reports "Profiling TYPE" once
    /// the backend is ready for it, and on stop "Stopped" and the snapshot's path in the folder asked.</summary>
    private static void OfferSelfProfiling(RoslynModel worker)
    {
      var model = new SelfProfileModel();
      model.StartProfilingSession.Set((lifetime, arg) =>
      {
        var session = new SelfProfilingSession();
        session.ReadySignal.Advise(lifetime, _ => session.Status.Value = "Profiling " + arg.ProfilingType);
        session.StopSignal.Advise(lifetime, _ =>
        {
          session.Status.Value = "Stopped";
          session.Result.Value = Path.Combine(arg.SnapshotDirectory, arg.ProfilingType + ".snapshot");
        });
        return Task.FromResult(session);
      });
      worker.SelfProfileModel.Value = model;
    }
  }
}
