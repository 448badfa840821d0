// Stand-in for the diagnostics part of the lifetimes library (JetBrains.Diagnostics): a leveled log
// written to standard error, and assertions.
using System;

namespace JetBrains.Diagnostics
{
  public enum LoggingLevel { OFF, FATAL, ERROR, WARN, INFO, VERBOSE, TRACE }

  public interface ILog
  {
    string Category { get; }
    bool IsEnabled(LoggingLevel level);
    void Log(LoggingLevel level, string message, Exception exception = null);
  }

  public class TextLog : ILog
  {
    public static LoggingLevel ourLevel = LoggingLevel.WARN;

    public TextLog(string category) { Category = category; }
    public string Category { get; }
    public bool IsEnabled(LoggingLevel level) => level <= ourLevel;

    public void Log(LoggingLevel level, string message, Exception exception = null)
    {
      if (IsEnabled(level))
        Console.Error.WriteLine($"{level} [{Category}] {message}{(exception == null ? "" : " " + exception)}");
      LogManager.Instance.Publish(new LogEvent(Category, level, message, exception));
    }
  }

  public static class Log
  {
    public static ILog GetLog(string category) => new TextLog(category);
    public static ILog GetLog(Type type) => GetLog(type.FullName);
    public static ILog GetLog<T>() => GetLog(typeof(T));
  }

  public static class LogEx
  {
    public static bool IsTraceEnabled(this ILog log) => log.IsEnabled(LoggingLevel.TRACE);

    /// <summary>Logs at trace level how long the work took, when the returned cookie is disposed.</summary>
    public static IDisposable PerformanceCookie(this ILog log, string name)
    {
      var watch = System.Diagnostics.Stopwatch.StartNew();
      return new Lifetimes.DisposeAction(() => log.Trace($"{name} took {watch.ElapsedMilliseconds} ms"));
    }

    /// <summary>Runs the action; its exception is logged as a warning and not rethrown.</summary>
    public static void CatchWarn(this ILog log, Action action)
    {
      try { action(); }
      catch (Exception e) { log.Warn(e); }
    }
    public static bool IsVerboseEnabled(this ILog log) => log.IsEnabled(LoggingLevel.VERBOSE);
    public static void Trace(this ILog log, string message) => log.Log(LoggingLevel.TRACE, message);
    public static void Verbose(this ILog log, string message) => log.Log(LoggingLevel.VERBOSE, message);
    public static void Info(this ILog log, string message) => log.Log(LoggingLevel.INFO, message);
    public static void Warn(this ILog log, string message) => log.Log(LoggingLevel.WARN, message);
    public static void Warn(this ILog log, Exception exception, string message = null) => log.Log(LoggingLevel.WARN, message ?? exception.Message, exception);
    public static void Error(this ILog log, string message) => log.Log(LoggingLevel.ERROR, message);
    public static void Error(this ILog log, Exception exception, string message = null) => log.Log(LoggingLevel.ERROR, message ?? exception.Message, exception);
  }

  public static class Assertion
  {
    public static void Assert(bool condition, string message = "Assertion failed")
    {
      if (!condition) throw new InvalidOperationException(message);
    }

    public static void Fail(string message) => throw new InvalidOperationException(message);

    public static T NotNull<T>(T value, string name) where T : class =>
      value ?? throw new ArgumentNullException(name);

    public static T NotNull<T>(T? value, string name = null) where T : struct =>
      value ?? throw new ArgumentNullException(name ?? "value");
  }

  public static class AssertionEx
  {
    public static T NotNull<T>(this T value, string message = null) where T : class =>
      value ?? throw new NullReferenceException(message ?? "Value is null");
  }
}
