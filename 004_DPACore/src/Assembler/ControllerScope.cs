using System.Threading;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Etw;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util.Concurrency.Threading;

namespace DPA.Core.Assembler
{
  /// <summary>
  /// The container of the session mediation: the mediator, the collector it starts and controls,
  /// and its schedulers; the schedulers' manager, the session signals and the statistics come from
  /// the parent scope, and configurators add the processor facade providers through
  /// IControllerScopeConfigurator.
  /// </summary>
  public sealed class ControllerScope : StandardScope
  {
    public ControllerScope(Lifetime lifetime, IControllerScopeConfigurator configurator, params Builder[] parentBuilders) : base(lifetime, parentBuilders)
    {
      var sessionIds = 0L;
      Builder.Treat<SequentialScheduler>().AsInstance(new SequentialScheduler(nameof(RiderMediator), System.Threading.Tasks.TaskScheduler.Default));
      Builder.Treat<ITaskScheduler>().AsCreatedWith<ITaskSchedulerManager>(manager => manager.CreateTaskScheduler(lifetime, null, nameof(RiderMediator))).AsSingleton(lifetime);
      Builder.Treat<System.Func<MediatorSessionId>>().AsInstance(() => new MediatorSessionId(Interlocked.Increment(ref sessionIds)));
      Builder.Treat<IEtwCollectorHost>().AsCreated<EtwCollectorHost>().AsSingleton(lifetime);
      Builder.Treat<CollectorControllerProvider>().AsIs().AsSingleton(lifetime);
      Builder.Treat<ICollectorControllerProvider>().AsCreatedWith<CollectorControllerProvider>(provider => provider);
      Builder.Treat<ICollectorControllerMode>().AsCreatedWith<CollectorControllerProvider>(provider => provider);
      Builder.Treat<IChildProcessesMonitor>().AsCreated<ChildProcessesMonitor>().AsSingleton(lifetime);
      Builder.Treat<IRiderMediator>().AsCreated<RiderMediator>().AsSingleton(lifetime);
      configurator.SetupControllerScope(this, lifetime);
    }
  }
}
