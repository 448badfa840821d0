using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.EventCounters
{
  /// <summary>
  /// An incrementing counter's reading: provider name, name, display name and display units
  /// (strings), then the increment over the interval (double).
  /// </summary>
  public readonly struct SumEventCounter
  {
    public SumEventCounter(DateTime timestamp, IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      Timestamp = timestamp;
      ProviderName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Name = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      DisplayName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      DisplayUnits = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Increment = reader.ReadDouble();
    }

    public DateTime Timestamp { get; }
    public string ProviderName { get; }
    public string Name { get; }
    public string DisplayName { get; }
    public string DisplayUnits { get; }
    public double Increment { get; }
  }

  /// <summary>
  /// A polling counter's reading: the same strings as SumEventCounter, then the mean (double).
  /// </summary>
  public readonly struct MeanEventCounter
  {
    public MeanEventCounter(DateTime timestamp, IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      Timestamp = timestamp;
      ProviderName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Name = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      DisplayName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      DisplayUnits = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Mean = reader.ReadDouble();
    }

    public DateTime Timestamp { get; }
    public string ProviderName { get; }
    public string Name { get; }
    public string DisplayName { get; }
    public string DisplayUnits { get; }
    public double Mean { get; }
  }
}
