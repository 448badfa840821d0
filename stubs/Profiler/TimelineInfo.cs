// Stand-in for the profiler engine's timeline profiling options (JetBrains.Profiler.Windows.Info):
// the flags that the profiler configuration nodes bind to.
namespace JetBrains.Profiler.Windows.Info
{
  public class TimelineInfo
  {
    public bool ProfileNative { get; set; }
    public bool LoadPdb { get; set; }
  }
}
