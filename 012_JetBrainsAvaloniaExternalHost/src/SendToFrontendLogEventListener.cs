/*
 * Forwards log events from this process to the frontend as protocol messages. IsApplicable filters
 * each event first, then its level is mapped to an entry type. The resulting message is fired
 * later on the scheduler passed in, not on the thread that logged.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Rider.Model;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host;

/// <summary>
/// Sends Avalonia logging info to a frontend process via <see cref="ExternalAppLoggerModel"/>
/// </summary>
/// <remarks>
/// Public and non-internal to allow extending its behavior by inheritance to create packaged version of AER app
/// </remarks>
public class SendToFrontendLogEventListener : ILogEventListener
{
  [NotNull] private readonly ExternalAppLoggerModel _loggerModel;
  [NotNull] private readonly IScheduler _rdScheduler;

  public SendToFrontendLogEventListener(
    [NotNull] ExternalAppLoggerModel loggerModel,
    [NotNull] IScheduler rdScheduler)
  {
    _loggerModel = loggerModel ?? throw new ArgumentNullException(nameof(loggerModel));
    _rdScheduler = rdScheduler ?? throw new ArgumentNullException(nameof(rdScheduler));
  }

  /// <summary>
  /// The checks run in order: cancellation exceptions and events that came from the frontend are
  /// rejected first, then only OFF, FATAL and ERROR pass. For example, a WARN event returns false,
  /// and an undefined level throws. Subclasses may override this filter.
  /// </summary>
  protected virtual bool IsApplicable(LogEvent logEvent)
  {
    if (logEvent.Exception is { } exception &&
        exception.IsOperationCanceled())
    {
      return false;
    }

    // Logs from the frontend process shouldn't be sent back to frontend
    if (logEvent.ExceptionOrigin == ExceptionOrigin.Frontend)
    {
      return false;
    }

    return logEvent.Level switch
    {
      LoggingLevel.OFF => true,
      LoggingLevel.FATAL => true,
      LoggingLevel.ERROR => true,
      LoggingLevel.WARN => false,
      LoggingLevel.INFO => false,
      LoggingLevel.VERBOSE => false,
      LoggingLevel.TRACE => false,
      _ => throw new ArgumentOutOfRangeException(),
    };
  }

  /// <summary>
  /// This is only called after IsApplicable, so with the default filter the result is always Error.
  /// The other branches matter only to subclasses that let more levels through.
  /// </summary>
  private static ExternalLogEntryType MapLogType(LoggingLevel level)
  {
    return level switch
    {
      LoggingLevel.OFF => ExternalLogEntryType.Error,
      LoggingLevel.FATAL => ExternalLogEntryType.Error,
      LoggingLevel.ERROR => ExternalLogEntryType.Error,
      LoggingLevel.WARN => ExternalLogEntryType.Warning,
      LoggingLevel.INFO => ExternalLogEntryType.Information,
      LoggingLevel.VERBOSE => ExternalLogEntryType.Verbose,
      LoggingLevel.TRACE => ExternalLogEntryType.Trace,
      _ => throw new ArgumentOutOfRangeException()
    };
  }

  public void OnLogEvent(LogEvent logEvent)
  {
    if (!IsApplicable(logEvent))
    {
      return;
    }

    var type = MapLogType(logEvent.Level);
    // A null full message is sent as an empty string.
    var logEntry = new ExternalLogEntry(logEvent.FullMessage ?? string.Empty, type);
    _rdScheduler.Queue(() => _loggerModel.Message.Fire(logEntry));
  }
}
