// Stand-in for the platform's logger (JetBrains.Util.ILogger, JetBrains.Util.Logging.Logger): the
// diagnostics log with the level helpers the parts call.
using System;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public interface ILogger : ILog
  {
    void Log(LogEvent logEvent);
  }

  /// <summary>The level helpers: each makes an event for the logger's own Log(LogEvent).</summary>
  public static class LoggerEx
  {
    private static void Log(ILogger logger, LoggingLevel level, string message, Exception exception = null) =>
      logger.Log(new LogEvent(logger.Category, level, message, exception));

    public static void Trace(this ILogger logger, string message) => Log(logger, LoggingLevel.TRACE, message);
    public static void Verbose(this ILogger logger, string message) => Log(logger, LoggingLevel.VERBOSE, message);
    public static void Info(this ILogger logger, string message) => Log(logger, LoggingLevel.INFO, message);
    public static void Warn(this ILogger logger, string message) => Log(logger, LoggingLevel.WARN, message);
    public static void Warn(this ILogger logger, Exception exception, string message = null) => Log(logger, LoggingLevel.WARN, message ?? exception.Message, exception);
    public static void Error(this ILogger logger, string message) => Log(logger, LoggingLevel.ERROR, message);
    public static void Error(this ILogger logger, Exception exception, string message = null) => Log(logger, LoggingLevel.ERROR, message ?? exception.Message, exception);
  }
}

namespace JetBrains.Util.Logging
{
  public class Logger : TextLog, ILogger
  {
    private Logger(string category) : base(category) { }

    public static ILogger GetLogger(string category) => new Logger(category);
    public static ILogger GetLogger(Type type) => GetLogger(type.FullName);
    public static ILogger GetLogger<T>() => GetLogger(typeof(T));

    public void Log(LogEvent logEvent) => Log(logEvent.Level, logEvent.Message, logEvent.Exception);
  }
}
