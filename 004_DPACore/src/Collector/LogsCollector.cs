namespace DPA.Core.Collector
{
  /// <summary>
  /// Keeps the logs a collector wrote when it failed; the solution scope registers it for the older
  /// collector control, which stays out of the build.
  /// </summary>
  public interface ILogsCollector
  {
  }

  public class DefaultLogsCollector : ILogsCollector
  {
  }
}
