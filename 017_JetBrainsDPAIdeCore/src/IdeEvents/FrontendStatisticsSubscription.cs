/*
 * Forwards usage statistics reported by the frontend to the usage collector. For the given
 * lifetime, the constructor subscribes to four signals on the model's statistics object. The
 * cancellation signal carries a run type and a reason, which are mapped from the frontend enums to
 * the core enums before being recorded.
 */
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using System;
using JetBrains.Annotations;
using DPA.Core.ShellComponents;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    [UsedImplicitly]
    public class FrontendStatisticsSubscription
    {
        public FrontendStatisticsSubscription(
            DpaModel dpaModel,
            IDpaUsagesCollector solutionUsagesCollector,
            Lifetime lifetime)
        {
            // The statistics object is read once here, and the subscriptions below are attached to
            // this instance.
            var dpaStatistics = dpaModel.Statistics.Value;
            dpaStatistics.ReportDpaCancelled.Advise(lifetime, dpaCancelledArgs =>
            {
                solutionUsagesCollector.DpaRunCancelled(ConvertRunType(dpaCancelledArgs.RunType),
                    ConvertDpaCancelReason(dpaCancelledArgs.Reason));
            });

            // The payload of these three signals is ignored; each occurrence only calls the
            // matching collector method.
            dpaStatistics.IssuesNotificationShown.Advise(lifetime, _ => solutionUsagesCollector.IssuesNotificationShown());
            dpaStatistics.IssuesFromNotificationOpened.Advise(lifetime, _ => solutionUsagesCollector.IssuesFromNotificationOpened());
            dpaStatistics.HelpFromNotificationOpened.Advise(lifetime, _ => solutionUsagesCollector.HelpFromNotificationOpened());
        }

        private static global::DPA.Core.Session.DpaCancelReason ConvertDpaCancelReason(JetBrains.Rider.Model.DpaCancelReason dpaCancelReason)
        {
            // Maps each known frontend cancel reason to the core reason of the same name. An
            // unmapped value throws ArgumentOutOfRangeException inside the signal handler.
            switch (dpaCancelReason)
            {
                case JetBrains.Rider.Model.DpaCancelReason.UserRequest:
                    return global::DPA.Core.Session.DpaCancelReason.UserRequest;
                case JetBrains.Rider.Model.DpaCancelReason.EtwSessionIsNoMoreAvailable:
                    return global::DPA.Core.Session.DpaCancelReason.EtwSessionIsNoMoreAvailable;
                default:
                    throw new ArgumentOutOfRangeException(nameof(DpaCancelledArgs.Reason));
            }
        }

        private static global::DPA.Core.ShellComponents.ExecutionType ConvertRunType(JetBrains.Rider.Model.RunType runType)
        {
            // Run and Debug map one-to-one; any other run type throws.
            switch (runType)
            {
                case JetBrains.Rider.Model.RunType.Run:
                    return global::DPA.Core.ShellComponents.ExecutionType.Run;
                case JetBrains.Rider.Model.RunType.Debug:
                    return global::DPA.Core.ShellComponents.ExecutionType.Debug;
                default:
                    throw new ArgumentOutOfRangeException(nameof(runType), runType, null);
            }
        }
    }
}
