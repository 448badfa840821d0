/*
 * Shows a single issues notification when processing is Ready and at least one issue has been
 * found, but only if the application-wide setting for it is enabled; it then turns that setting
 * off.
 */
using System;
using DPA.Core.Processing;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core
{
  [UsedImplicitly]
  public class DpaNotificationsService
  {
    public DpaNotificationsService(ISettingsStore settingsStore, ScopeProcessingState scopeProcessingState, IndicatorIssuesCount indicatorIssuesCount, INotificationsPublisher notificationsPublisher, Lifetime lifetime) {
      IContextBoundSettingsStoreLive settingsLive = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      if (!settingsLive.GetValue<DpaSettings, bool>(DpaSettings.IsIssuesNotificationEnabledExpr))
        return;
      // The state is moved to the main thread and paired with the issue counts, and SubscribeOnce
      // fires on the first matching pair. For example, Ready with 3 SQL issues and none of the
      // other kinds calls ShowIssuesNotification(false, true, false).
      scopeProcessingState.State.SwitchToMainThread<ProcessingState>().Combine<ProcessingState, IndicatorIssuesCount.IssuesCounts>(indicatorIssuesCount.Count).SubscribeOnce<Pair<ProcessingState, IndicatorIssuesCount.IssuesCounts>>(lifetime, pair => pair.First == ProcessingState.Ready && pair.Second.IssuesCount != 0, pair => {
        notificationsPublisher.ShowIssuesNotification(pair.Second.AllocationIssuesCount != 0, pair.Second.SqlIssuesCount != 0, pair.Second.AspIssuesCount != 0);
        settingsLive.SetValue<DpaSettings, bool>(DpaSettings.IsIssuesNotificationEnabledExpr, false);
      });
    }
  }
}
