/*
 * Keeps the solution coverage window's notifications as an observable set of type and text pairs.
 * Each operation notification removes itself when its task ends.
 */
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.dotCover.Interactive.Core.Progress.Session.Presenter;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Presenter
{
  /// <summary>
  /// The notifications the solution coverage window shows: each with its type and text.
  /// </summary>
  public interface ISolutionCoverageNotificationsSink
  {
    IViewableSet<Pair<NotificationType, string>> Notifications { get; }
    /// <summary>Shows the operation's notification until the task ends.</summary>
    void AddOperationNotification(string text, Task task);
  }

  [SolutionComponent]
  internal class SolutionCoverageNotificationsSink : ISolutionCoverageNotificationsSink
  {
    private readonly ViewableSet<Pair<NotificationType, string>> myNotifications = new ViewableSet<Pair<NotificationType, string>>();

    public IViewableSet<Pair<NotificationType, string>> Notifications => myNotifications;

    public void AddOperationNotification(string text, Task task)
    {
      // Tagged as Operation, so the window can tell it apart from Info, Warning and Error results.
      var notification = new Pair<NotificationType, string>(NotificationType.Operation, text);
      myNotifications.Add(notification);
      // The continuation has no outcome condition, so it removes the pair whether the task
      // completes, faults or is cancelled. It runs on the completing thread, and at once if the
      // task has already finished.
      task.ContinueWith(_ => myNotifications.Remove(notification), TaskContinuationOptions.ExecuteSynchronously);
    }
  }
}
