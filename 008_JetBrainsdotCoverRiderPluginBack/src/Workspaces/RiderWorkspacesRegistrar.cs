using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.RiderPlugin.Backend.Workspaces
{
  /// <summary>
  /// The front end shows the solution's coverage from the moment the solution opens, so its
  /// workspace is bound then.
  /// </summary>
  [SolutionComponent]
  internal class RiderWorkspacesRegistrar
  {
    public RiderWorkspacesRegistrar(ISolutionCoverageWorkspaceController workspaceController, IWorkspaceFactory workspaceFactory)
    {
      workspaceController.BindToWorkspaceAsync(workspaceFactory);
    }
  }
}
