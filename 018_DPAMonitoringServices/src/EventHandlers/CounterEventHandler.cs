/*
 * Forwards runtime event-counter readings from a CLR event source to one counter signal, filtered
 * by the producer configuration. Subscribe registers both handlers under the lifetime given at
 * construction. Mean and sum counters then take the same path: unnamed or disabled counters are
 * dropped, the value is rounded, and a Counter is fired.
 */
using System;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.Session;
using DPA.Monitoring.Counters;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services.EventHandlers
{
    public sealed class CounterEventHandler
    {
        private readonly Lifetime myLifetime;
        private readonly ISignal<Counter> myCounterSignal;
        private readonly CounterProducerConfiguration myConfig;

        public CounterEventHandler(Lifetime lifetime, ISignal<Counter> counterSignal, CounterProducerConfiguration config)
        {
            myLifetime = lifetime;
            myCounterSignal = counterSignal;
            myConfig = config;
        }

        private const string EventName = "EventCounters";

        public CounterEventHandler Subscribe(IClrEvents source)
        {
            // Both subscriptions end when myLifetime terminates, and returning this lets Subscribe
            // be chained onto the constructor.
            source.OnMeanEventCounter.Advise(myLifetime, OnMeanEventCounter);
            source.OnSumEventCounter.Advise(myLifetime, OnSumEventCounter);

            return this;
        }

        private void OnMeanEventCounter(MeanEventCounter meanEventCounter)
        {
            // Enablement is looked up by provider and Name, but the fired Counter carries
            // DisplayName instead. A null Name returns before the configuration is consulted.
            if (meanEventCounter.Name == null || !myConfig.IsCounterEnabled(meanEventCounter.ProviderName, meanEventCounter.Name))
                return;
            // The mean is rounded to two decimals, so 12.3456 becomes 12.35.
            var counter = new Counter(meanEventCounter.ProviderName, meanEventCounter.DisplayName, meanEventCounter.DisplayUnits, Math.Round(meanEventCounter.Mean, 2));
            myCounterSignal.Fire(counter);
        }

        private void OnSumEventCounter(SumEventCounter sumEventCounter)
        {
            if (sumEventCounter.Name == null || !myConfig.IsCounterEnabled(sumEventCounter.ProviderName, sumEventCounter.Name)) 
                return;
            // Sum counters report their Increment, rounded the same way as means.
            var counter = new Counter(sumEventCounter.ProviderName, sumEventCounter.DisplayName, sumEventCounter.DisplayUnits, Math.Round(sumEventCounter.Increment, 2));
            myCounterSignal.Fire(counter);
        }
    }
}
