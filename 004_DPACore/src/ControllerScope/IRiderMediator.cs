/*
 * Declares two asynchronous entry points that yield a process result and receive process listener
 * events. One launches an executable with environment variables. The other attaches to a running
 * pid; its exePath is marked CanBeNull, so no executable path has to be known.
 */
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace DPA.Core.ControllerScope
{
    public interface IRiderMediator
    {
        Task<ProcessResult> OnProcessStarting(BuildConfigurationInfo buildConfigurationInfo, bool debug,
            string exePath, StartingEnvironmentVars vars, IProcessListenerEvents processListenerEvents);

        Task<ProcessResult> OnProcessAttach(BuildConfigurationInfo buildConfigurationInfo, bool debug, int pid,
            [CanBeNull] string exePath, bool monitoringOnly, IProcessListenerEvents processListenerEvents);
    }
}
