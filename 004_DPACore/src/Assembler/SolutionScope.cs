/*
 * Holds the services shared across a whole solution, including storage, id and string generation,
 * schedulers and logs, and registers itself as the processing scope container and presentation
 * scope factory. For each build configuration it builds, runs and caches a ProcessingScope at most
 * once, and presentation scopes are created over those cached scopes. Session starts are forwarded
 * to the cached processing scope for their configuration. A configurator supplied by the host gets
 * a hook after the solution, processing and presentation scopes are set up.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeatyBit.Armature.Core;
using DPA.Core.Collector;
using DPA.Core.ControllerScope;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.Storage.Impl.Cleaner;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Special;

namespace DPA.Core.Assembler
{
  public sealed class SolutionScope : ScopeWithIssueTypeSubScopes, ISolutionScope, IProcessingScopeContainer,
    IPresentationScopeFactory, IProcessorFacade
  {
    private static readonly ILogger ourLogger = global::JetBrains.Util.Logging.Logger.GetLogger<SolutionScope>();

    /// <summary>
    /// Keyed by configuration identity and guarded by locking the dictionary itself; a scope is
    /// added only after it has been run.
    /// </summary>
    private readonly Dictionary<BuildConfigurationId, ProcessingScope> myBuildConfigurationIdToCachedScopeMap =
      new Dictionary<BuildConfigurationId, ProcessingScope>();

    /// <summary>
    ///   The configurator object is used in products that are based on DPA.
    /// </summary>
    private readonly IDpaScopeConfigurator myConfigurator;

    /// <summary>
    /// Defined from the constructor's incoming lifetime, so child processing and presentation
    /// scopes end with it.
    /// </summary>
    private readonly Lifetime myChildScopesLifetime;

    public SolutionScope(
      Lifetime lifetime,
      [NotNull] IDpaScopeConfigurator configurator,
      params Builder[] parentBuilders)
      : base(Lifetime.Define(lifetime, "SolutionScope").Lifetime, parentBuilders)
    {
      myConfigurator = configurator;
      myChildScopesLifetime = Lifetime.Define(lifetime, "SolutionScope.myChildScopesLifetime").Lifetime;

      // From here on, singletons are bound to the lifetime resolved from this builder rather than
      // to the constructor argument.
      lifetime = Builder.Build<Lifetime>();
      Builder
        .Treat<IScopeRunner>()
        .AsCreated<DelayedScopeRunner>()
        .AsSingleton(lifetime);
      Builder
        .Treat<IProcessingStatisticsCollector>()
        .AsCreated<ProcessingStatisticsCollector>()
        .AsSingleton(lifetime);
      RegisterSchedulers(lifetime);
      Builder
        .Treat<IProcessingScopeContainer>()
        .AsInstance(this);
      Builder
        .Treat<IPresentationScopeFactory>()
        .AsInstance(this);

      Builder.Treat<IStorage>().AsCreated<Storage.Impl.Storage>().AsSingleton(lifetime);
      // ReSharper disable once UnthrottledCapturingInAnonymousFunctions
      Builder.Treat<IStorageScope>().AsCreatedWith(() => Builder.Build<IStorage>());
      Builder.Treat<IIdGenerator>().AsCreated<IdGenerator>().AsSingleton(lifetime);
      Builder.Treat<IStringStorage>().AsCreated<StringStorage>().AsSingleton(lifetime);
      Builder.Treat<IStorageCleanerConstants>().AsCreated<StorageCleanerConstants>().AsSingleton(lifetime);
      Builder.Treat<IProcessesStorage>().AsCreated<ProcessesStorage>().AsSingleton(lifetime);
      Builder.Treat<ILogsCollector>().AsCreated<DefaultLogsCollector>().AsSingleton(lifetime);
      Builder.Treat<ISessionSignals>().AsCreated<SessionSignals>().AsSingleton(lifetime);
      Builder.Treat<IReadonlyCollectionEvents<BuildConfigurationInfo>>();
      Builder.Treat<IAsyncDataControllerGroup>().AsInstance(DataProviders.CreateAsyncGroup());

      Builder.Treat<PdbFileNameToSolutionFile>()
        .AsIs()
        .AsSingleton(lifetime);

      // Called last, so the configurator sees every registration made above.
      myConfigurator.SetupSolutionScope(this, lifetime);
    }

    private void RegisterSchedulers(Lifetime lifetime)
    {
      // Each priority token resolves to the matching property of a PrioritySchedulers built by the
      // builder.
      Builder.Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerLowPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(schedulers => schedulers.Low);
      Builder.Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerHighPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(schedulers => schedulers.High);
      Builder.Treat<ITaskScheduler>(SchedulerPriorityTokens.SchedulerUrgentPriorityToken)
        .AsCreatedWith<PrioritySchedulers>(schedulers => schedulers.Urgent);
    }

    private void SetupProcessingScope(
      ProcessingScope scope, Lifetime lifetime)
    {
      myConfigurator.SetupProcessingScope(scope, lifetime);
    }

    private void SetupPresentationScope(
      PresentationScope scope, Lifetime lifetime)
    {
      myConfigurator.SetupPresentationScope(scope, lifetime);
    }

    /// <summary>
    /// The cache is read and written under a lock, and written only under the main read lock;
    /// concurrent callers for the same configuration can both miss it and each create a scope, but
    /// only the first is run and cached, and the other is terminated in favour of the cached one.
    /// </summary>
    public async Task<ProcessingScope> GetOrCreateProcessingScopeImpl(
      BuildConfigurationInfo buildConfigurationInfo)
    {
      // Fast path: an already cached scope is returned without creating anything.
      ProcessingScope processingScope;
      lock (myBuildConfigurationIdToCachedScopeMap)
      {
        if (myBuildConfigurationIdToCachedScopeMap.TryGetValue(
          buildConfigurationInfo.Identity, out processingScope))
        {
          return processingScope;
        }
      }

      var locks = Builder.Build<IShellLocks>();
      // Creating and setting up a scope happens on the calling thread; the assertion rejects the
      // main thread.
      locks.AssertNonMainThread();

      // Terminating this definition ends the new scope and everything registered on its lifetime.
      var processingScopeLifetimeDefinition = Lifetime.Define(
        myChildScopesLifetime, "ProcessingScope " + buildConfigurationInfo.Name);
      var processingScopeLifetime = processingScopeLifetimeDefinition.Lifetime;

      // TryExecute reports failure if the lifetime has already ended, and cancellation during
      // construction or setup leaves the scope null.
      var result = processingScopeLifetime.TryExecute(() =>
      {
        try
        {
          processingScope = new ProcessingScope(
            processingScopeLifetime, Builder, buildConfigurationInfo);
          SetupProcessingScope(processingScope, processingScopeLifetime);
        }
        catch (OperationCanceledException)
        {
          processingScope = null;
        }
      });

      // In either failure case the new lifetime is ended and null is returned;
      // CreatePresentationScope treats null as nothing to present.
      if (!result.Succeed || processingScope == null)
      {
        processingScopeLifetimeDefinition.Terminate();
        return null;
      }

      ProcessingScope existingScope = null;
      await locks.StartMainRead(
        processingScopeLifetime,
        () => processingScopeLifetime.TryExecute(() =>
        {
          lock (myBuildConfigurationIdToCachedScopeMap)
          {
            // Checked again because another caller may have cached a scope for this configuration
            // since the first lookup.
            if (myBuildConfigurationIdToCachedScopeMap.TryGetValue(
              buildConfigurationInfo.Identity, out existingScope))
            {
              return;
            }
          }
          // Run comes before Add, so only scopes that have been run are ever visible in the cache.
          processingScope.Run();
          lock (myBuildConfigurationIdToCachedScopeMap)
          {
            myBuildConfigurationIdToCachedScopeMap.Add(buildConfigurationInfo.Identity, processingScope);
          }
        }));

      // A non-null existingScope means another caller's scope was cached first, so this one is
      // ended and the cached one is returned.
      if (existingScope != null)
      {
        processingScopeLifetimeDefinition.Terminate();
        return existingScope;
      }

      return processingScope;
    }

    /// <summary>
    /// Looks only in the cache and never creates a scope; returns false when the configuration has
    /// no cached scope.
    /// </summary>
    public bool TryGetProcessingScope(BuildConfigurationInfo buildConfigurationInfo,
                                      out IProcessingScope processingScope)
    {
      lock (myBuildConfigurationIdToCachedScopeMap)
      {
        return (processingScope = myBuildConfigurationIdToCachedScopeMap.GetValueOrDefault(
          buildConfigurationInfo.Identity)) != null;
      }
    }

    public IProcessingScope TryGetProcessingScope(BuildConfigurationInfo buildConfigurationInfo)
    {
      lock (myBuildConfigurationIdToCachedScopeMap)
      {
        return myBuildConfigurationIdToCachedScopeMap.GetValueOrDefault(buildConfigurationInfo.Identity);
      }
    }

    /// <summary>The presentation scope created last; the editor shows its highlightings.</summary>
    public PresentationScope PresentationScope { get; private set; }

    public void CreatePresentationScope(Lifetime lifetime,
                                        BuildConfigurationInfo buildConfigurationInfo)
    {
      // The intersected lifetime ends when either the caller's lifetime or the child scopes
      // lifetime ends.
      var presentationScopeLifetime =
        Lifetime.Define(lifetime.Intersect(myChildScopesLifetime), "PresentationScope").Lifetime
          .With(lt => lt.Id = "PresentationScope&myChildScopesLifetime");
      var locks = Builder.Build<IShellLocks>();
      // Fire-and-forget background work; this method returns before any scope exists.
      TaskEx.NoAwait(locks.StartBackgroundAsync(presentationScopeLifetime, async () =>
      {
        var processingScope = await GetOrCreateProcessingScopeImpl(buildConfigurationInfo);
        // Nothing is presented if the processing scope could not be created or the lifetime ended.
        if (processingScope == null) return;
        await locks.StartMainRead(
          presentationScopeLifetime,
          () => presentationScopeLifetime.TryExecute(() =>
          {
            // Each successful call replaces PresentationScope, so it refers to the most recently
            // created scope.
            var presentationScope = PresentationScope = new PresentationScope(presentationScopeLifetime, processingScope);
            SetupPresentationScope(presentationScope, presentationScopeLifetime);
            ourLogger.Verbose("Run presentation scope");
          }));
      }));
    }

    public void Run()
    {
      // Delegates to the DelayedScopeRunner singleton registered in the constructor.
      Builder.Build<IScopeRunner>().Run();
    }

    public Task<CollectorParameters> SessionStarting(MediatorSessionId sessionId, BuildConfigurationInfo buildConfigurationInfo, ProcessInfo processInfo, bool underDebug, bool isChild, bool monitoringOnly, IClrEvents clrEvents, IControlEvents controlEvents, ISessionStatistics sessionStatistics)
    {
      // Uses only a cached processing scope; a configuration with none is counted as filtered and
      // gets a completed task holding the default value.
      if (!TryGetProcessingScope(buildConfigurationInfo, out var scope))
      {
        sessionStatistics.DpaProcessFiltered(DpaFilterReason.ProcessingScopeFailure);
        return Task.FromResult<CollectorParameters>(default);
      }

      return scope.SessionStarting(sessionId, buildConfigurationInfo, processInfo, underDebug, isChild, monitoringOnly, clrEvents, controlEvents, sessionStatistics);
    }
  }
}
