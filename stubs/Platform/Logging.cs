// Stand-in for the platform's logger (JetBrains.Util.ILogger, JetBrains.Util.Logging.Logger): the
// diagnostics log with the level helpers the parts call.
using System;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public interface ILogger : ILog
  {
    void Trace(string message);
    void Verbose(string message);
    void Info(string message);
    void Warn(string message);
    void Warn(Exception exception, string message = null);
    void Error(string message);
    void Error(Exception exception, string message = null);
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

    public void Trace(string message) => Log(LoggingLevel.TRACE, message);
    public void Verbose(string message) => Log(LoggingLevel.VERBOSE, message);
    public void Info(string message) => Log(LoggingLevel.INFO, message);
    public void Warn(string message) => Log(LoggingLevel.WARN, message);
    public void Warn(Exception exception, string message = null) => Log(LoggingLevel.WARN, message ?? exception.Message, exception);
    public void Error(string message) => Log(LoggingLevel.ERROR, message);
    public void Error(Exception exception, string message = null) => Log(LoggingLevel.ERROR, message ?? exception.Message, exception);
  }
}
