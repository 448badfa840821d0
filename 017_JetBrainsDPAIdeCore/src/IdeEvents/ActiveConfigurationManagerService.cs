/*
 * Keeps one presentation scope alive for the solution's active build configuration. The
 * constructor watches the configuration-and-platform property on the main thread. On each change
 * it takes a read lock, wraps the new value in a BuildConfigurationInfo, and asks the presentation
 * scope factory for a scope bound to a fresh lifetime.
 */
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Special;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    [UsedImplicitly]
    public class ActiveConfigurationManagerService
    {
        private static readonly ILogger ourLogger = JetBrains.Util.Logging.Logger.GetLogger<ActiveConfigurationManagerService>();

        public ActiveConfigurationManagerService(IActiveConfigurationManager configurationManager,
            IPresentationScopeFactory presentationScopeFactory, IShellLocks locks, IScopeRunner scopeRunner,
            Lifetime lifetime)
        {
            // Each Next() call ends the lifetime it handed out before, so the scope built for the
            // previous configuration is torn down before its replacement is created.
            var sequentialLifetimes = new SequentialLifetimes(lifetime);
            scopeRunner.GetMainThreadProperty(configurationManager.ActiveConfigurationAndPlatform)
                .Advise(lifetime, configuration =>
                {
                    // The work runs asynchronously under the main-thread read lock and is not
                    // awaited, so the change handler returns at once.
                    locks.StartMainRead(lifetime, () =>
                    {
                        var buildConfigurationInfo = new BuildConfigurationInfo
                        {
                            Identity = new BuildConfigurationId(configuration.Uid),
                            Name = configuration.CreateName()
                        };
                        ourLogger.Info($"OnActiveConfigurationChange: {buildConfigurationInfo.Name}");
                        var nextPresentationScopeLifetime = sequentialLifetimes.Next()
                            .With(lt => { lt.Id = "nextPresentationScopeLifetime"; });
                        presentationScopeFactory.CreatePresentationScope(nextPresentationScopeLifetime,
                            buildConfigurationInfo);
                    }).NoAwait();
                }
                );
        }
    }
}
