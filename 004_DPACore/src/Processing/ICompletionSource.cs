/*
 * Exposes launched processes as a read-only observable collection of strings.
 */
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface ICompletionSource
    {
        IReadonlyCollectionEvents<string> LaunchedProcesses { get; }
    }
}
