using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.Ide.Core.Workspaces.Model.Interface
{
  public interface IActiveWorkspaceTracker
  {
    /// <summary>The workspace the user works with; null when there is none.</summary>
    IProperty<IWorkspace> ActiveWorkspace { get; }
  }

  /// <summary>
  /// The active workspace is the one registered last; when it goes, none is active.
  /// </summary>
  [ShellComponent]
  internal class ActiveWorkspaceTracker : IActiveWorkspaceTracker
  {
    public ActiveWorkspaceTracker(Lifetime lifetime, IWorkspacesRegistry workspacesRegistry)
    {
      workspacesRegistry.Workspaces.View(lifetime, (workspaceLifetime, workspace) =>
      {
        ActiveWorkspace.SetValue(workspace);
        workspaceLifetime.OnTermination(() =>
        {
          if (ActiveWorkspace.Value == workspace)
            ActiveWorkspace.SetValue(null);
        });
      });
    }

    public IProperty<IWorkspace> ActiveWorkspace { get; } = new Property<IWorkspace>("ActiveWorkspaceTracker.ActiveWorkspace", null);
  }
}
