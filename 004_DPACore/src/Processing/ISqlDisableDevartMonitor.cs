/*
 * Exposes one writable observable flag saying whether SQL collection is disabled.
 */
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface ISqlDisableDevartMonitor
    {
        IProperty<bool> IsSqlDisabled { get; }
    }
}
