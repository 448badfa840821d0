namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Runtime of the profiled application; the profiler configuration picks its option group by it.
  /// </summary>
  public enum Runtime
  {
    NetCore,
    Mono,
    Unity
  }
}
