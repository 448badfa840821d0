/*
 * Runs the export flow that every report format presenter shares. It asks for a target file,
 * remembers that file's directory, and builds the report on a cancelable background task with
 * workspace progress. It then offers to open the result or shows the error. PerformBuild only
 * defers the work until the threading guard allows it, and PerformBuildUnguarded performs the
 * steps in order. The format-specific work enters only through the buildAction delegate, and the
 * last export directory is kept in global settings through ReportingFeatureSettings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Progress;
using JetBrains.Common.Util;
using JetBrains.Diagnostics;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface;
using JetBrains.dotCover.Interactive.Core.Resources;
using JetBrains.dotCover.Interactive.Core.Settings.Model.Interface;
using JetBrains.dotCover.Interactive.Core.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.Shared.Logging;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.Reporting;
using JetBrains.dotCover.Workspace.Contract.WorkspaceCore;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Presenters
{
    [SnapshotPresentationComponent]
    internal class ReportBuilderPresenterStrategy : IReportBuilderPresenterStrategy
    {
        /// <summary>
        /// Shell commands that open a finished report with the platform's default handler;
        /// GetCommandToOpenReport chooses among them.
        /// </summary>
        private const string OPEN_COMMAND_FILEEXPLORER = "explorer";
        private const string OPEN_COMMAND_OSX = "open";
        private const string OPEN_COMMAND_LINUX = "xdg-open";
        private readonly Lifetime myLifetime;
        private readonly IGlobalSettingsProvider mySettingsProvider;
        private readonly IWorkspacePresentableNameManager myWorkspacePresentableNameManager;
        private readonly IWorkspaceProgressTracker myProgressTracker;
        private readonly IReportDialogsPresenter myReportDialogsPresenter;
        private readonly UITaskExecutor myUITaskExecutor;
        private readonly IThreading myThreading;
        private readonly ILogger myLogger;

        public ReportBuilderPresenterStrategy(Lifetime lifetime,
            [NotNull] IGlobalSettingsProvider settingsProvider,
            [NotNull] IWorkspacePresentableNameManager workspacePresentableNameManager,
            [NotNull] IWorkspaceProgressTracker progressTracker,
            [NotNull] IReportDialogsPresenter reportDialogsPresenter,
            [NotNull] UITaskExecutor uiTaskExecutor,
            [NotNull] IThreading threading,
            [NotNull] ILogger logger)
        {
            myLifetime = lifetime;
            mySettingsProvider = settingsProvider.NotNull("settingsProvider");
            myWorkspacePresentableNameManager = workspacePresentableNameManager.NotNull("workspacePresentableNameManager");
            myProgressTracker = progressTracker.NotNull("progressTracker");
            myReportDialogsPresenter = reportDialogsPresenter.NotNull("reportDialogsPresenter");
            myUITaskExecutor = uiTaskExecutor.NotNull("uiTaskExecutor");
            myThreading = threading.NotNull("threading");
            myLogger = logger.NotNull("logger");
        }

        public void PerformBuild(IReportBuilderPresenter presenter, Func<string, ProgressId, ReportFeatures, Task> buildAction)
        {
            // Runs the flow at once or queues it until no guard is active, bounded by the
            // component's lifetime; the string names the queued action.
            myThreading.ExecuteOrQueueWhenNotGuarded(myLifetime, nameof(ReportBuilderPresenterStrategy) + "." + nameof(PerformBuild), () =>
            {
                PerformBuildUnguarded(presenter, buildAction);
            });
        }

        private void PerformBuildUnguarded(IReportBuilderPresenter presenter, Func<string, ProgressId, ReportFeatures, Task> buildAction)
        {
            // The workspace's display name is passed to the export dialog and is null when the
            // name holds no value.
            var presentableName = myWorkspacePresentableNameManager.PresentableName.Maybe.ValueOrDefault;
            var fileName = myReportDialogsPresenter.ShowExportDialog(
                presenter.PresentableFormatName,
                presentableName, 
                GetInitialExportDirectory(),
                presenter.DefaultExtension);
            // When no file name comes back, the flow ends before any setting changes or any build
            // starts.
            if (fileName == null)
            {
                return;
            }

            var directoryName = Path.GetDirectoryName(fileName);
            // Path.GetDirectoryName returns null for a root such as "C:\", and that case aborts
            // the export with an exception.
            if (directoryName == null)
            {
                throw new ApplicationException("Failed to obtain output directory");
            }

            // The directory is stored before the build starts, so it is remembered even if the
            // build later fails. For example, choosing C:\reports\cov.html stores C:\reports as
            // the start for the next dialog.
            SetInitialExportDirectory(directoryName);

            // The background task sets these outcome values, and the dialogs after it read them.
            var reportBuilt = false;
            string errorMessage = null;

            // Bounds the workspace progress object to this export; it is disposed once ExecuteTask
            // returns.
            using (var transientLifetime = new TransientLifetime(myLifetime))
            {
                var workspaceProgress = myProgressTracker.CreateProgress(transientLifetime);
                // Reports carry no per-test information but do include environment-specific
                // details; the HTML presenter reads that flag.
                var reportFeatures = new ReportFeatures(PerTestInfoKind.None, false, false)
                {
                    IncludeEnvironmentSpecificInfo = true
                };
                myUITaskExecutor.FreeThreaded.ExecuteTask(
                    "Export coverage report",
                    TaskCancelable.Yes,
                    progress =>
                    {
                        try
                        {
                            using (progress)
                            using (var executionLifetime = new TransientLifetime(nameof(PerformBuildUnguarded)))
                            {
                                // Ties the task's progress indicator to the workspace progress for
                                // the length of the build; the builder receives that progress's
                                // id.
                                workspaceProgress.Bind(executionLifetime, progress);
                                // Waits on the builder's task. reportBuilt is set only if the task
                                // completes without throwing, and any failure ends in one of the
                                // catch blocks below.
                                buildAction(fileName, workspaceProgress.Id, reportFeatures).RunOrSleepRecursively();
                                reportBuilt = true;
                            }
                        }
                        catch (AggregateException e)
                        {
                            // Aggregate failures go to the aggregate-aware logger. Both catches
                            // turn the exception into the message shown after the task.
                            myLogger.LogAggregatedException(e);
                            errorMessage = e.GetErrorMessageByException();
                        }
                        catch (Exception e)
                        {
                            myLogger.LogExceptionSilently(e);
                            errorMessage = e.GetErrorMessageByException();
                        }
                    });
            }

            // A built report leads to an optional prompt to open it. Otherwise an error dialog
            // appears only when a non-empty message was captured, so a run that ends with neither
            // a report nor a message shows nothing.
            if (reportBuilt)
            {
                if (!myReportDialogsPresenter.ShowYesNoDialog(Strings.ReportDialog_OpenReportQuestion))
                {
                    return;
                }

                try
                {
                    // An unsupported platform throws here and, like a failing Process.Start, ends
                    // in the failed-open dialog instead of propagating.
                    var open = GetCommandToOpenReport();
                    myLogger.Verbose($"Creating process: {open} {fileName}");
                    Process.Start(open, fileName);
                }
                catch (Exception e)
                {
                    myLogger.LogExceptionSilently(e);
                    myReportDialogsPresenter.ShowErrorDialog(Strings.ReportDialog_FailedOpen);
                }
            }
            else if (!StringUtil.IsNullOrEmpty(errorMessage))
            {
                myReportDialogsPresenter.ShowErrorDialog(Strings.ReportDialog_Error.FormatEx(errorMessage));
            }
        }

        private string GetInitialExportDirectory()
        {
            return mySettingsProvider.GetValue<ReportingFeatureSettings, string>(ReportingFeatureSettings.InitialDirectoryExpr);
        }

        private void SetInitialExportDirectory(string initialDirectory)
        {
            mySettingsProvider.SetValue<ReportingFeatureSettings, string>(ReportingFeatureSettings.InitialDirectoryExpr, initialDirectory);
        }

        private static string GetCommandToOpenReport()
        {
            string result;
            // Windows maps to explorer, macOS to open and Unix to xdg-open; any other platform
            // value throws InvalidOperationException.
            switch (PlatformUtil.RuntimePlatform)
            {
                case PlatformUtil.Platform.Windows:
                    result = OPEN_COMMAND_FILEEXPLORER;
                    break;
                case PlatformUtil.Platform.MacOsX:
                    result = OPEN_COMMAND_OSX;
                    break;
                case PlatformUtil.Platform.Unix:
                    result = OPEN_COMMAND_LINUX;
                    break;
                default:
                    throw new InvalidOperationException($"Operation system: {PlatformUtil.RuntimePlatform} not supported.");
            }

            return result;
        }
    }
}
