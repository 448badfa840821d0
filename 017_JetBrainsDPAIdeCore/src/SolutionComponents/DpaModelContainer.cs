/*
 * Fetches the solution's DPA protocol model once at construction and exposes it through Model so
 * other components share the same instance.
 */
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class DpaModelContainer
  {
    public DpaModelContainer(ISolution solution)
    {
      Model = solution.GetProtocolSolution().GetDpaModel();
    }

    /// <summary>
    /// The setter is protected, so only a derived class can replace the model after construction.
    /// </summary>
    public DpaModel Model { get; protected set; }
  }
}
