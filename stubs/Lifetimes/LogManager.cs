// Stand-in for the platform's log manager (JetBrains.Diagnostics side of the logging): listeners
// added for a lifetime receive every event at or above their level that any log writes; an event
// made from its text alone, and writing an event to a log.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Diagnostics
{
  /// <summary>Where the failure that an exception reports came from.</summary>
  public enum ExceptionOrigin { Algorithmic, OuterWorld, Frontend, NonUserCode, ExternalSymbol }

  public class LogEvent
  {
    public LogEvent(string category, LoggingLevel level, string message, Exception exception, ExceptionOrigin origin = ExceptionOrigin.Algorithmic)
    {
      Category = category;
      Level = level;
      Message = message;
      Exception = exception;
      ExceptionOrigin = origin;
    }

    public string Category { get; }
    public LoggingLevel Level { get; }
    public string Message { get; }
    public Exception Exception { get; }
    public ExceptionOrigin ExceptionOrigin { get; }
    public string FullMessage => Exception == null ? Message : $"{Message}{Environment.NewLine}{Exception}";
  }

  public interface ILogEventListener
  {
    void OnLogEvent(LogEvent logEvent);
  }

  /// <summary>The logging configuration read from the product's log config file; the default one here.</summary>
  public class XmlLogConfigModel
  {
  }

  public class LogManager
  {
    public static LogManager Instance { get; } = new LogManager();

    private readonly List<KeyValuePair<ILogEventListener, LoggingLevel>> myListeners = new List<KeyValuePair<ILogEventListener, LoggingLevel>>();

    public XmlLogConfigModel Config { get; private set; } = new XmlLogConfigModel();

    public void SetConfig(XmlLogConfigModel config, bool testConfig) => Config = config;

    public void AddOmnipresentLogger(Lifetime lifetime, ILogEventListener listener, LoggingLevel level)
    {
      var entry = new KeyValuePair<ILogEventListener, LoggingLevel>(listener, level);
      lock (myListeners) myListeners.Add(entry);
      lifetime.OnTermination(() => { lock (myListeners) myListeners.Remove(entry); });
    }

    /// <summary>Sends the event to each listener whose level admits it.</summary>
    public void Publish(LogEvent logEvent)
    {
      KeyValuePair<ILogEventListener, LoggingLevel>[] listeners;
      lock (myListeners) listeners = myListeners.ToArray();
      foreach (var listener in listeners)
        if (logEvent.Level <= listener.Value)
          listener.Key.OnLogEvent(logEvent);
    }
  }

  /// <summary>A log at one level, given only when that level is enabled.</summary>
  public readonly struct LogWithLevel
  {
    private readonly ILog myLog;
    private readonly LoggingLevel myLevel;

    public LogWithLevel(ILog log, LoggingLevel level)
    {
      myLog = log;
      myLevel = level;
    }

    public void Log(string message) => myLog.Log(myLevel, message);
    public void Warn(string message) => myLog.Log(LoggingLevel.WARN, message);
  }

  public static class LogWithLevelEx
  {
    public static LogWithLevel? WhenTrace(this ILog log) => log.IsEnabled(LoggingLevel.TRACE) ? new LogWithLevel(log, LoggingLevel.TRACE) : (LogWithLevel?) null;
    public static LogWithLevel? WhenWarn(this ILog log) => log.IsEnabled(LoggingLevel.WARN) ? new LogWithLevel(log, LoggingLevel.WARN) : (LogWithLevel?) null;
  }

  public static class LogEventEx
  {
    extension(LogEvent)
    {
      public static LogEvent CreateWithMessage(LoggingLevel level, string category, string message) => new LogEvent(category, level, message, null);
    }

    public static void Log(this ILog log, LogEvent logEvent) => log.Log(logEvent.Level, logEvent.Message, logEvent.Exception);
  }
}
