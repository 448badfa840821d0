// Stand-in for the IDE backend's protocol host (JetBrains.ReSharper.Feature.Services.Protocol): the
// protocol between the backend and the front end, as a pair of connected protocols in this
// process. Components get the backend end (SolutionModel, GetProtocolSolution(), the front end's
// NotificationsModel); the host program plays the front end on the other.
using JetBrains.Application;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.Feature.Services.Protocol
{
  [ShellComponent]
  public class ProtocolHost
  {
    public ProtocolHost(Lifetime lifetime, Shell shell)
    {
      (Backend, Frontend) = Rd.Impl.Protocol.CreatePair(lifetime);
      SolutionModel = new SolutionModel(lifetime, Backend);
      FrontendSolutionModel = new SolutionModel(lifetime, Frontend);
      shell.Container.RegisterValue(SolutionModel);
      shell.Container.RegisterValue(new Rider.Model.Notifications.NotificationsModel(lifetime, Backend));
    }

    public Rd.Impl.Protocol Backend { get; }
    public Rd.Impl.Protocol Frontend { get; }
    public SolutionModel SolutionModel { get; }
    public SolutionModel FrontendSolutionModel { get; }
  }

  public static class ProtocolSolutionEx
  {
    public static Solution GetProtocolSolution(this ISolution solution) =>
      solution.GetComponent<ProtocolHost>().SolutionModel.GetCurrentSolution();
  }
}
