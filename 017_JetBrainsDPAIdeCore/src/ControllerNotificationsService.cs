/*
 * Shows two one-time notifications, each gated by its own application-wide settings flag. One
 * appears when the collector host reports that it is not running. The other appears when a session
 * fails to start with error code 1450. Each handler sets its flag to false after showing, so the
 * notification does not come back in later sessions while the flag stays false.
 */
using System;
using DPA.Core.DataCollector;
using DPA.Core.Processing;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core
{
  [UsedImplicitly]
  public class ControllerNotificationsService
  {
    public ControllerNotificationsService(ISettingsStore settingsStore, IPresentationCollectorHost presentationCollectorHost, ISessionSignals sessionSignals, INotificationsPublisher notificationsPublisher, Lifetime lifetime) {
      IContextBoundSettingsStoreLive settingsLive = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      if (settingsLive.GetValue<DpaSettings, bool>(DpaSettings.IsNoEtwHostNotificationEnabledExpr))
        presentationCollectorHost.HostIsRunning.AdviseUntil<bool>(lifetime, isRunning => {
          if (!isRunning) {
            notificationsPublisher.ShowNoEtwHostNotification();
            settingsLive.SetValue<DpaSettings, bool>(DpaSettings.IsNoEtwHostNotificationEnabledExpr, false);
          }
          return !isRunning;
        });
      if (!settingsLive.GetValue<DpaSettings, bool>(DpaSettings.IsInsufficientResourceEtwNotificationEnabledExpr))
        return;
      sessionSignals.SessionStartErrorSignal.Advise(lifetime, errorCode => {
        if (errorCode != 1450)
          return;
        notificationsPublisher.ShowInsufficientResourceEtwNotification();
        settingsLive.SetValue<DpaSettings, bool>(DpaSettings.IsInsufficientResourceEtwNotificationEnabledExpr, false);
      });
    }
  }
}
