// Stand-in for the older namespaces of the same dependency injection library (Armature,
// Armature.Core), as the memory profiler's scopes call it: registrations made with Treat<T>() or
// TreatOverride<T>() (which replaces an earlier one), singletons that live as long as a lifetime.
using System;
using JetBrains.Lifetimes;
using BeatyBit.Armature.Interface;

namespace Armature.Core
{
  public class Builder
  {
    public Builder(params Builder[] parents)
    {
      Inner = new BeatyBit.Armature.Core.Builder(Array.ConvertAll(parents ?? new Builder[0], parent => parent?.Inner));
    }

    public BeatyBit.Armature.Core.Builder Inner { get; }

    public TreatingTuner<T> Treat<T>() => new TreatingTuner<T>(this);
    public TreatingTuner<T> TreatOverride<T>() => new TreatingTuner<T>(this);
    public T Build<T>() => Inner.Build<T>();
  }

  public class TreatingTuner<T>
  {
    private readonly Builder myBuilder;

    public TreatingTuner(Builder builder) { myBuilder = builder; }

    private ITreatingTuner<T> Inner => myBuilder.Inner.Treat<T>();

    public void AsInstance(T instance) => Inner.AsInstance(instance);
    public FinalTuner AsIs() => new FinalTuner(Inner.AsIs());
    public FinalTuner AsCreated<TImplementation>() => new FinalTuner(Inner.AsCreated<TImplementation>());
    public FinalTuner AsCreatedWith(Func<T> factory) => new FinalTuner(Inner.AsCreatedWith(factory));
    public FinalTuner AsCreatedWith<TDependency>(Func<TDependency, T> factory) => new FinalTuner(Inner.AsCreatedWith(factory));

    /// <summary>The type itself, as the registration of the implementation already made.</summary>
    public void As<TImplementation>() where TImplementation : T => Inner.AsCreatedWith(() => myBuilder.Build<TImplementation>());

    public void AsSingleton() => AsIs().AsSingleton();
  }

  public class FinalTuner
  {
    private readonly IFinalTuner myInner;

    public FinalTuner(IFinalTuner inner) { myInner = inner; }

    public void AsSingleton() => myInner.AsSingleton();

    /// <summary>One value for the builder, which does not outlive the scope's lifetime.</summary>
    public void AsSingleton(Lifetime lifetime) => myInner.AsSingleton();
  }
}

namespace Armature
{
  /// <summary>Creates values from a builder's registrations.</summary>
  public interface IFactory
  {
    T Create<T>();
  }

  public class BuilderFactory : IFactory
  {
    private readonly Core.Builder myBuilder;

    public BuilderFactory(Core.Builder builder) { myBuilder = builder; }

    public T Create<T>() => myBuilder.Build<T>();
  }
}
