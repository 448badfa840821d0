/*
 * Registers a shortcut-bound menu action that toggles coverage highlighting for the focused
 * workspace. Both enabling and running the action go to ToggleHighlightingRoutine, which is
 * resolved from the data context only when a solution is open.
 */
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Ide.Core.SolutionCoverage;
using JetBrains.dotCover.Interactive.Core.Infrastructure.Actions.Groups;
using JetBrains.dotCover.Interactive.Core.Workspaces;
using JetBrains.dotCover.Ide.Core.Resources;
using JetBrains.dotCover.Workspace;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Actions
{
    [Action(
        typeof(Strings),
        nameof(Strings.ToggleCodeHighlightingActionText),
        VsShortcuts = new[] {"Control+Alt+K H", "Control+Alt+K Control+Alt+H"},
        IdeaShortcuts = new[] {"Control+Alt+K H", "Control+Alt+K Control+Alt+H"},
        Id = 5353
    )]
    public class ToggleHighlightingAction : IExecutableAction, INeedMainThreadToUpdateAction, IInsertLast<CoverageExplorerActionGroup>
    {
        public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
        {
            // The focused workspace id may be missing, and the routine then uses the active
            // workspace. The action is disabled when no routine exists or the routine finds no
            // workspace.
            return TryGetRoutine(context)?.CanToggleHighlighting(context.GetData(WorkspaceDataConstants.FocusedWorkspaceId)) ?? false;
        }

        public void Execute(IDataContext context, DelegateExecute nextExecute)
        {
            // This uses the same workspace id as Update, so it toggles the workspace that Update
            // checked.
            TryGetRoutine(context)?.ToggleHighlighting(context.GetData(WorkspaceDataConstants.FocusedWorkspaceId));
        }

        [CanBeNull]
        private static ToggleHighlightingRoutine TryGetRoutine(IDataContext context)
        {
            // With no solution loaded, no routine is returned, so Update yields false and Execute
            // does nothing.
            if (context.TryGetSolution() == null)
                return null;

            return context.GetComponent<ToggleHighlightingRoutine>();
        }
    }
}
