/*
 * Builds the header control shown while continuous testing is on: a right-aligned grid holding a
 * fixed info label, a run history timeline, a last-run label and a next-run label. Maintainer
 * properties drive the labels through ForEachValue. Every UI change is posted to the main guarded
 * thread under the lifetime of the value that caused it. Build-state changes record an entry with
 * RunResult.Empty, and test results record one with the current build error count. Both kinds of
 * entry go into one shared timeline.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Diagnostics;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd.Base;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.PreviewControl.API;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.VIewModel
{
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    public class CustomHeaderFactory
    {
        private readonly IContinuousTestingMaintainer myContinuousTestingMaintainer;
        private readonly ISolutionBuilderMaintainer mySolutionBuilderMaintainer;
        private readonly IThreading myThreading;

        public CustomHeaderFactory(
            [NotNull] IContinuousTestingMaintainer continuousTestingMaintainer,
            [NotNull] ISolutionBuilderMaintainer solutionBuilderMaintainer,
            [NotNull] IThreading threading)
        {
            myContinuousTestingMaintainer = continuousTestingMaintainer.NotNull(nameof(continuousTestingMaintainer));
            mySolutionBuilderMaintainer = solutionBuilderMaintainer.NotNull(nameof(solutionBuilderMaintainer));
            myThreading = threading.NotNull(nameof(threading));
        }

        /// <summary>
        /// The caller's lifetime bounds every subscription that CreateContinuousTestingSummary
        /// makes, so the header stops updating once that lifetime ends.
        /// </summary>
        public BeControl Create(Lifetime lifetime)
        {
            return BeControls.GetEmptyGrid().AddElement(
                CreateContinuousTestingSummary(lifetime),
                BeSizingType.MULTIPLE_CONTROLS,
                BeAlignment.Right | BeAlignment.Center);
        }

        private BeControl CreateContinuousTestingSummary(Lifetime controlLifetime)
        {
            var infoLabel = "dotCover Continuous Testing On".GetBeLabel();
            var runHistory = new RunTimeline();
            BeControls.Init(runHistory, visibility: ControlVisibility.VISIBLE);
            // Shared by both UpdateCounters callers and kept for the life of this control; after
            // each Add, runHistory.Data receives it converted to uint.
            var timeline = new Timeline();

            var lastRunLabel = BeControls.GetLabel();
            mySolutionBuilderMaintainer.State.ForEachValue(controlLifetime, (stateLifetime, state) =>
            {
                // A null build state counts as zero build errors.
                UpdateCounters(stateLifetime, state?.NavigatableErrorCount ?? 0, RunResult.Empty);
            });
            myContinuousTestingMaintainer.LastRun.ForEachValue(controlLifetime, (counterLifetime, result) =>
            {
                // A test run result is recorded with the current navigatable build error count.
                UpdateCounters(counterLifetime, mySolutionBuilderMaintainer.State.Value?.NavigatableErrorCount ?? 0, result);
            });

            var affectedTestsLabel = BeControls.GetLabel();
            myContinuousTestingMaintainer.AffectedTests.ForEachValue(controlLifetime, (counterLifetime, affectedTests) =>
            {
                OnMainGuard(counterLifetime, () =>
                {
                    // Zero or fewer affected tests show a dash: 0 gives "Next run: -", 5 gives
                    // "Next run: 5".
                    affectedTestsLabel.Text.SetValue("Next run: " + (affectedTests > 0 ? affectedTests.ToString() : "-"));
                });
            });

            return BeControls.GetEmptyGrid().AddElements(
                infoLabel,
                runHistory,
                lastRunLabel,
                affectedTestsLabel);

            // Captures timeline, runHistory and lastRunLabel, so each call appends an entry and
            // updates the history and the last-run text together on the main guarded thread.
            void UpdateCounters(Lifetime lifetime, int buildErrors, RunResult result)
            {
                OnMainGuard(lifetime, () =>
                {
                    var lastRunState = result.ToTimelineRunResult();
                    timeline.Add(lastRunState);
                    runHistory.Data.SetValue((uint)timeline);

                    // Example: a result mapped to FailedTests with FailedTests = 2 gives "Last
                    // Run: 2 failed tests"; any result kind not listed gives "Last Run: -".
                    var runState = lastRunState switch
                    {
                        TimelineRunResult.Success => $"Last Run: {result.PassedTests} executed tests",
                        TimelineRunResult.FailedBuild => $"Last Run: {buildErrors} build errors.",
                        TimelineRunResult.FailedTests => $"Last Run: {result.FailedTests} failed tests",
                        _ => "Last Run: -"
                    };
                    lastRunLabel.Text.SetValue(runState);
                });
            }
        }

        private void OnMainGuard(Lifetime lifetime, Action action)
        {
            // The task is bound to the lifetime, and MainGuard scheduling runs the action on the
            // main thread under guard, as the label updates need.
            myThreading.Tasks.StartNew(lifetime, Scheduling.MainGuard, action);
        }
    }
}
