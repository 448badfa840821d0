/*
 * Processing scope that configures its builder with a logger, a delayed scope runner and the build
 * configuration, then decides whether each incoming session is collected. SessionStarting returns
 * default parameters for monitoring-only sessions and for processes that fail the process filter.
 * Otherwise it gets collector parameters and enabled inspections, builds a session through the
 * registered factory under its own child lifetime, and adds the session to the active list on the
 * main thread. When the session reports it has finished, a queued action ends its lifetime and
 * removes it from that list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using BeatyBit.Armature.Interface;
using DPA.Core.ControllerScope;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Assembler
{
    public sealed class ProcessingScope : ScopeWithIssueTypeSubScopes, IProcessingScope, DPA.Core.ControllerScope.IProcessorFacade
    {
        private static readonly ILogger ourLogger = Logger.GetLogger<ProcessingScope>();

        public delegate ISession SessionScopeFactory(ProcessInfo processInfo, ICollection<IssueType> enabledInspections,
            ISessionStatistics statistics,
            IClrEvents clrEvents,
            IControlEvents controlEvents,
            Lifetime lifetime);

        private readonly Lifetime mySessionScopesLifetime;

        public ProcessingScope(Lifetime lifetime, [NotNull] Builder parentBuilder, BuildConfigurationInfo buildConfigurationInfo) : base(lifetime, parentBuilder)
        {
            // Every session lifetime is nested under this one, so ending the scope's lifetime also
            // ends every session started here.
            mySessionScopesLifetime = Lifetime.Define(lifetime, "Session scopes").Lifetime;
            Builder.Treat<ILogger>().AsCreatedWith(() => Logger.GetLogger(GetType())).AsSingleton(lifetime);
            Builder.Treat<IScopeRunner>().AsCreated<DelayedScopeRunner>().AsSingleton(lifetime);
            Builder.Treat<BuildConfigurationInfo>().AsInstance(buildConfigurationInfo);
        }

        public void Run()
        {
            Builder.Build<IScopeRunner>().Run();
        }

        public BuildConfigurationInfo Info => Builder.Build<BuildConfigurationInfo>();

        public async Task<CollectorParameters> SessionStarting(MediatorSessionId sessionId, BuildConfigurationInfo buildConfigurationInfo,
            ProcessInfo processInfo,
            bool underDebug,
            bool isChild,
            bool monitoringOnly,
            IClrEvents clrEvents,
            IControlEvents controlEvents,
            ISessionStatistics sessionStatistics)
        {
            if (monitoringOnly)
            {
                ourLogger.Verbose($"SessionStarting {nameof(monitoringOnly)} session  {sessionId} declined");
                sessionStatistics.DpaProcessFiltered(DpaFilterReason.MonitoringOnly);
                // A declined session gets default(CollectorParameters) and no session object. The
                // statistics record the reason for declining.
                return default;
            }

            IProcessFilterService processFilterService = Builder.Build<IProcessFilterService>();
            if (!processFilterService.PassFilter(FileSystemPath.TryParse(processInfo.ExePath).Name))
            {
                ourLogger.Verbose($"SessionStarting {processInfo.ExePath} session: {sessionId} filtered out");
                sessionStatistics.DpaProcessFiltered(DpaFilterReason.ProcessFilter);
                return default;
            }

            IShellLocks shellLocks = Builder.Build<IShellLocks>();
            Lifetime lifetime = Builder.Build<Lifetime>();
            // The enabled inspection set comes out of the same call as the parameters and is
            // passed on to the session factory.
            CollectorParameters collectorParameters = Builder.Build<ICollectorParametersService>().GetCollectorParameters(underDebug, false, out ICollection<IssueType> enabledInspections);

            // Each session gets its own definition so it can be terminated on its own when it
            // finishes, without ending the other sessions.
            LifetimeDefinition sessionLifetimeDefinition = Lifetime.Define(mySessionScopesLifetime, "DpaSessionLifetime");
            ISession session = Builder.Build<SessionScopeFactory>()
                .Invoke(processInfo, enabledInspections, sessionStatistics, clrEvents, controlEvents, sessionLifetimeDefinition.Lifetime);
            IActiveSessionsEvents activeSessionsEvents = Builder.Build<IActiveSessionsEvents>();

            // ReSharper disable once MethodSupportsCancellation -- Ignored
            await shellLocks.StartMainUnguarded(lifetime,() => { activeSessionsEvents.Sessions.Add(session); });

            // The finish handler is attached only after the session has been added to the active
            // list.
            session.EvSessionFinished += OnEvSessionFinished;
            return collectorParameters;


            void OnEvSessionFinished()
            {
                ourLogger.Verbose($"{nameof(OnEvSessionFinished)} session finished {sessionId}");
                // The handler removes itself first, so another raise of the event does not queue a
                // second removal.
                session.EvSessionFinished -= OnEvSessionFinished;
                // ReSharper disable once MethodSupportsCancellation - Ignored
                shellLocks.Queue(lifetime, "DpaRemoveSession", () =>
                {
                    // Termination and removal run together as one queued action under the scope's
                    // lifetime.
                    sessionLifetimeDefinition.Terminate();
                    activeSessionsEvents.Sessions.Remove(session);
                });
            }
        }
    }
}
