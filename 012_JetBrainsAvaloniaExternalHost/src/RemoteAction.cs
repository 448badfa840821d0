/*
 * Holds one process-wide RemoteAction built around the backend action model. Initialize must run
 * before Instance is read, and the launcher calls it during startup.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host;

public sealed class RemoteAction
{
  private static RemoteAction? _instance;

  /// <summary>
  /// Returns an instance of <see cref="RemoteAction"/> if it has been initialized, throws <see cref="InvalidOperationException"/> otherwise
  /// </summary>
  public static RemoteAction Instance
  {
    get
    {
      if (_instance == null)
      {
        throw new InvalidOperationException("Remote action model has not been yet initialized");
      }

      return _instance;
    }
  }

  private readonly ExternalActionBackendModel _backendActionModel;

  private RemoteAction(
    [NotNull] ExternalActionBackendModel backendActionModel)
  {
    _backendActionModel = backendActionModel ?? throw new ArgumentNullException(nameof(backendActionModel));
  }

  /// <summary>
  /// Each call replaces the previous instance. A null model throws from the constructor and leaves
  /// the current instance untouched.
  /// </summary>
  internal static void Initialize([NotNull] ExternalActionBackendModel backendActionModel)
  {
    _instance = new RemoteAction(backendActionModel);
  }
}
