/*
 * Publishes the analysis status-bar indicator to the frontend model as a StatusBarInfo that holds
 * icons, tooltip text, the issue counts and a StatusBarState. While the host's lifetime lives, the
 * indicator shows a ready text. When the lifetime ends, it shows a disabled text. Both use the off
 * icon and zero counts. UpdateIndicator replaces that value with one derived from the processing
 * state, whether the collector host runs, and the issue count.
 */
using System;
using JetBrains.Annotations;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using JetBrains.Util;
using DPA.Core.Resources;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    [UsedImplicitly]
    public class DpaHost
    {
        private readonly DpaModel myModel;
        private readonly IconHostBase myIconHost;

        public static readonly string DynamicProgramAnalysis = Strings.DynamicProgramAnalysis;

        public DpaHost(Lifetime lifetime, DpaModel model, IconHostBase iconHost, ISolution solution)
        {
            myModel = model;
            myIconHost = iconHost;

            // Bracket runs the first action now and the second when the lifetime terminates, so
            // the indicator is left in a disabled state after shutdown.
            lifetime.Bracket(() => { UpdateStatusBarInfo(string.Format(Strings.DpaStatus_IsReady_Template, DynamicProgramAnalysis)); },
                () => { UpdateStatusBarInfo(string.Format(Strings.DpaStatus_IsDisabled_Template, DynamicProgramAnalysis)); });
        }

        public void UpdateIndicator(bool etwHostIsRunning, global::DPA.Core.Processing.ProcessingState state, int issuesCount,
            int allocationIssuesCount, int sqlIssuesCount, int aspIssuesCount, double progress)
        {
            // Only the total count chooses the text, icons and state. The per-category counts are
            // passed through unchanged.
            var (text, iconIds, statusBarState) = GetStatus(etwHostIsRunning, state, issuesCount);

            // The icon host converts each icon id into the frontend's icon representation before
            // the value is sent.
            myModel.StatusBarInfo.Value =
                new StatusBarInfo(iconIds.ToList(icon => myIconHost.Transform(icon)), text, issuesCount,
                    allocationIssuesCount, sqlIssuesCount, aspIssuesCount, statusBarState);
        }

        private static (string Text, IconId[] Icons, StatusBarState State) GetStatus(bool etwHostIsRunning,
            global::DPA.Core.Processing.ProcessingState state, int issuesCount)
        {
            string IssuesFound(int count) =>
                string.Format(Strings.DpaStatus_FoundIssues_Template, DynamicProgramAnalysis, Strings.Choice(Strings.Issue_Plural, count));

            string InProgress() => string.Format(Strings.DpaStatus_InProgress_Template, DynamicProgramAnalysis);

            // In Processing, the text shows the issue count once any are found, otherwise an
            // in-progress text, together with the progress animation. In Ready with the host not
            // running, it shows an inactive text. In Ready with the host running, it shows the
            // count: one or more issues give the error icon and ERROR, and zero gives the
            // no-errors icon and OK. Any other state throws.
            switch (state)
            {
                case global::DPA.Core.Processing.ProcessingState.Processing:
                    return (issuesCount > 0 ? IssuesFound(issuesCount) : InProgress(),
                        DpaIndicatorRoundImages.ourProgressAnimationImages,
                        StatusBarState.IN_PROGRESS);
                case global::DPA.Core.Processing.ProcessingState.Ready:
                    if (!etwHostIsRunning)
                        return (string.Format(Strings.DpaStatus_Inactive_Template, DynamicProgramAnalysis),
                            new[] {DpaIndicatorRoundImages.ourEtwHostNotRunningImage},
                            StatusBarState.DISABLED_BY_REMOTE_OR_ADMIN);

                    return (IssuesFound(issuesCount), new[]
                    {
                        issuesCount > 0 ? DpaIndicatorRoundImages.ourFinsihedErrorsImage : DpaIndicatorRoundImages.ourFinsihedNoErrorsImage
                    }, issuesCount > 0 ? StatusBarState.ERROR : StatusBarState.OK);

                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }


        public static string IsNotActiveText() =>
            string.Format(Strings.DpaStatus_InactiveEtw_Template, DynamicProgramAnalysis);

        private static IconId[] GetDisabledIcon()
        {
            return new[] {DpaIndicatorRoundImages.ourOffImage};
        }

        private void UpdateStatusBarInfo(string tooltip)
        {
            var list = GetDisabledIcon().ToList(icon => myIconHost.Transform(icon));
            myModel.StatusBarInfo.Value = new StatusBarInfo(list, tooltip, 0, 0, 0, 0, StatusBarState.DISABLED);
        }
    }
}
