/*
 * Connects the backend's Roslyn worker host and its current project session to the frontend Roslyn
 * model over the Rd protocol. The constructor first wires the enabled and analyzer flags between
 * the analyzers tracker, the worker host and the frontend model. Then, for each non-null worker
 * model and each session, it mirrors the last performed action in both directions and forwards
 * dump requests. It also recomputes the ready flag and the status-bar icon whenever running tasks,
 * change states, project load state or load messages change. Profiling sessions are relayed
 * through a sequential scheduler, and a hot-reload session keeps Edit and Continue switched on
 * while it lasts.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.ReSharper.Daemon;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.Rider.Roslyn.Host.Resources;
using JetBrains.Roslyn.Host;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Roslyn.Host.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using PerformedActionInfo = JetBrains.Rider.Model.PerformedActionInfo;
using RoslynPerformedActionInfo = JetBrains.Roslyn.Host.Models.PerformedActionInfo;


namespace JetBrains.Rider.Roslyn.Host
{
  [SolutionComponent]
  [ZoneMarker(typeof(IProjectModelZone), typeof(IRiderModelZone), typeof(IRiderFeatureZone), typeof(IRdFrameworkZone))]
  public class RoslynFrontendHost
  {
    private readonly ILogger myLogger;
    /// <summary>
    /// Kept so the hot-reload session handler can watch for worker exits and toggle Edit and
    /// Continue.
    /// </summary>
    private readonly RiderWorkerHost myWorkerHost;
    private readonly ISolution mySolution;
    /// <summary>
    /// Used only to allow the profiling scheduler for the lifetime of a self-profile model.
    /// </summary>
    private readonly ShellRdDispatcher myMainProtocolDispatcher;

    public RoslynFrontendHost(ILogger logger, Lifetime lifetime,
      RiderWorkerHost workerHost, SolutionModel solutionModel,
      ISolution solution, RoslynAnalyzersTracker analyzersTracker,
      SolutionAnalysisConfiguration analysisConfiguration, ShellRdDispatcher mainProtocolDispatcher)
    {
      myLogger = logger;
      myWorkerHost = workerHost;
      mySolution = solution;
      myMainProtocolDispatcher = mainProtocolDispatcher;

      // The frontend model is taken once, at construction, and every binding below ends with the
      // component lifetime.
      var frontendModel = solutionModel.GetCurrentSolution().GetRoslynFrontendModel();
      analyzersTracker.HasAnalyzers.FlowInto(lifetime, frontendModel.AnalyzersPresent);
      workerHost.RoslynEnabled.FlowInto(lifetime, frontendModel.RoslynEnabled);
      workerHost.RoslynAnalyzersEnabled.FlowInto(lifetime, frontendModel.RoslynAnalyzersEnabled);
      // The analyzers flag flows both ways, so a toggle on either the worker host or the frontend
      // reaches the other side.
      frontendModel.RoslynAnalyzersEnabled.FlowInto(lifetime, workerHost.RoslynAnalyzersEnabled);

      // ViewEncBackendSession is called for each hot-reload session value, with a lifetime that
      // ends when the value changes.
      frontendModel.HotReloadBackendSession.View(lifetime, this.ViewEncBackendSession);

      // The pid is published while the worker's process id value lasts and is reset to null when
      // that lifetime ends, so the frontend does not keep an old pid.
      workerHost.CurrentRoslynProcessId.View(lifetime, (lf, pid) =>
      {
        frontendModel.CurrentRoslynProcessPid.Set(pid);
        lf.OnTermination(() => frontendModel.CurrentRoslynProcessPid.Set(null));
      });

      // Runs only for non-null models; lt ends when the worker model is replaced, which tears down
      // every session binding below.
      workerHost.CurrentModel.ForEachValue(lifetime, model => model != null, (lt, model) =>
      {
        ViewSelfProfileModel(model, lt, frontendModel);
        model.Session.ViewNotNull(lt, (sessLt, session) =>
        {
          // The action is copied across between the two PerformedActionInfo types, and null maps
          // to null; the subscription below copies changes in the opposite direction.
          session.LastPerformedAction.Advise(sessLt, actionInfo =>
          {
            if (actionInfo == null)
              frontendModel.LastPerformedAction.Set(null as PerformedActionInfo);
            else
            {
              var frontendActionInfo = new PerformedActionInfo(actionInfo.Action, actionInfo.Text);
              frontendModel.LastPerformedAction.Set(frontendActionInfo);
            }
          });

          frontendModel.LastPerformedAction.Advise(sessLt, actionInfo =>
          {
            if (actionInfo == null)
              session.LastPerformedAction.Set(null as RoslynPerformedActionInfo);
            else
            {
              var frontendActionInfo = new RoslynPerformedActionInfo(actionInfo.Action, actionInfo.Text);
              session.LastPerformedAction.Set(frontendActionInfo);
            }
          });

          // Dump requests from the frontend are forwarded to the session's calls and returned as
          // tasks.
          frontendModel.DumpProjectModel.Set((dumpLf, unit) =>
            session.DumpProjectModel.Start(dumpLf, unit).AsTask());
          frontendModel.DumpDocuments.Set((dumpLf, documentsPath) =>
            session.DumpDocuments.Start(dumpLf, documentsPath).AsTask());

          // Busy means at least one running task, or either change state present and Scheduled;
          // with zero tasks, ChangeState Ready and ApplyingChangeState Scheduled, the icon still
          // shows busy.
          void UpdateStatusBar()
          {
            bool IsBusy()
            {
              return session.RunningTasks.Count > 0 ||
                     session.ChangeState.HasValue() && session.ChangeState.Value == ChangeState.Scheduled ||
                     session.ApplyingChangeState.HasValue() &&
                     session.ApplyingChangeState.Value == ApplyingChangeState.Scheduled;
            }

            bool HasProjectWithErrors()
            {
              return session.Projects.Values
                .SelectMany(x => x.Content.Values)
                .Any(it => !it.LoadMessages.IsEmpty());
            }

            // Computed once and passed to both the icon and its tooltip so the two agree.
            var hasIssues = HasProjectWithErrors();
            frontendModel.StatusBarIcon.Value =
              new RoslynStatusIcon(IsBusy(), hasIssues, GetIconTooltip(session, hasIssues, workerHost));
          }

          // For each period in which RoslynReady is false, the worker host is marked busy and
          // solution analysis is paused; when the period ends, the daemon is invalidated.
          frontendModel.RoslynReady.WhenFalse(sessLt, isNotReadyLifetime =>
          {
            isNotReadyLifetime.OnTermination(() =>
              mySolution.GetComponent<IDaemon>().Invalidate());
            workerHost.SetIsBusyState(isNotReadyLifetime);
            analysisConfiguration.Pause(isNotReadyLifetime, "Waiting for Roslyn analyzers to get ready");
          });
          session.Projects.View(sessLt, (projectLt, id, projectModel) =>
          {
            projectModel.Content.View(projectLt, (contentLifetime, framework, contentModel) =>
            {
              // A false value forces not-ready at once, while a true value triggers a full
              // recomputation, because other projects may still be loading.
              contentModel.LoadComplete.Advise(projectLt, loaded =>
              {
                if (!loaded) frontendModel.RoslynReady.Set(false);
                else UpdateRoslynReady(frontendModel, session);
              });
              // Any change to the messages refreshes the issues flag on the status bar.
              contentModel.LoadMessages.Advise(projectLt, _ => { UpdateStatusBar(); });
              contentModel.LoadMessages.View(projectLt, (elementLifetime, index, element) =>
              {
                // A read lock is taken for the project lookup; when no project matches the guid,
                // the error uses the unknown-project name instead.
                using var _ = ReadLockCookie.Create();
                var error = new RoslynBackendToFrontendError(mySolution
                    .GetProjectsByGuid(projectModel.Guid)
                    .FirstOrDefault()?.Name ?? Strings.RoslynFrontendHost_UnknownProject,
                  element.Text, element.Severity == RoslynSeverity.Error
                );
                // The error is tied to the message's lifetime, so removing the message also
                // removes the error from the frontend list.
                frontendModel.RoslynErrors.Add(elementLifetime, error);
              });
            });
          });
          session.RunningTasks.Advise(sessLt, evt => { UpdateStatusBar(); });

          // Both state changes can flip busy and ready, so both recomputations run here.
          session.ChangeState.Advise(sessLt, e =>
          {
            UpdateStatusBar();
            UpdateRoslynReady(frontendModel, session);
          });

          session.ApplyingChangeState.Advise(sessLt, e =>
          {
            UpdateStatusBar();
            UpdateRoslynReady(frontendModel, session);
          });
          // These flags only affect the tooltip text, so only the status bar is refreshed.
          workerHost.EditAndContinueEnabled.Change.Advise(sessLt, e => { UpdateStatusBar(); });
          workerHost.RoslynAnalyzersEnabled.Change.Advise(sessLt, e => { UpdateStatusBar(); });

          // When the session ends, the frontend shows a neutral icon and not-ready until a new
          // session reports its state.
          sessLt.OnTermination(() =>
          {
            frontendModel.RoslynReady.Value = false;
            frontendModel.StatusBarIcon.Value =
              new RoslynStatusIcon(false, false,
                Strings.RoslynFrontendHost_RoslynAnalyzersArePresentInSolution);
          });
        });
      });

      // An unexpected worker exit replaces the icon with an issue icon, whatever state the session
      // left behind.
      workerHost.WorkerExitedUnexpectedly.WhenTrue(lifetime, e =>
      {
        var statusIcon = new RoslynStatusIcon(false, true,
          Strings.RoslynFrontendHost_RoslynWorkerExitedUnexpectedly);
        frontendModel.StatusBarIcon.Value = statusIcon;
      });


      // A frontend toggle of the Roslyn flag calls SetRoslynEnabled on the worker host; the
      // analyzers flag reaches the host through the two-way flow above.
      frontendModel.RoslynEnabled.Advise(lifetime, workerHost.SetRoslynEnabled);
    }


    /// <summary>
    /// For each non-null self-profile model, a sequential scheduler on the solution's task
    /// scheduler is created and allowed on the main dispatcher. The frontend profiling call is
    /// bound to run on that scheduler, and the ready flag stays true only while the model lives.
    /// </summary>
    private void ViewSelfProfileModel(RoslynModel model, Lifetime lt, RoslynFrontendModel frontendModel)
    {
      model.SelfProfileModel.ViewNotNull(lt, (selfProfileModelLifetime, profilingModel) =>
      {
        var backgroundScheduler = new SequentialScheduler("Roslyn Self Profiling Delegation Scheduler",
          mySolution.Locks.Tasks.Scheduler);
        // allow flow through backgroundScheduler
        myMainProtocolDispatcher.AllowScheduler(
          selfProfileModelLifetime,
          backgroundScheduler);
        frontendModel.StartProfilingSession.Set((lifetime, arg) =>
          StartRoslynProfileSession(lifetime, arg, profilingModel, backgroundScheduler),
          backgroundScheduler, backgroundScheduler);

        selfProfileModelLifetime.Bracket(
          () => { frontendModel.SelfProfilingModelIsReady.Value = true; },
          () => { frontendModel.SelfProfilingModelIsReady.Value = false; }
        );
      });
    }

    /// <summary>
    /// Starts profiling in Roslyn and returns a backend session that mirrors Roslyn's status and
    /// result and forwards Stop. All of these handlers run on backgroundScheduler.
    /// </summary>
    private static async Task<ProfilingSession> StartRoslynProfileSession(Lifetime lifetime,
      ProfilingSessionArg arg,
      SelfProfileModel model,
      SequentialScheduler backgroundScheduler)
    {
      var backendSession = new ProfilingSession();
      // we should call backend session only in backgroundScheduler, since it is exposed through backend Rdgen model
      var roslynSession =
        await model.StartProfilingSession.Start(lifetime, arg, backgroundScheduler).AsTask();
      roslynSession.Status.Scheduler = backgroundScheduler;
      roslynSession.Status.Advise(lifetime, value => { backendSession.Status.Value = value; });
      roslynSession.Result.Scheduler = backgroundScheduler;
      roslynSession.Result.Advise(lifetime, value => { backendSession.Result.Value = value; });

      // The status and result subscriptions are set up before Ready, so values Roslyn sends as
      // soon as it starts are not missed.
      roslynSession.Ready(); // Let Roslyn start profiling

      backendSession.Stop.Scheduler = backgroundScheduler;
      backendSession.Stop.Advise(lifetime, () => { roslynSession.Stop(); });
      return backendSession;
    }

    /// <summary>
    /// Ready requires both change states to be present and Ready, and every project content to have
    /// LoadComplete true. Because All is true on an empty set, a session with no projects is ready
    /// as soon as both states are Ready.
    /// </summary>
    private static void UpdateRoslynReady(RoslynFrontendModel frontendModel, RoslynProjectSession session)
    {
      bool HasLoadedProject()
      {
        return session.Projects.Values
          .SelectMany(x => x.Content.Values)
          .All(it => it.LoadComplete.HasTrueValue());
      }

      var isChangeStateReady = session.ChangeState.HasValue() && session.ChangeState.Value == ChangeState.Ready;
      var isApplyingChangeStateReady = session.ApplyingChangeState.HasValue() &&
                                       session.ApplyingChangeState.Value == ApplyingChangeState.Ready;
      var roslynReady = isChangeStateReady && isApplyingChangeStateReady;
      frontendModel.RoslynReady.Value = roslynReady && HasLoadedProject();
    }


    /// <summary>
    /// Builds the tooltip by concatenating the resource strings, followed by each running task name
    /// on its own line; with no flags set, no tasks and no issues, the result is empty.
    /// </summary>
    private string GetIconTooltip(RoslynProjectSession session, bool hasIssues, RiderWorkerHost host)
    {
      var sb = new StringBuilder();
      if (host.EditAndContinueEnabled.Value)
        sb.Append(Strings.RoslynFrontendHost_HotReloadEnabled);
      if (host.RoslynAnalyzersEnabled.Value)
        sb.Append(Strings.RoslynFrontendHost_RoslynAnalyzersArePresentInSolution);

      if (session.RunningTasks.Count > 0)
      {
        sb.Append(Strings.RoslynFrontendHost_RunningTasks);
        foreach (var task in session.RunningTasks)
          sb.Append(task.Value.Name + "\n");
      }


      if (hasIssues) sb.Append(Strings.RoslynFrontendHost_ThereWereSomeIssues);


      return sb.ToString();
    }

    private void ViewEncBackendSession(Lifetime lifetime, [CanBeNull] BackendHotReloadManagerModel session)
    {
      if (session == null) return;

      // A nested lifetime ends either with the session value or on an unexpected worker exit,
      // whichever comes first.
      var resessionLifetime = lifetime.CreateNested();
      myWorkerHost.WorkerExitedUnexpectedly.Change.Advise(resessionLifetime.Lifetime, exited =>
      {
        // Only a true value acts: the session is marked Terminated before the nested lifetime is
        // ended.
        if (!exited)
          return;
        session.Status.Set(Status.Terminated);
        resessionLifetime
          .Terminate();
      });
      // Edit and Continue stays enabled for exactly the nested lifetime and is switched off when
      // that lifetime terminates.
      this.myWorkerHost.EditAndContinueEnabled.SetValue(true);
      resessionLifetime.Lifetime.OnTermination(() => this.myWorkerHost.EditAndContinueEnabled.SetValue(false));
      HotReloadSessionsTracker.Start(resessionLifetime.Lifetime, session, myWorkerHost);
    }
  }
}
