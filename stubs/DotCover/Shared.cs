// Stand-in for the coverage engine's shared helpers (JetBrains.dotCover.Shared.Logging,
// JetBrains.Common.Util): logging of exceptions and the message shown for a failure.
using System;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.Util;

namespace JetBrains.dotCover.Shared.Logging
{
  public static class DotCoverLoggerEx
  {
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
