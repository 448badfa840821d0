// Stand-in for the platform's logging helpers (JetBrains.Util, JetBrains.Util.Logging): the file
// log listener, exception logging and the cancellation test.
using System;
using System.IO;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public static class ExceptionLoggingEx
  {
    public static void LogException(this ILog log, Exception exception) => log.Log(LoggingLevel.ERROR, exception.Message, exception);

    /// <summary>True for a cancellation, also when it is wrapped in an aggregate or invocation exception.</summary>
    public static bool IsOperationCanceled(this Exception exception) =>
      exception is OperationCanceledException ||
      exception is AggregateException aggregate && aggregate.InnerExceptions.Count > 0 && aggregate.InnerExceptions[0].IsOperationCanceled() ||
      exception is System.Reflection.TargetInvocationException { InnerException: { } inner } && inner.IsOperationCanceled();
  }
}

namespace JetBrains.Util.Logging
{
  /// <summary>Appends each event as a line to a file.</summary>
  public class FileLogEventListener : ILogEventListener
  {
    private readonly FileSystemPath myPath;

    public FileLogEventListener(FileSystemPath path) { myPath = path; }

    public void OnLogEvent(LogEvent logEvent)
    {
      lock (this)
        File.AppendAllText(myPath.FullPath, $"{DateTime.Now:HH:mm:ss.fff} {logEvent.Level} [{logEvent.Category}] {logEvent.FullMessage}{Environment.NewLine}");
    }
  }
}
