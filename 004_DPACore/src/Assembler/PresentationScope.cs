/*
 * Scope built on the processing scope's builder that binds IScopeRunner to
 * NotImplementedScopeRunner as a singleton for the given lifetime.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using BeatyBit.Armature.Interface;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
    public sealed class PresentationScope : ScopeWithIssueTypeSubScopes
    {
        public PresentationScope(Lifetime lifetime, ProcessingScope processingScope) : base(lifetime, processingScope.Builder)
        {
            Builder.Treat<IScopeRunner>().AsCreated<NotImplementedScopeRunner>().AsSingleton(lifetime);
        }
    }
}
