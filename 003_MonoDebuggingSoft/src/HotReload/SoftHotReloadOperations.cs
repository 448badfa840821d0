/*
 * Overridable hook, empty by default, called with the hot reload id after agent creation succeeds.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.HotReload;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class SoftHotReloadOperations
{
    public virtual void OnStart(int id) { }
}
