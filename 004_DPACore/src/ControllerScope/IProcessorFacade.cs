/*
 * Declares the single call made as a session starts. It takes ids, the build configuration,
 * process details, the debug, child and monitoring flags, event sources and statistics, and
 * asynchronously yields collector parameters.
 */
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using DPA.Core.Processing;
using JetBrains.Rider.Model;

namespace DPA.Core.ControllerScope
{
    public interface IProcessorFacade
    {
        Task<CollectorParameters> SessionStarting(MediatorSessionId sessionId, BuildConfigurationInfo buildConfigurationInfo,
            ProcessInfo processInfo, bool underDebug, bool isChild, bool monitoringOnly, IClrEvents clrEvents,
            IControlEvents controlEvents, ISessionStatistics sessionStatistics);
    }
}
