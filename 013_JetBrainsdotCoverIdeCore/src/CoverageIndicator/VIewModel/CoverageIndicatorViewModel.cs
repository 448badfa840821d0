/*
 * Drives a status bar indicator from the state of builds and continuous testing. The constructor
 * creates five properties, then waits once for test sessions to load before it reacts to Enable.
 * Each Enable value resets the indicator and, when true, watches whether a continuous testing
 * session exists. While a session exists, it enables both maintainers, builds a custom header
 * whenever UseCustomHeader is true, and routes build and test changes through a grouping event to
 * UpdateIndicator, which sets State and Tooltip from GetNewState. Nested lifetimes end each
 * subscription when the value that created it changes.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.ViewModel.Interface;
using JetBrains.dotCover.Ide.Core.Resources;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Threading;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.Collections;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.VIewModel
{
    /// <summary>
    /// StatusBar coverage indicator ViewModel. It implements ICoverageIndicatorViewModel
    /// Encapsulates all logic for the current session representation in the status bar
    /// </summary>
    [SolutionComponent(Instantiation.ContainerAsyncPrimaryThread)]
    public class CoverageIndicatorViewModel : ICoverageIndicatorViewModel
    {
        /// <summary>
        /// Pairs the idle state with the bare label tooltip; the initial property values and
        /// ResetIndicator both use it, so startup and reset look the same.
        /// </summary>
        private static readonly ValueTuple<CoverageIndicatorState, RichTextBlock> Empty =
            (CoverageIndicatorState.Normal, new RichTextBlock("dotCover"));

        private readonly ISolutionBuilderMaintainer mySolutionBuilderMaintainer;
        private readonly IContinuousTestingMaintainer myContinuousTestingMaintainer;

        /// <summary>
        /// Handle All state changes for inner models
        /// </summary>
        public CoverageIndicatorViewModel(Lifetime lifetime, [NotNull] ISolutionBuilderMaintainer solutionBuilderMaintainer, [NotNull] IContinuousTestingMaintainer continuousTestingMaintainer, [NotNull] IContinuousTestingController continuousTestingController, [NotNull] IUnitTestSessionRepository unitTestSessionRepository, [NotNull] CustomHeaderFactory customHeaderFactory, [NotNull] IThreading threading)
        {
            mySolutionBuilderMaintainer = solutionBuilderMaintainer.NotNull(nameof(solutionBuilderMaintainer));
            myContinuousTestingMaintainer = continuousTestingMaintainer.NotNull(nameof(continuousTestingMaintainer));
            customHeaderFactory.NotNull(nameof(customHeaderFactory));

            Enable = new Property<bool>($"{nameof(CoverageIndicatorViewModel)}.{nameof(Enable)}");
            State = new Property<CoverageIndicatorState>($"{nameof(CoverageIndicatorViewModel)}.{nameof(State)}", Empty.Item1);
            Tooltip = new Property<RichTextBlock>($"{nameof(CoverageIndicatorViewModel)}.{nameof(Tooltip)}", Empty.Item2);
            UseCustomHeader = new Property<bool>($"{nameof(CoverageIndicatorViewModel)}.{nameof(UseCustomHeader)}");
            CustomHeader = new Property<BeControl>($"{nameof(CoverageIndicatorViewModel)}.{nameof(CustomHeader)}");

            // After loading the solution and all unit tests models, we can enable whole view model
            unitTestSessionRepository.SessionsLoaded.WhenTrueOnce(lifetime, () =>
            {
                // Handle enable option
                Enable.ForEachValue(lifetime, (enableLifetime, enable) =>
                {
                    // Runs on every Enable change, including false, so a disabled indicator shows
                    // the idle state and no leftover header.
                    ResetIndicator();
                    CustomHeader.SetValue(default(BeControl));

                    if (!enable)
                        return;

                    // CTS
                    continuousTestingController.ContinuousTestingSession.CreateIsNotNull(enableLifetime).ForEachValue(enableLifetime,
                        (ctLifetime, ctIsOn) =>
                        {
                            // Both maintainers follow whether a session exists, so they are
                            // switched on only while a continuous testing session is present.
                            myContinuousTestingMaintainer.Enable.SetValue(ctIsOn);
                            mySolutionBuilderMaintainer.Enable.SetValue(ctIsOn);
                            // Each appearance or disappearance of a session starts again from the
                            // idle state, not from the previous session's result.
                            ResetIndicator();

                            if (!ctIsOn)
                                return;

                            // A new header is built for each period in which UseCustomHeader is
                            // true; its lifetime ends when the flag turns false or the session
                            // goes away, which ends the factory's subscriptions.
                            UseCustomHeader.WhenTrue(ctLifetime, customHeaderLifetime =>
                            {
                                CustomHeader.SetValue(customHeaderFactory.Create(customHeaderLifetime));
                            });

                            // Listen to back-end models' properties changes,
                            // status bar should not handle them directly
                            var stateUpdateEvent = threading.GroupingEvents.CreateEvent(ctLifetime, nameof(UpdateIndicator), 100.Milliseconds(), Rgc.Guard, UpdateIndicator);

                            // All three sources fire one grouping event with a 100 ms window, so a
                            // burst of changes leads to batched UpdateIndicator calls rather than
                            // one call per change.
                            mySolutionBuilderMaintainer.IsRunning.Change.Advise(ctLifetime, stateUpdateEvent.FireIncoming);
                            myContinuousTestingMaintainer.IsTestsRunning.Change.Advise(ctLifetime, stateUpdateEvent.FireIncoming);
                            myContinuousTestingMaintainer.LastRun.Change.Advise(ctLifetime, stateUpdateEvent.FireIncoming);
                            // Change reports only later changes, so this first fire shows the
                            // values that were already present when the session appeared.
                            stateUpdateEvent.FireIncoming(); // Manually update indicator to prevent issues with GroupingEvent
                        });
                });
            });
        }

        #region PublicState

        public IProperty<bool> Enable { get; }
        public IProperty<CoverageIndicatorState> State { get; }
        public IProperty<RichTextBlock> Tooltip { get; }
        public IProperty<bool> UseCustomHeader { get; }
        public IProperty<BeControl> CustomHeader { get; }

        #endregion

        public bool NavigateToNextIssue()
        {
            // Short-circuits: failed-test navigation is tried only when there is no build error to
            // navigate to; the result is true if either one navigated.
            return mySolutionBuilderMaintainer.NavigateToNextBuildError() ||
                   myContinuousTestingMaintainer.NavigateToNextFailedTest();
        }

        public void NavigateToContinuousTestingSession()
        {
            myContinuousTestingMaintainer.OpenContinuousTestingSession();
        }

        private void ResetIndicator()
        {
            State.SetValue(Empty.Item1);
            Tooltip.SetValue(Empty.Item2);
        }

        private void UpdateIndicator()
        {
            // The indicator counts as in progress while either a build or a test run is running.
            var inProgress = mySolutionBuilderMaintainer.IsRunning.GetValue() || myContinuousTestingMaintainer.IsTestsRunning.GetValue();
            var runResult = myContinuousTestingMaintainer.LastRun.GetValue();
            (var newState, var tooltip) = GetNewState(State.GetValue(), inProgress, runResult);
            State.SetValue(newState);
            Tooltip.SetValue(tooltip);
        }

        /// <summary>
        /// Priority is build failure, then failed tests, then passed tests, and otherwise the
        /// current base state is kept. The in-progress form is applied last. Example: FailedTests =
        /// 3 with a test run active gives Failed, then InProgressFailed, with the plural tooltip
        /// formatted with 3.
        /// </summary>
        private (CoverageIndicatorState state, RichTextBlock tooltip) GetNewState(CoverageIndicatorState currentState, bool inProgress, RunResult runResult)
        {
            CoverageIndicatorState newState;
            string statusTest;

            // Override run status with errors in code
            if (runResult.BuildFailed)
            {
                // A failed build overrides any test counts in the same result.
                newState = CoverageIndicatorState.Failed;
                statusTest = Strings.StatusBarIndicator_Tooltip_BuildFailed;
            }
            else if (runResult.FailedTests > 0)
            {
                newState = CoverageIndicatorState.Failed;
                // One failure uses the singular string; any larger count uses the plural format
                // with the count.
                statusTest = runResult.FailedTests == 1
                    ? Strings.StatusBarIndicator_Tooltip_TestFailed
                    : Strings.StatusBarIndicator_Tooltip_TestsFailed.FormatEx(runResult.FailedTests);
            }
            else if (runResult.PassedTests > 0)
            {
                newState = CoverageIndicatorState.Success;
                statusTest = runResult.PassedTests == 1
                    ? Strings.StatusBarIndicator_Tooltip_TestPassed
                    : Strings.StatusBarIndicator_Tooltip_TestsPassed.FormatEx(runResult.PassedTests);
            }
            else
            {
                // With no build failure and no counts, the base result is kept, so
                // InProgressSuccess with nothing running finishes as Success and shows the bare
                // label.
                newState = currentState;
                statusTest = string.Empty;
            }

            // Runs after the branches so that each branch gets the same progress handling,
            // whatever base state it chose.
            newState = inProgress
                ? newState.ToInProgressState()
                : newState.ToFinishState();

            return (newState, MakeTooltip(statusTest));
        }

        private static RichTextBlock MakeTooltip(string statusText)
        {
            // An empty or whitespace status gives the bare label; any other text is appended after
            // the label and a colon.
            return new RichTextBlock(string.IsNullOrWhiteSpace(statusText) ? "dotCover" : $"dotCover: {statusText}");
        }
    }
}
