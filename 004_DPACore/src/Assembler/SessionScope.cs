/*
 * Sets up the container for one monitored process session: it registers process data, statistics,
 * inspection and call stack services, creates and persists the session record, and gives each
 * enabled issue type its own inspection. SessionInfo is registered before SessionId because the id
 * is read from it, and per-type inspections are registered after the locator that gathers them.
 * When the suspicion filter's processing state becomes ready, the session-finished event is raised
 * once.
 */
using System;
using System.Collections.Generic;
using BeatyBit.Armature.Core;
using DPA.Core.ControllerScope;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Asp;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Annotations;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
  using System.Collections.Immutable;
  using global::JetBrains.Collections.Viewable;
  using DPA.Core.Model;
  using DPA.Core.Model.Session;
  
  public class SessionScope : ScopeWithIssueTypeSubScopes, ISession
  {
    public SessionScope(Lifetime lifetime,
                        [NotNull] Builder parentBuilder,
                        [NotNull] ProcessInfo processInfo,
                        [NotNull] ICollection<IssueType> enabledInspections,
                        ISessionStatistics sessionStatistics,
                        IClrEvents clrEvents,
                        IControlEvents controlEvents)
      : base(lifetime, enabledInspections, parentBuilder)
    {
      // Checked before processInfo is registered or read by CreateSessionInfo.
      if (processInfo == null) throw new ArgumentNullException(nameof(processInfo));
      if (enabledInspections == null) throw new ArgumentNullException(nameof(enabledInspections));

      // ReSharper disable once PossibleNullReferenceException
      Builder.Treat<ProcessInfo>().AsInstance(processInfo);
      Builder.Treat<ISessionStatistics>().AsInstance(sessionStatistics);
      Builder.Treat<IInspector>().AsCreated<Inspector>().AsSingleton(lifetime);
      Builder.Treat<ISuspicionFilterService>().AsCreated<SuspicionFilterService>().AsSingleton(lifetime);
      Builder.Treat<IAsyncMethodOwnerResolver>().AsCreated<AsyncMethodOwnerResolver>().AsSingleton(lifetime);
      Builder.Treat<IClrEvents>().AsInstance(clrEvents);
      Builder.Treat<IDataEventsProvider>().AsCreated<DataEventsProvider>().AsSingleton(lifetime);
      Builder.Treat<IExecutingCommandCache>().AsCreated<ExecutingCommandCache>().AsSingleton(lifetime);
      Builder.Treat<ExecutingMap>().AsIs().AsSingleton(lifetime);
      Builder.Treat<ISessionModules>().AsCreated<SessionModules>().AsSingleton(lifetime);
      Builder.Treat<IStackframeResolver>().AsCreated<StackframeResolver>().AsSingleton(lifetime);
      Builder.Treat<CallstackForest>().AsIs().AsSingleton(lifetime);
      Builder.Treat<AccurateCallStackResolver>().AsIs().AsSingleton(lifetime);
      Builder.Treat<StatisticsCallstackResolver>().AsIs().AsSingleton(lifetime);
      // A factory rather than a fixed type, because the resolver kind is chosen from the relevance
      // threshold the first time it is resolved; the singleton keeps that choice.
      Builder.Treat<ICallstackResolver>().AsCreatedWith(CreateCallstackResolver).AsSingleton(lifetime);
      // Info also keeps the persisted record returned by CreateSessionInfo, so the property and
      // the registered instance are the same object.
      Builder.Treat<SessionInfo>().AsInstance(Info = CreateSessionInfo(processInfo));
      // Relies on the SessionInfo registration on the line above; resolving it earlier would fail.
      Builder.Treat<SessionId>().AsInstance(Id = Builder.Build<SessionInfo>().Id);

      // Registers a locator that maps each enabled issue type to the IInspection resolved from its
      // child scope.
      RegisterIssueTypeServiceLocator<IInspection>(lifetime);
      // Fills the child scopes with their inspections and components; these must exist before the
      // locator above is first resolved.
      IssueTypeScopesRegistrations.RegisterSessionScopeIssueComponents(this, lifetime, enabledInspections);
      // Hooks the session-finished event to the filter's processing state within this lifetime.
      Builder.Build<ISuspicionFilterService>().ProcessingState.WhenReady(lifetime, RaiseSessionFinished);
    }

    public SessionId Id { get; }
    public SessionInfo Info { get; }

    /// <summary>
    /// Resolved on each access; since the registration is a singleton, every call returns the same
    /// instance while the lifetime lasts.
    /// </summary>
    public ISessionModules Modules => Builder.Build<ISessionModules>();

    public ISignal<Suspicion> OnSuspicion => Builder.Build<ISuspicionFilterService>().OnSuspicion;
    /// <summary>
    /// Registers TInspection as the IInspection of one issue type's child scope; throws
    /// KeyNotFoundException if that type was not enabled.
    /// </summary>
    public void RegisterIssueTypeServices<TInspection>(Lifetime lifetime, IssueType issueType)
    {
      // ReSharper disable once PossibleNullReferenceException
      GetIssueTypeScopeBuilder(issueType).Builder.Treat<IInspection>().AsCreated<TInspection>().AsSingleton(lifetime);
    }

    private ICallstackResolver CreateCallstackResolver()
    {
      // A non-null threshold selects the statistics resolver; for example, 100 builds
      // StatisticsCallstackResolver with 100 as an argument, while null builds
      // AccurateCallStackResolver.
      long? treeThreshold = Builder.Build<IInspectingRelevanceThreshold>().ResolveTreeThreshold;
      var sessionStatistics = Builder.Build<ISessionStatistics>();
      if (treeThreshold != null)
      {
        // Records which resolver kind was chosen in the session statistics before building it.
        sessionStatistics.UseStatisticsCallStackResolver();
        return Builder.Build<StatisticsCallstackResolver>(treeThreshold.Value);
      }
      else
      {
        sessionStatistics.UseAccurateCallStackResolver();
        return Builder.Build<AccurateCallStackResolver>();
      }
    }

    private SessionInfo CreateSessionInfo(ProcessInfo processInfo)
    {
      // The start time is taken in UTC when the scope is constructed.
      var info = new SessionInfo(processInfo.ExePath, DateTime.UtcNow);
      // The value returned by PersistSession replaces the local one, and its Id becomes the
      // session's Id.
      info = Builder.Build<ISuspicionCache>().PersistSession(info);
      return info;
    }

    public event Action EvSessionFinished;
    private bool mySessionFinishedRaised;

    private void RaiseSessionFinished()
    {
      // The flag ensures the event fires at most once per session scope, even if the ready
      // callback runs more than once.
      if (mySessionFinishedRaised) return;
      mySessionFinishedRaised = true;
      EvSessionFinished?.Invoke();
    }
  }
}
