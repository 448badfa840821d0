// Stand-in for the code analysis daemon (JetBrains.ReSharper.Feature.Services.Daemon,
// JetBrains.ReSharper.Daemon): the host example has no editor, so invalidation has no highlighting
// to re-run; solution-wide analysis can be paused for as long as a lifetime lives.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Feature.Services.Daemon
{
  public interface IDaemon
  {
    void Invalidate();
    void Invalidate(string reason);
  }

  [SolutionComponent]
  public class Daemon : IDaemon
  {
    public void Invalidate() { }
    public void Invalidate(string reason) { }
  }
}

namespace JetBrains.ReSharper.Daemon
{
  [SolutionComponent]
  public class SolutionAnalysisConfiguration
  {
    private readonly List<string> myPauseReasons = new List<string>();

    public IViewableProperty<bool> Paused { get; } = new ViewableProperty<bool>(false);

    public void Pause(Lifetime lifetime, string reason)
    {
      if (lifetime.IsNotAlive) return;
      myPauseReasons.Add(reason);
      Paused.Value = true;
      lifetime.OnTermination(() =>
      {
        myPauseReasons.Remove(reason);
        Paused.Value = myPauseReasons.Count > 0;
      });
    }
  }
}
