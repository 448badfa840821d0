/*
 * Lists why a collector session stopped; Unknown is 0, so an unset value reads as Unknown.
 */
namespace DPA.Core.DataCollector
{
    public enum CollectorSessionStopReason
    {
        Unknown,
        Profiler
    }
}
