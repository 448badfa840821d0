/*
 * Exposes the solution's monitoring tool protocol model, fetched once at construction from the
 * solution's protocol and kept for other components to share.
 */
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services
{
  [SolutionComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class MonitoringModelContainer : IMonitoringModelContainer
  {
    public MonitoringModelContainer(ISolution solution)
    {
      Model = solution.GetProtocolSolution().GetMonitoringToolModel();
    }

    public MonitoringToolModel Model { get; protected set; }
  }
}
