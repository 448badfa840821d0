/*
 * Keeps a live CounterProtocolSessionSettings snapshot built from the monitoring settings bound to
 * the solution context. The constructor binds the store, loads a first snapshot into a property,
 * and then watches six settings entries. When any of them changes, a reload is scheduled on the
 * main thread under a read lock, and the fresh snapshot replaces the property value. GetList and
 * GetDictionary read the indexed entries that each snapshot is built from.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Settings;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Threading;

namespace DPA.Monitoring.Services
{
    [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
    public class MonitoringSettingsService : IMonitoringSettingsService
    {
        private readonly IShellLocks myLocks;
        private readonly Property<CounterProtocolSessionSettings> myCounterProtocolSessionSettings;
        private readonly IContextBoundSettingsStoreLive myBoundSettings;

        public MonitoringSettingsService(Lifetime lifetime, ISettingsStore settingsStore, ISolution solution, IShellLocks locks)
        {
            myLocks = locks;
            
            // Binding must come before LoadSettings below, which reads through myBoundSettings.
            // The range uses the solution data context at both ends.
            myBoundSettings = settingsStore.BindToContextLive(lifetime,
                ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

            // Consumers see the first snapshot immediately, and later values arrive only through
            // the change subscription.
            myCounterProtocolSessionSettings =
                new Property<CounterProtocolSessionSettings>("MonitoringSettingsService", LoadSettings());

            SubscribeSettingsUpdate(lifetime, settingsStore, myBoundSettings,
                () => { myCounterProtocolSessionSettings.SetValue(LoadSettings()); });
        }

        private void SubscribeSettingsUpdate(Lifetime lifetime, ISettingsStore settingsStore,
            IContextBoundSettingsStoreLive boundSettings, System.Action update)
        {
            // Entry keys are resolved once here, so each change notification only needs Contains
            // checks against them.
            var counters = settingsStore.Schema.GetIndexedEntry<MonitoringSettings, string, bool>(MonitoringSettings.CountersExpr);
            var counterProvidersGuids = settingsStore.Schema.GetIndexedEntry<MonitoringSettings, string, System.Guid>(MonitoringSettings.CounterProvidersGuidsExpr);
            var metrics = settingsStore.Schema.GetIndexedEntry<MonitoringSettings, string, bool>(MonitoringSettings.MetricsExpr);
            var countersRefreshInterval = settingsStore.Schema.GetScalarEntry<MonitoringSettings, int>(MonitoringSettings.CountersRefreshIntervalExpr);
            var maxTimeSeries = settingsStore.Schema.GetScalarEntry<MonitoringSettings, int>(MonitoringSettings.MaxTimeSeriesExpr);
            var maxHistograms = settingsStore.Schema.GetScalarEntry<MonitoringSettings, int>(MonitoringSettings.MaxHistogramsExpr);

            boundSettings.Changed.Advise(lifetime, args =>
            {
                // A change to any settings entry outside these six does not trigger a reload.
                if (args.ChangedEntries.Contains(counters)
                    || args.ChangedEntries.Contains(counterProvidersGuids)
                    || args.ChangedEntries.Contains(metrics)
                    || args.ChangedEntries.Contains(countersRefreshInterval)
                    || args.ChangedEntries.Contains(maxTimeSeries)
                    || args.ChangedEntries.Contains(maxHistograms))
                {
                    // The reload is started without awaiting, so the Changed handler returns at
                    // once. The scheduled work is tied to the component lifetime.
                    myLocks.StartMainRead(lifetime, update).NoAwait();
                }
            });
        }

        private CounterProtocolSessionSettings LoadSettings()
        {
            // Each call builds a new snapshot. The lists and the dictionary are materialized so
            // the lazy readers below are enumerated only once, at load time.
            return new CounterProtocolSessionSettings(
                myBoundSettings.GetValue<MonitoringSettings, int>(MonitoringSettings.CountersRefreshIntervalExpr),
                GetList(MonitoringSettings.CountersExpr).ToList(), 
                GetDictionary().ToDictionary(x => x.Key, x => x.Value), 
                GetList(MonitoringSettings.MetricsExpr).ToList(),
                myBoundSettings.GetValue<MonitoringSettings, int>(MonitoringSettings.MaxTimeSeriesExpr),
                myBoundSettings.GetValue<MonitoringSettings, int>(MonitoringSettings.MaxHistogramsExpr)
            );
        }

        /// <summary>
        /// Exposed as a read-only property, so only the settings subscription replaces its value.
        /// </summary>
        public IProperty<CounterProtocolSessionSettings> CounterProtocolSessionSettings => myCounterProtocolSessionSettings;

        private IEnumerable<string> GetList(System.Linq.Expressions.Expression<System.Func<MonitoringSettings, IIndexedEntry<string, bool>>> expr)
        {
            var counters = myBoundSettings.Schema.GetIndexedEntry(expr);
            var countersKeys =
                myBoundSettings.EnumIndexedValues(counters, null);
            foreach (var (key, value) in countersKeys)
            {
                // Only enabled entries with non-empty keys are kept: {a: true, b: false, "": true}
                // yields just a.
                if ((bool)value && !string.IsNullOrEmpty((string)key))
                    yield return (string)key;
            }
        }
        
        private IEnumerable<KeyValuePair<string, System.Guid>> GetDictionary()
        {
            var counters = myBoundSettings.Schema.GetIndexedEntry<MonitoringSettings, string, System.Guid>(MonitoringSettings.CounterProvidersGuidsExpr);
            var countersKeys =
                myBoundSettings.EnumIndexedValues(counters, null);
            foreach (var (key, value) in countersKeys)
            {
                // Unlike GetList, this returns every provider-to-GUID pair without filtering.
                yield return new KeyValuePair<string, System.Guid>((string)key, (System.Guid)value);
            }
        }
    }
}
