using System.IO;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Collector
{
  /// <summary>
  /// Keeps the logs a collector wrote when it failed.
  /// </summary>
  public interface ILogsCollector
  {
    void CollectLogs(string logsDirectory);
  }

  /// <summary>
  /// Copies the collector's log files into the host's log.
  /// </summary>
  public class DefaultLogsCollector : ILogsCollector
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DefaultLogsCollector>();

    public void CollectLogs(string logsDirectory)
    {
      if (!Directory.Exists(logsDirectory)) return;
      foreach (var file in Directory.GetFiles(logsDirectory, "*.log"))
        ourLogger.Info($"Collector log {file}:\n{File.ReadAllText(file)}");
    }
  }
}
