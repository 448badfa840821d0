/*
 * Receives process lifecycle calls: start with a pid, termination with an exit code, imminent
 * termination, and failure to start.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rider.Model;

namespace DPA.Core.ControllerScope
{
    public interface IProcessListener
    {
        void StartNotified(int processId);

        void ProcessTerminated(int exitCode);

        void ProcessWillTerminate(bool willBeDestroyed);

        void ProcessNotStarted();
    }
}
