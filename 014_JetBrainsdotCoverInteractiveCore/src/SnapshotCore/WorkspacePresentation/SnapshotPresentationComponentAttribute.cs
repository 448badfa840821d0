using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Core.ComponentContainers;
using JetBrains.dotCover.Interactive.Core.Workspaces;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.dotCover.Interactive.Core.SnapshotCore.WorkspacePresentation
{
  /// <summary>
  /// Marks the presentation classes of an open snapshot; the snapshot's container creates them.
  /// </summary>
  public class SnapshotPresentationComponentAttribute : SnapshotClientModelComponentAttribute
  {
  }
}

namespace JetBrains.dotCover.Interactive.Core.SnapshotCore.WorkspacePresentation.Interface
{
  public static class WorkspacePresentationEx
  {
    /// <summary>
    /// The snapshot container of the workspace the context focuses; without a focused workspace,
    /// the last one with an open snapshot. Null when there is none.
    /// </summary>
    public static IReadOnlySimpleContainer TryGetFocusedWorkspacePresentation(this IDataContext context)
    {
      var registry = context.TryGetSolution()?.TryGetComponent<IWorkspacesRegistry>();
      if (registry == null)
        return null;
      var focusedId = context.GetData(WorkspaceDataConstants.FocusedWorkspaceId);
      var workspace = focusedId == null
        ? registry.Workspaces.LastOrDefault(w => w.SnapshotContainer.Value != null)
        : registry.Workspaces.FirstOrDefault(w => w.GetComponent<dotCover.Workspace.WorkspaceId>() == focusedId);
      return workspace?.SnapshotContainer.Value;
    }
  }
}

namespace JetBrains.dotCover.Interactive.Core.Workspaces
{
  public static class WorkspaceDataConstants
  {
    public static readonly DataConstant<dotCover.Workspace.WorkspaceId> FocusedWorkspaceId = new DataConstant<dotCover.Workspace.WorkspaceId>("FocusedWorkspaceId");
  }
}
