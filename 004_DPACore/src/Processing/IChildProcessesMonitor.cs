/*
 * Starts monitoring the child processes of a pid for a lifetime. A callback receives each
 * monitored process's info and returns a bool, and another runs when the subscription finishes.
 * Processing requests and a readiness flag are exposed alongside.
 */
using System;
using DPA.Core.Processing.Impl.ProcessTree;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing
{
    public interface IChildProcessesMonitor
    {
        MonitoringProcessInfo StartChildProcessesMonitoring(int processId, Lifetime lifetime,
            Func<MonitoringProcessInfo, bool> onChildProcess, Action onSubscriptionFinished);

        void RequestProcessing(Lifetime lifetime);

        IReadonlyProperty<bool> IsReady { get; }
    }
}
