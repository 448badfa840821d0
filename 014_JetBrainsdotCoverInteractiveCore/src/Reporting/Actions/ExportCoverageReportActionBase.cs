/*
 * Base for menu actions that export a coverage report through the report-builder presenter of type
 * T found on the focused workspace presentation. Update and Execute each look up that presenter
 * again and keep no state. Update hides and disables the action when no presenter is found.
 * Execute asks the found presenter to build and does nothing otherwise.
 */
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface;
using JetBrains.dotCover.Interactive.Core.SnapshotCore.WorkspacePresentation.Interface;
using JetBrains.dotCover.Interactive.Core.Workspaces;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Actions
{
    public abstract class ExportCoverageReportActionBase<T> : IExecutableAction
        where T : class, IReportBuilderPresenter
    {
        public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
        {
            var updatable = TryGetReportBuilderPresenter(context) != null;
            presentation.Visible = updatable;
            return updatable;
        }

        public void Execute(IDataContext context, DelegateExecute nextExecute)
        {
            var presenter = TryGetReportBuilderPresenter(context);
            presenter?.Build();
        }

        [CanBeNull]
        private static IReportBuilderPresenter TryGetReportBuilderPresenter(IDataContext context)
        {
            var workspacePresentation = context.TryGetFocusedWorkspacePresentation();
            var communicationHealthTracker = workspacePresentation?.TryGetComponent<IWorkspaceHealthTracker>();
            // A missing tracker and a tracker that reports communication issues are treated alike,
            // so the action stays hidden while the workspace link is unhealthy.
            if (communicationHealthTracker == null || communicationHealthTracker.HasCommunicationIssues)
            {
                return null;
            } 

            return workspacePresentation.TryGetComponent<T>();
        }
    }
}
