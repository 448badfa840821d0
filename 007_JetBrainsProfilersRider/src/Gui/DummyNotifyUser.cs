/*
 * Notification sink that drops every notification, ignoring both the notification and its
 * lifetime.
 */
using JetBrains.dotMemory.Presentation.Standalone.Notifications;
using JetBrains.Lifetimes;

namespace JetBrains.Profilers.Rider.Gui
{
  public class DummyNotifyUser : INotifyUser
  {
    public void AddNotification(Lifetime lifetime, Notification notification)
    {
    }
  }
}
