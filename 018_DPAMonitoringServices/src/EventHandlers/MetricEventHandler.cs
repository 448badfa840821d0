/*
 * Turns published CLR metric events into Counter values and fires them on a shared signal.
 * Subscribe attaches one handler per event kind for the given lifetime. Each handler drops the
 * event if its meter or instrument is disabled in the configuration, or if its value can't be
 * parsed. It then fires a Counter rounded to two decimals. Histograms give three counters, for the
 * 50th, 95th and 99th percentiles.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.Session;
using DPA.Monitoring.Counters;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services.EventHandlers;

public sealed class MetricEventHandler
{
    /// <summary>
    /// Bounds every subscription made in Subscribe; when it terminates, the handlers are detached.
    /// </summary>
    private readonly Lifetime myLifetime;
    private readonly ISignal<Counter> myCounterSignal;
    private readonly CounterProducerConfiguration myConfig;

    public MetricEventHandler(Lifetime lifetime, ISignal<Counter> counterSignal, CounterProducerConfiguration config)
    {
        this.myLifetime = lifetime;
        this.myCounterSignal = counterSignal;
        this.myConfig = config;
    }
    
    /// <summary>
    /// Returns this so creation and subscription can be chained. Calling it twice on one source
    /// advises each handler twice, so each event would fire twice.
    /// </summary>
    public MetricEventHandler Subscribe(IClrEvents source)
    {
        source.OnCounterRateValuePublished.Advise(this.myLifetime, this.OnCounterRateValuePublished);
        source.OnGaugeValuePublished.Advise(this.myLifetime, this.OnGaugeValuePublished);
        source.OnHistogramValuePublished.Advise(this.myLifetime, this.OnHistogramValuePublished);
        source.OnUpDownCounterRateValuePublished.Advise(this.myLifetime, this.OnUpDownCounterRateValuePublished);

        return this;
    }
    
    private void OnCounterRateValuePublished(CounterRateValuePublished counterRateValuePublished)
    {
        // The enabled check runs before parsing, so disabled metrics never pay for parsing.
        if (!this.IsMetricEnabled(counterRateValuePublished.MeterName, counterRateValuePublished.InstrumentName)) return;
        // Parsing uses the invariant culture, so "1,234.5" gives 1234.5, and a trailing sign is
        // accepted, so "5-" gives -5. An unparsable rate drops the event silently.
        if (!double.TryParse(counterRateValuePublished.Rate, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out var rate)) return;
                
        // Math.Round(3.14159, 2) gives 3.14.
        var counter = new Counter(
            counterRateValuePublished.MeterName, counterRateValuePublished.InstrumentName, 
            counterRateValuePublished.Unit, Math.Round(rate, 2)
        );
        this.myCounterSignal.Fire(counter);
    }
    
    private void OnGaugeValuePublished(GaugeValuePublished gaugeValuePublished)
    {
        if (!this.IsMetricEnabled(gaugeValuePublished.MeterName, gaugeValuePublished.InstrumentName)) return;
        // A gauge reports its LastValue rather than a rate.
        if (!double.TryParse(gaugeValuePublished.LastValue, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out var rate)) return;
                
        var counter = new Counter(
            gaugeValuePublished.MeterName, gaugeValuePublished.InstrumentName, 
            gaugeValuePublished.Unit, Math.Round(rate, 2)
        );
        this.myCounterSignal.Fire(counter);
    }
    
    private void OnHistogramValuePublished(HistogramValuePublished histogramValuePublished)
    {
        if (!this.IsMetricEnabled(histogramValuePublished.MeterName, histogramValuePublished.InstrumentName)) return;
        // Without quantiles, nothing is fired for this histogram.
        if (string.IsNullOrEmpty(histogramValuePublished.Quantiles)) return;
                
        var quantiles = ParseQuantiles(histogramValuePublished.Quantiles.AsSpan());

        // The percentile is folded into the unit field: unit "ms" gives "Percentile=50,ms", and an
        // empty unit gives just "Percentile=50".
        var counter50 = new Counter(
            histogramValuePublished.MeterName, histogramValuePublished.InstrumentName, 
            string.IsNullOrEmpty(histogramValuePublished.Unit) 
                ? "Percentile=50" 
                : $"Percentile=50,{histogramValuePublished.Unit}", 
            Math.Round(quantiles.Value50, 2)
        );
        this.myCounterSignal.Fire(counter50);

        var counter95 = new Counter(
            histogramValuePublished.MeterName, histogramValuePublished.InstrumentName,
            string.IsNullOrEmpty(histogramValuePublished.Unit) 
                ? "Percentile=95" 
                : $"Percentile=95,{histogramValuePublished.Unit}", 
            Math.Round(quantiles.Value95, 2)
        );
        this.myCounterSignal.Fire(counter95);
        
        var counter99 = new Counter(
            histogramValuePublished.MeterName, histogramValuePublished.InstrumentName,
            string.IsNullOrEmpty(histogramValuePublished.Unit) 
                ? "Percentile=99" 
                : $"Percentile=99,{histogramValuePublished.Unit}", 
            Math.Round(quantiles.Value99, 2)
        );
        this.myCounterSignal.Fire(counter99);
    }

    private readonly record struct Quantiles(
        [UsedImplicitly] double Value50,
        [UsedImplicitly] double Value95,
        [UsedImplicitly] double Value99
    );

    /// <summary>
    /// Expects at least two ';' separators and reads the three segments by position, not by key.
    /// For example, "0.5=1.2;0.95=3.4;0.99=5.6" gives 1.2, 3.4 and 5.6. With fewer separators,
    /// IndexOf returns -1 and the slice throws.
    /// </summary>
    private static Quantiles ParseQuantiles(ReadOnlySpan<char> quantiles)
    {
        var sepIndex = quantiles.IndexOf(';');
        var value50 = ParsePair(quantiles[..sepIndex].Trim());
        
        quantiles = quantiles[(sepIndex + 1)..];
        sepIndex = quantiles.IndexOf(';');
        var value95 = ParsePair(quantiles[..sepIndex].Trim());
        
        quantiles = quantiles[(sepIndex + 1)..];
        // The last segment is not trimmed here, but ParsePair trims the value after '='.
        var value99 = ParsePair(quantiles);

        return new Quantiles(value50, value95, value99);
    }

    /// <summary>
    /// Takes whatever follows the first '=', so "0.95=3.4" gives 3.4. Without an '=', sep + 1 is 0
    /// and the whole text is parsed. A value that can't be parsed yields 0 instead of dropping the
    /// event.
    /// </summary>
    private static double ParsePair(ReadOnlySpan<char> pair)
    {
        var sep = pair.IndexOf('=');
        var value = pair[(sep + 1)..].Trim();

        return double.TryParse(value.ToString(), NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out var ret) ? ret : 0d;
    }
    
    private void OnUpDownCounterRateValuePublished(UpDownCounterRateValuePublished upDownCounterRateValuePublished)
    {
        if (!this.IsMetricEnabled(upDownCounterRateValuePublished.MeterName, upDownCounterRateValuePublished.InstrumentName)) return;
        // Same parse rules as the rate handler; a failed parse drops the event.
        if (!double.TryParse(upDownCounterRateValuePublished.Value, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out var value)) return;
                
        var counter = new Counter(
            upDownCounterRateValuePublished.MeterName, upDownCounterRateValuePublished.InstrumentName, 
            upDownCounterRateValuePublished.Unit, Math.Round(value, 2)
        );
        this.myCounterSignal.Fire(counter);
    }
    
    /// <summary>
    /// Null names count as disabled and are never passed to the configuration.
    /// </summary>
    private bool IsMetricEnabled(string? meterName, string? instrumentName)
    {
        return meterName != null && instrumentName != null && this.myConfig.IsMetricEnabled(meterName, instrumentName);
    }
}
