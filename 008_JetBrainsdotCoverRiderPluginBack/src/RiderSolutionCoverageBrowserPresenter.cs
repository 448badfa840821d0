/*
 * Connects the dotCover solution-coverage workspace with the Rider frontend model. It publishes
 * the id of the current coverage workspace, a busy flag and activation requests, and it answers
 * snapshot-save requests. It also chooses which statistics group the snapshot's coverage tree
 * shows. The constructor sets all of this up through nested lifetimes: each coverage workspace,
 * then each open snapshot container, then each selected statistics type, which leads to
 * WhenStatisticsTypeIs. For per-element statistics, that method turns the active test session's
 * tree selection and element changes into unit test element ids, throttled by 200 ms grouping
 * events, and passes them to the tree configurator.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Application.UI.Progress;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Presenter;
using JetBrains.dotCover.Interactive.Core;
using JetBrains.dotCover.Interactive.Core.Progress.Session.Presenter;
using JetBrains.dotCover.Shared;
using JetBrains.dotCover.Shared.LightContainer;
using JetBrains.dotCover.Shared.Logging;
using JetBrains.dotCover.Shared.Tasks;
using JetBrains.dotCover.Shared.Testing;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.dotCover.Workspace.Contract.UnitTesting.Model;
using JetBrains.dotCover.Workspace.Contract.UnitTesting.Model.Structures;
using JetBrains.ProjectModel;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Backend.Features.UnitTesting.Sessions;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ReSharper.UnitTestFramework.UI.Session;
using JetBrains.ReSharper.UnitTestFramework.UI.ViewModels.TreeModel;
using JetBrains.Rider.Model;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using JetBrains.dotCover.RiderPlugin.Backend.Workspaces;

namespace JetBrains.dotCover.RiderPlugin.Backend.UnitTesting.SolutionCoverage
{
  [SolutionComponent]
  internal class RiderSolutionCoverageBrowserPresenter
  {
    /// <summary>
    /// Parent of the transient lifetime that scopes workspace progress while a snapshot is saved.
    /// </summary>
    private readonly Lifetime myLifetime;
    private readonly ILogger myLogger;
    private readonly ISolutionCoverageWorkspaceController myWorkspaceController;
    private readonly ISolutionCoverageNotificationsSink myNotificationsSink;
    private readonly ISolutionCoverageAnalyzableElementsProvider myAnalyzableElementsProvider;
    private readonly RiderUnitTestSessionConductor myUnitTestSessionConductor;
    private readonly JetBrains.Application.UI.Controls.FileSystem.ICommonFileDialogs myCommonFileDialogs;
    private readonly JetBrains.Application.UI.Progress.UITaskExecutorSwitchingImplementation myUITaskExecutor;
    private readonly JetBrains.ReSharper.UnitTestFramework.Persistence.IUnitTestElementRepository myUnitTestElementRepository;
    private readonly IShellLocks myShellLocks;

    public RiderSolutionCoverageBrowserPresenter(
      Lifetime lifetime,
      ILogger logger,
      SolutionModel solutionModel,
      IWorkspacesRegistry workspacesRegistry,
      ISolutionCoverageWorkspaceController workspaceController,
      ISolutionCoverageBrowserActivator activator,
      ISolutionCoverageNotificationsSink notificationsSink,
      ISolutionCoverageAnalyzableElementsProvider analyzableElementsProvider,
      RiderUnitTestSessionConductor unitTestSessionConductor,
      JetBrains.Application.UI.Controls.FileSystem.ICommonFileDialogs commonFileDialogs,
      UITaskExecutorSwitchingImplementation uiTaskExecutor,
      JetBrains.ReSharper.UnitTestFramework.Persistence.IUnitTestElementRepository unitTestElementRepository,
      IShellLocks shellLocks,
      RiderWorkspacesRegistrar registrar)
    {
      Assertion.NotNull(registrar, "registrar");

      myLifetime = lifetime;
      myLogger = logger;
      myWorkspaceController = workspaceController;
      myNotificationsSink = notificationsSink;
      myAnalyzableElementsProvider = analyzableElementsProvider;
      myUnitTestSessionConductor = unitTestSessionConductor;
      myCommonFileDialogs = commonFileDialogs;
      myUITaskExecutor = uiTaskExecutor;
      myUnitTestElementRepository = unitTestElementRepository;
      myShellLocks = shellLocks;
      var dotCoverModel = solutionModel.GetCurrentSolution().GetDotCoverModel();

      // Starts with no workspace id, so the frontend sees no coverage workspace until a
      // solution-coverage workspace appears.
      dotCoverModel.SolutionCoverageBrowser.WorkspaceId.Value = null;

      // View invokes the callback for every workspace, existing or added later. Workspaces that
      // are not solution-coverage workspaces are skipped.
      workspacesRegistry.Workspaces.View(lifetime, (workspaceLifetime, workspace) =>
        {
          if (!workspace.GetComponent<IWorkspaceContext>().IsSolutionCoverageWorkspace())
            return;

          dotCoverModel.SolutionCoverageBrowser.WorkspaceId.Value = workspace.GetComponent<WorkspaceId>().ToString();

          workspaceLifetime.OnTermination(() =>
          {
            dotCoverModel.SolutionCoverageBrowser.WorkspaceId.Value = null;
          });

          // Runs once for each non-null snapshot container. Its lifetime ends when the container
          // is replaced or cleared, which tears down the statistics-type subscription below.
          workspace.SnapshotContainer.WhenNotNull(workspaceLifetime, (snapshotLifetime, snapshotContainer) =>
          {
            // Each new StatisticsType value ends the previous typeLifetime, so the session and
            // selection subscriptions made for the old type are removed before the new type is
            // applied.
            dotCoverModel.SolutionCoverageBrowser.StatisticsType.View(snapshotLifetime,
              (typeLifetime, type) => WhenStatisticsTypeIs(type, typeLifetime, snapshotContainer));
          });
        });

      activator.ActivationRequested.Advise(lifetime,
        () => dotCoverModel.SolutionCoverageBrowser.ActivationRequested());

      // Counts the operation notifications that are still alive. Example: two running operations
      // give 2 and IsBusy true; when both notification lifetimes end, the count drops to 0 and
      // IsBusy becomes false.
      var operationsCount = new Property<int>("RiderSolutionCoverageBrowserPresenter.OperationsCount");

      notificationsSink.Notifications.ForEachItem(lifetime, (notificationLifetime, notification) =>
      {
        // Only Operation notifications affect the busy state; other notification types are
        // ignored.
        if (notification.First != NotificationType.Operation)
          return;

        operationsCount.Value++;

        notificationLifetime.OnTermination(() =>
        {
          operationsCount.Value--;
        });
      });

      operationsCount.ForEachValue(lifetime,
        (h, count) => dotCoverModel.SolutionCoverageBrowser.IsBusy.Value = count > 0);

      // The frontend's save call is served by SaveData, using the lifetime of that call.
      dotCoverModel.SolutionCoverageBrowser.SaveData.Set((lt, _) => SaveData(lt));
    }

    /// <summary>
    /// The returned task is canceled if the save dialog is dismissed. Otherwise it completes with a
    /// string: null when no error was recorded, "Snapshot is not open" without a snapshot, a
    /// message derived from the exception if saving failed, or "External storage not found" when no
    /// workspace could be used.
    /// </summary>
    private Task<string> SaveData(Lifetime lifetime)
    {
      var tcs = lifetime.CreateTaskCompletionSource<string>();

      // The dialog and save run only outside guarded shell sections; if one is active, the work is
      // queued until it ends.
      myShellLocks.ExecuteOrQueueWhenNotGuarded(lifetime, nameof(RiderSolutionCoverageBrowserPresenter) + "." + nameof(SaveData), () =>
      {
        var filePath = myCommonFileDialogs.BrowseForSaveFile("Save Coverage Snapshot As", JetBrains.Application.UI.Controls.FileSystem.ChooseFileType.Add(".dcvr", "dotCover files"));
        if (filePath.IsNullOrEmpty())
        {
          tcs.TrySetCanceled();
          return;
        }

        // Shared by the closures below: it is set either by the missing-snapshot check or by the
        // exception handlers of the save task.
        string errorMessage = null;
        var result = myWorkspaceController.TryExecuteWithWorkspace(workspace =>
        {
          var container = workspace.SnapshotContainer.Value;
          if (container == null)
          {
            errorMessage = "Snapshot is not open";
            return;
          }

          var progressTracker = workspace.GetComponent<IWorkspaceProgressTracker>();
          var snapshotSaver = container.GetComponent<ISnapshotSaver>();
          
          // The workspace progress exists only within this using block and is released when the
          // block exits.
          using (var transientLifetime = new TransientLifetime(myLifetime))
          {
            var workspaceProgress = progressTracker.CreateProgress(transientLifetime);

            myUITaskExecutor.CreateExecutor(JetBrains.Application.UI.Progress.TaskThreadAffinity.DispatcherThreadAsync)
              .ExecuteTask("Saving snapshot", JetBrains.Application.Progress.TaskCancelable.Yes, progress =>
              {
                try
                {
                  using (progress)
                  using (var ignoreProgressDisposer = new TransientLifetime("SaveData"))
                  {
                    // Mirrors the workspace progress, identified by workspaceProgress.Id, into the
                    // UI progress for as long as ignoreProgressDisposer lives.
                    workspaceProgress.Bind(ignoreProgressDisposer, progress);
                    // The save task is run through RunOrSleep inside the try, so a failure
                    // surfacing from it lands in the handlers below.
                    snapshotSaver.SaveSnapshotAsync(filePath.FullPath, workspaceProgress.Id).RunOrSleep();
                  }
                }
                catch (AggregateException ex)
                {
                  // Aggregate failures are logged with their inner exceptions before a user-facing
                  // message is derived from them.
                  myLogger.LogAggregatedException(ex, true);
                  errorMessage = ErrorsProcessingHelper.GetErrorMessageByException(ex);
                }
                catch (Exception e)
                {
                  myLogger.LogExceptionSilently(e);
                  errorMessage = ErrorsProcessingHelper.GetErrorMessageByException(e);
                }
              });
          }
        });

        // A false result means TryExecuteWithWorkspace found no workspace to run the callback on.
        tcs.TrySetResult(result ? errorMessage : "External storage not found");
      });

      return tcs.Task;
    }

    /// <summary>
    /// Total selects the overall group and does not depend on any session. The other types are
    /// re-applied for each active unit test session. A session that is not a Rider descriptor,
    /// including a null one, gets the session-total group with a null id. TotalInUnitTestSession
    /// uses the session id. Any other type tracks the selected tree nodes.
    /// </summary>
    private void WhenStatisticsTypeIs(RdDotCoverCoverageTreeStatisticsType statisticsType, Lifetime statisticsTypeLifetime,
      ILightContainer snapshotContainer)
    {
      var unitTestsCoverageTreeConfigurator = snapshotContainer.GetComponent<IUnitTestsCoverageTreeConfigurator>();

      if (statisticsType == RdDotCoverCoverageTreeStatisticsType.Total)
      {
        unitTestsCoverageTreeConfigurator.SetTotalGroupAsActiveAsync().LogOnFaulted(myLogger);
        return;
      }

      // Each change of active session ends the previous activeSessionLifetime, which drops its
      // selection flows, grouping events and collection handler.
      myUnitTestSessionConductor.ActiveSession.ForEachValue(statisticsTypeLifetime,
        (activeSessionLifetime, sessionViewModel) =>
        {
          if (!(sessionViewModel is RiderUnitTestSessionDescriptor riderSessionViewModel))
          {
            unitTestsCoverageTreeConfigurator.SetUnitTestSessionTotalGroupAsActiveAsync(null).LogOnFaulted(myLogger);
            return;
          }

          if (statisticsType == RdDotCoverCoverageTreeStatisticsType.TotalInUnitTestSession)
          {
            unitTestsCoverageTreeConfigurator.SetUnitTestSessionTotalGroupAsActiveAsync(
                sessionViewModel.Session.Id.ToString())
              .LogOnFaulted(myLogger);
            return;
          }

          // Holds the latest element ids. Null values are skipped. Each non-null value, including
          // an empty array, starts SetActiveElementsAsync and registers it as an operation, which
          // raises IsBusy.
          var activeElementIds = new JetBrains.DataFlow.Property<string[]>("RiderSolutionCoverageBrowserPresenter.ActiveElementIds");
          activeElementIds.ForEachValue_NotNull(activeSessionLifetime, (h, elementIds) =>
          {
            var task = unitTestsCoverageTreeConfigurator.SetActiveElementsAsync(sessionViewModel.Session.Id.ToString(), elementIds);
            myNotificationsSink.AddOperationNotification("Updating counters", task);
          });

          // Each Next ends the previous selection lifetime, so a slower, older id computation
          // cannot overwrite a newer one.
          var selectionLifetimes = new SequentialLifetimes(activeSessionLifetime);
          var initialSelection = riderSessionViewModel.RdSession.TreeDescriptor.SelectedNodes.HasValue()
            ? riderSessionViewModel.RdSession.TreeDescriptor.SelectedNodes.Value
            : null;
          var oldSelection = new Property<List<int>>("RiderSolutionCoverageBrowserPresenter.Selection", initialSelection);
          // Keeps oldSelection in step with the frontend's selected node ids for this session.
          riderSessionViewModel.RdSession.TreeDescriptor.SelectedNodes.FlowInto(activeSessionLifetime, oldSelection);

          var rarelyChangingSelection = new Property<List<int>>("RiderSolutionCoverageBrowserPresenter.RarelyChangingSelection",
            oldSelection.Value);

          var selectionChangedEvent = myShellLocks.CreateGroupingEvent(activeSessionLifetime,
            "RiderSolutionCoverageBrowserPresenter.SelectionChanged", TimeSpan.FromMilliseconds(200), null);
          
          // Rapid selection changes are merged: for example, changes at 0, 50 and 120 ms produce
          // one update of rarelyChangingSelection after 200 ms of quiet.
          oldSelection.FlowIntoViaGroupingEvent(activeSessionLifetime, rarelyChangingSelection, selectionChangedEvent, true);

          rarelyChangingSelection.ForEachValue(activeSessionLifetime, (_, changedSelection) =>
          {
            setActiveElements(changedSelection);
          });
          
          // Must run on the dispatcher, since it advances selectionLifetimes and starts tasks
          // scheduled on the main dispatcher.
          void setActiveElements(IList<int> selection)  
          {
            myShellLocks.Dispatcher.AssertAccess();

            selectionLifetimes.Next(selectionLifetime =>
            {
              // A null selection clears the active elements with an empty array rather than null,
              // so the configurator is still called.
              if (selection == null)
              {
                activeElementIds.Value = EmptyArray<string>.Instance;
                return;
              }

              // Maps tree node ids to unit test element ids by collecting each node's Items.
              // Duplicates are removed: if nodes 3 and 7 both contain element X, X is sent once.
              var task = myShellLocks.Tasks.StartNew(selectionLifetime, Scheduling.MainDispatcher, () =>
              {
                return selection.SelectMany(id =>
                  {
                    return riderSessionViewModel.TreeHost.GetItemById<IUnitTestTreeNode>(id).Items;
                  }).Select(x => x.Id)
                  .Distinct()
                  .Select(x => x.ToString())
                  .ToArray();
              });

              task.LogOnFaulted(myLogger);

              // The result is applied only on success and only while this selection is still
              // current.
              task.ContinueWith(
                t => activeElementIds.Value = t.Result,
                selectionLifetime,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                myShellLocks.Tasks.UnguardedMainThreadScheduler);
            });
          }

          // Changes to the session's element list are merged the same way. After 200 ms of quiet,
          // the current selection is re-resolved, because the nodes' contents may have changed.
          var sessionElementsChangedGroupingEvent = myShellLocks.CreateGroupingEvent(activeSessionLifetime,
            "RiderSolutionCoverageBrowserPresenter.SessionElementsChanged", TimeSpan.FromMilliseconds(200), null);

          sessionElementsChangedGroupingEvent.Outgoing.Advise(activeSessionLifetime, () =>
          {
            setActiveElements(rarelyChangingSelection.Value);
          });

          NotifyCollectionChangedEventHandler onSessionElementsChanged =
            (sender, eventArgs) =>
            {
              sessionElementsChangedGroupingEvent.FireIncoming();
            };

          // The collection handler is attached for the session's lifetime and detached when it
          // ends.
          activeSessionLifetime.Bracket(() =>
          {
            ((INotifyCollectionChanged) sessionViewModel.Session.Elements).CollectionChanged += onSessionElementsChanged;
          }, () =>
          {
            ((INotifyCollectionChanged) sessionViewModel.Session.Elements).CollectionChanged -= onSessionElementsChanged;
          });

          // Computes the active elements once for the initial selection, without waiting for a
          // change.
          setActiveElements(rarelyChangingSelection.Value);
        });
    }
  }
}
