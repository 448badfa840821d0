// Stand-in for the IDE backend's link to the code-analysis worker (JetBrains.Rider.Backend.Env,
// JetBrains.Rider.Backend.Features, JetBrains.Platform.RdFramework.Impl,
// JetBrains.Roslyn.Host.Threading): while Roslyn is enabled a worker is connected. The worker is
// a host program: here it is the other end of a protocol pair in this process, whose model
// (WorkerModel) the host example or a test plays.
using System;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Rider.Backend.Env
{
  [SolutionComponent]
  public class RiderWorkerHost
  {
    private readonly SequentialLifetimes myWorkers;
    private int myBusyCount;

    public RiderWorkerHost(Lifetime lifetime)
    {
      myWorkers = new SequentialLifetimes(lifetime);
      RoslynEnabled.Change.Advise(lifetime, args =>
      {
        if (args.New) Connect(myWorkers.Next());
        else myWorkers.TerminateCurrent();
      });
    }

    public IProperty<bool> RoslynEnabled { get; } = new Property<bool>("RoslynEnabled", false);
    public IProperty<bool> RoslynAnalyzersEnabled { get; } = new Property<bool>("RoslynAnalyzersEnabled", false);
    public IProperty<bool> EditAndContinueEnabled { get; } = new Property<bool>("EditAndContinueEnabled", false);
    public IViewableProperty<bool> WorkerExitedUnexpectedly { get; } = new ViewableProperty<bool>(false);
    public IProperty<int?> CurrentRoslynProcessId { get; } = new Property<int?>("CurrentRoslynProcessId", null);
    public IProperty<RoslynModel> CurrentModel { get; } = new Property<RoslynModel>("CurrentModel", null);

    /// <summary>The analyzer map of the current worker session.</summary>
    public IProperty<IViewableMap<string, RoslynAnalyzer>> Analyzers { get; } = new Property<IViewableMap<string, RoslynAnalyzer>>("Analyzers", null);

    /// <summary>True while some lifetime holds the worker busy.</summary>
    public IViewableProperty<bool> IsBusy { get; } = new ViewableProperty<bool>(false);

    /// <summary>The worker's end of the current connection; null while no worker runs.</summary>
    public RoslynModel WorkerModel { get; private set; }

    public void SetRoslynEnabled(bool enabled) => RoslynEnabled.SetValue(enabled);

    public void SetIsBusyState(Lifetime lifetime)
    {
      if (lifetime.IsNotAlive) return;
      IsBusy.Value = ++myBusyCount > 0;
      lifetime.OnTermination(() => IsBusy.Value = --myBusyCount > 0);
    }

    /// <summary>The worker process dies: its connection ends and the exit is reported.</summary>
    public void KillWorker()
    {
      if (WorkerModel == null) return;
      myWorkers.TerminateCurrent();
      WorkerExitedUnexpectedly.Value = true;
    }

    private void Connect(Lifetime workerLifetime)
    {
      WorkerExitedUnexpectedly.Value = false;
      var (backend, worker) = Rd.Impl.Protocol.CreatePair(workerLifetime, "RoslynHost", "RoslynWorker");
      var model = new RoslynModel();
      model.BindProtocolModel(backend, "RoslynModel", workerLifetime);
      WorkerModel = new RoslynModel();
      WorkerModel.BindProtocolModel(worker, "RoslynModel", workerLifetime);
      model.Session.Advise(workerLifetime, session => Analyzers.SetValue(session?.Analyzers));
      CurrentRoslynProcessId.SetValue(Environment.ProcessId);
      CurrentModel.SetValue(model);
      workerLifetime.OnTermination(() =>
      {
        WorkerModel = null;
        Analyzers.SetValue(null);
        CurrentModel.SetValue(null);
        CurrentRoslynProcessId.SetValue(null);
      });
    }
  }
}

namespace JetBrains.Rider.Backend.Features
{
  /// <summary>Whether any project of the solution references an analyzer.</summary>
  [SolutionComponent]
  public class RoslynAnalyzersTracker
  {
    public RoslynAnalyzersTracker(Lifetime lifetime, ISolution solution, ChangeManager changeManager)
    {
      void Update() => HasAnalyzers.Value = solution.GetAllProjects().Any(project => project.GetAnalyzerReferences().Any());
      Update();
      changeManager.Changed2.Advise(lifetime, args =>
      {
        if (args.ChangeMap.GetChange<ProjectModelChange>(solution) != null) Update();
      });
    }

    public IViewableProperty<bool> HasAnalyzers { get; } = new ViewableProperty<bool>(false);
  }
}

namespace JetBrains.Platform.RdFramework.Impl
{
  /// <summary>The dispatcher of the IDE protocol.</summary>
  [ShellComponent]
  public class ShellRdDispatcher
  {
  }
}

namespace JetBrains.Roslyn.Host.Threading
{
  using JetBrains.Platform.RdFramework.Impl;

  public static class ShellRdDispatcherEx
  {
    /// <summary>The stand-in's protocol values flow through any scheduler, so allowing one changes nothing.</summary>
    public static void AllowScheduler(this ShellRdDispatcher dispatcher, Lifetime lifetime, IScheduler scheduler) { }
  }
}
