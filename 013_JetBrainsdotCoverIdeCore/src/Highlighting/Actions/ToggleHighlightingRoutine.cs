/*
 * Finds a workspace by explicit id, or by the active workspace when the id is null, and flips the
 * highlighting-enabled flag on that workspace's loaded snapshot. CanToggleHighlighting only checks
 * that a workspace exists. ToggleHighlighting can therefore still do nothing when no snapshot is
 * loaded or the snapshot has no highlighting-state component.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Diagnostics;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface;
using JetBrains.dotCover.Ide.Core.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Actions
{
    [ShellComponent(Instantiation.Demand)]
    internal class ToggleHighlightingRoutine
    {
        [NotNull] private readonly IWorkspacesRegistry myWorkspacesRegistry;
        [NotNull] private readonly IActiveWorkspaceTracker myActiveWorkspaceTracker;

        public ToggleHighlightingRoutine(
            [NotNull] IWorkspacesRegistry workspacesRegistry,
            [NotNull] IActiveWorkspaceTracker activeWorkspaceTracker)
        {
            myWorkspacesRegistry = workspacesRegistry.NotNull(nameof(workspacesRegistry));
            myActiveWorkspaceTracker = activeWorkspaceTracker.NotNull(nameof(activeWorkspaceTracker));
        }

        public bool CanToggleHighlighting(WorkspaceId workspaceId) =>
            GetWorkspace(workspaceId) != null;

        public void ToggleHighlighting([CanBeNull] WorkspaceId workspaceId)
        {
            var highlightingState = GetWorkspace(workspaceId)?.SnapshotContainer.Value?.GetComponent<ISnapshotHighlightingState>();
            if (highlightingState == null)
                return;

            // The flag is inverted from its current value, so two calls in a row restore the
            // original state.
            highlightingState.HighlightingEnabled.Value = !highlightingState.HighlightingEnabled.Value;
        }

        private IWorkspace GetWorkspace(WorkspaceId workspaceId)
        {
            // The active workspace can itself be null. A non-null id that matches no registered
            // workspace gives null through FirstOrDefault. If several workspaces match, the first
            // in registry order is used.
            return workspaceId is null
#pragma warning disable CA1829 // it can be null!
                ? myActiveWorkspaceTracker.ActiveWorkspace.Value
#pragma warning restore CA1829
                : myWorkspacesRegistry.Workspaces.FirstOrDefault(w => w.GetComponent<WorkspaceId>() == workspaceId);
        }
    }
}
