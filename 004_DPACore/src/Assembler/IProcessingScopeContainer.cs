/*
 * Declares two contracts keyed by build configuration. One creates a presentation scope bound to a
 * lifetime. The other looks up an existing processing scope Try-style, or returns a task that
 * yields one.
 */
using System.Threading.Tasks;
using DPA.Core.Model;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Core.Assembler
{
    public interface IPresentationScopeFactory
    {
        void CreatePresentationScope(Lifetime lifetime, BuildConfigurationInfo buildConfigurationInfo);
    }

    public interface IProcessingScopeContainer
    {
        bool TryGetProcessingScope(BuildConfigurationInfo buildConfigurationInfo, out IProcessingScope processingScope);

        Task<ProcessingScope> GetOrCreateProcessingScopeImpl(BuildConfigurationInfo buildConfigurationInfo);
    }
}
