/*
 * Declares one callback that sets up a controller scope for a given lifetime.
 */
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
    public interface IControllerScopeConfigurator
    {
        void SetupControllerScope(ControllerScope scope, Lifetime lifetime);
    }
}
