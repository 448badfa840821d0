// Stand-in for the coverage engine's shared helpers (JetBrains.dotCover.Shared.Logging,
// JetBrains.Common.Util): logging of exceptions and the message shown for a failure.
using System;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;

namespace JetBrains.dotCover.Shared.Logging
{
  public static class LoggingUtils
  {
    /// <summary>Copies the profiler's log into this process's log.</summary>
    public static void EmbedProfilerLogIntoMainLog(string logFile, string logSource) =>
      JetBrains.Util.Logging.Logger.GetLogger(logSource).Verbose(System.IO.File.ReadAllText(logFile));

    public static void LogAggregatedException(this ILogger logger, AggregateException exception, bool localOnly = false)
    {
      foreach (var inner in exception.Flatten().InnerExceptions) logger.Log(LoggingLevel.ERROR, inner.Message, inner);
    }

  }
}

namespace JetBrains.Common.Util
{
  public static class ErrorsProcessingHelper
  {
    /// <summary>The message of the failure itself, not of the exceptions wrapping it.</summary>
    public static string GetErrorMessageByException(this Exception exception) =>
      exception is AggregateException aggregate ? string.Join("; ", aggregate.Flatten().InnerExceptions.Select(e => e.Message)) : exception.Message;
  }
}

namespace JetBrains.dotCover.Shared.Tasks
{
  using System.Threading.Tasks;

  public static class TaskLoggingEx
  {
    /// <summary>Logs the task's failure when it fails.</summary>
    public static void LogOnFaulted(this Task task, ILogger logger, bool localOnly = false) =>
      task.ContinueWith(t => logger.Log(LoggingLevel.ERROR, t.Exception.GetBaseException().Message, t.Exception), TaskContinuationOptions.OnlyOnFaulted);
  }
}

namespace JetBrains.dotCover.Shared { internal static class NamespaceMarker { } }
namespace JetBrains.dotCover.Shared.Testing { internal static class NamespaceMarker { } }
namespace JetBrains.dotCover.Workspace.Contract.UnitTesting.Model { internal static class NamespaceMarker { } }
namespace JetBrains.dotCover.Workspace.Contract.UnitTesting.Model.Structures { internal static class NamespaceMarker { } }
