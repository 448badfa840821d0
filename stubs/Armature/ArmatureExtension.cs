// Stand-in for the profilers' extension of the dependency injection library
// (JetBrains.Common.ArmatureExtension): a scope owning a builder that knows the scope's lifetime, and
// singletons that are dropped (and disposed) when a lifetime ends, and no longer built after.
using BeatyBit.Armature.Core;
using BeatyBit.Armature.Interface;
using JetBrains.Lifetimes;

namespace JetBrains.Common.ArmatureExtension
{
  public class StandardScope
  {
    public StandardScope(Lifetime lifetime, params Builder[] parentBuilders)
    {
      Lifetime = lifetime;
      Builder = new Builder(parentBuilders);
      Builder.Treat<Lifetime>().AsInstance(lifetime);
    }

    public Lifetime Lifetime { get; }
    public Builder Builder { get; }
  }

  public static class ArmatureLifetimeEx
  {
    public static IFinalTuner AsSingleton(this IFinalTuner tuner, Lifetime lifetime)
    {
      tuner.AsSingleton();
      if (tuner is Builder.Registration registration)
        lifetime.OnTermination(registration.End);
      return tuner;
    }
  }
}
