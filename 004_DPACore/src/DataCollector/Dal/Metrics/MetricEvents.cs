/*
 * Decodes four metric records from a collector's stream section. Each constructor reads exactly
 * four strings in a fixed order, so the order of its assignments is the order of the bytes in the
 * stream, and a record must be read whole before the next one starts. Every string goes through
 * ReadUtf8String, so any field comes back null when its length is -1, and reading past the
 * published data throws EndOfStreamException.
 */
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Metrics
{
  /// <summary>
  /// The metric records all start with the meter name, instrument name and unit, then carry their
  /// value as text, the way the runtime publishes it.
  /// </summary>
  public readonly struct CounterRateValuePublished
  {
    /// <summary>
    /// The byte and char caches belong to the caller and are replaced only when too short, so one
    /// pair can serve a whole run of records. For example, a 10-byte name allocates a 16-byte
    /// cache, and a later 40-byte name grows it to 40.
    /// </summary>
    public CounterRateValuePublished(IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      MeterName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      InstrumentName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Unit = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      // Kept as text; nothing here parses it into a number.
      Rate = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }

    public string MeterName { get; }
    public string InstrumentName { get; }
    public string Unit { get; }
    public string Rate { get; }
  }

  public readonly struct GaugeValuePublished
  {
    public GaugeValuePublished(IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      MeterName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      InstrumentName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Unit = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      LastValue = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }

    public string MeterName { get; }
    public string InstrumentName { get; }
    public string Unit { get; }
    public string LastValue { get; }
  }

  /// <summary>
  /// Quantiles come as "0.5=v;0.95=v;0.99=v".
  /// </summary>
  public readonly struct HistogramValuePublished
  {
    public HistogramValuePublished(IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      MeterName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      InstrumentName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Unit = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      // Stored as the single string it arrives in; splitting it into its pairs is left to whoever
      // reads this struct.
      Quantiles = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }

    public string MeterName { get; }
    public string InstrumentName { get; }
    public string Unit { get; }
    public string Quantiles { get; }
  }

  public readonly struct UpDownCounterRateValuePublished
  {
    public UpDownCounterRateValuePublished(IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      MeterName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      InstrumentName = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Unit = reader.ReadUtf8String(ref bytesCache, ref charsCache);
      Value = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }

    public string MeterName { get; }
    public string InstrumentName { get; }
    public string Unit { get; }
    public string Value { get; }
  }
}
