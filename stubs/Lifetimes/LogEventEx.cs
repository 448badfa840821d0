// Stand-in for more of the diagnostics log (JetBrains.Diagnostics): an event made from its text alone,
// and writing an event to a log.
namespace JetBrains.Diagnostics
{
  public static class LogEventEx
  {
    extension(LogEvent)
    {
      public static LogEvent CreateWithMessage(LoggingLevel level, string category, string message) => new LogEvent(category, level, message, null);
    }

    public static void Log(this ILog log, LogEvent logEvent) => log.Log(logEvent.Level, logEvent.Message, logEvent.Exception);
  }
}
