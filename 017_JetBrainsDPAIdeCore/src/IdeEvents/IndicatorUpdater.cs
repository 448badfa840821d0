/*
 * Drives the status-bar indicator. It joins the issue counts, the presented processing state and
 * whether the collector host is running, and pushes each combined value to
 * DpaHost.UpdateIndicator.
 */
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using DPA.Core.DataCollector;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Application.Settings;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    [UsedImplicitly]
    public class IndicatorUpdater
    {
        public IndicatorUpdater(IndicatorIssuesCount indicatorIssuesCount,
            PresentingProcessingStateProvider presentingProcessingStateProvider, DpaHost dpaHost,
            IPresentationCollectorHost presentationCollectorHost, [NotNull] ISettingsStore settingsStore,
            Lifetime lifetime)
        {
            // The host-running flag is turned into a data provider tied to this lifetime so that
            // it can be combined. The three values are packed into nested pairs and handed to the
            // subscriber as separate arguments.
            indicatorIssuesCount.Count
                .Combine(presentingProcessingStateProvider.ProcessingState,
                    presentationCollectorHost.HostIsRunning.ToDataProvider(lifetime),
                    (c, s, e) => Pair.Of(Pair.Of(c, s), e))
                .Subscribe(lifetime, (issuesCount, state, etwHostIsRunning) =>
                {
                    dpaHost.UpdateIndicator(etwHostIsRunning, state, issuesCount.IssuesCount,
                        issuesCount.AllocationIssuesCount, issuesCount.SqlIssuesCount, issuesCount.AspIssuesCount, 0.5);
                });
        }
    }
}
