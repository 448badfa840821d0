namespace JetBrains.dotCover.Interactive.Core.Progress.Session.Presenter
{
  /// <summary>
  /// What a notification of a coverage window tells: an operation in progress, or a result.
  /// </summary>
  public enum NotificationType
  {
    Operation,
    Info,
    Warning,
    Error
  }
}
