// Stand-in for the dependency injection library BeatyBit.Armature (BeatyBit.Armature,
// BeatyBit.Armature.Core, BeatyBit.Armature.Interface): a builder holds registrations made with
// Treat<T>(tag) and an As* form, builds a registered type by its longest public constructor, and
// asks its parent builders for what it has no registration of. A registration is built with the
// builder that holds it, so a parent never sees a child's registrations. Building one whose lifetime
// has ended is cancelled (OperationCanceledException), as the work it was built for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeatyBit.Armature.Interface;

namespace BeatyBit.Armature
{
  /// <summary>Takes the value of a parameter from the registration under the given tag.</summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InjectAttribute : Attribute
  {
    public InjectAttribute(object tag = null) { Tag = tag; }
    public object Tag { get; }
  }

  public class ArmatureException : Exception
  {
    public ArmatureException(string message) : base(message) { }
  }
}

namespace BeatyBit.Armature.Interface
{
  public interface ITreatingTuner<in T>
  {
    IFinalTuner AsIs();
    IFinalTuner AsCreated<TImplementation>();
    void AsInstance(T instance);
    IFinalTuner AsCreatedWith(Func<T> factory);
    IFinalTuner AsCreatedWith<TDependency>(Func<TDependency, T> factory);
  }

  public interface IFinalTuner
  {
    /// <summary>Builds the value once and hands out the same value afterwards.</summary>
    IFinalTuner AsSingleton();
  }
}

namespace BeatyBit.Armature.Core
{
  public class Builder
  {
    private readonly Builder[] myParents;
    private readonly Dictionary<(Type, object), Registration> myRegistrations = new Dictionary<(Type, object), Registration>();

    public Builder(params Builder[] parents)
    {
      myParents = (parents ?? new Builder[0]).Where(parent => parent != null).ToArray();
    }

    public ITreatingTuner<T> Treat<T>(object tag = null) => new TreatingTuner<T>(this, tag);

    public T Build<T>(params object[] arguments) => (T) Build(typeof(T), null, arguments);

    public object Build(Type type, object tag, object[] arguments)
    {
      if (TryBuild(type, tag, arguments ?? new object[0], out var value)) return value;
      throw new ArmatureException($"No registration of {type}{(tag == null ? "" : $" tagged '{tag}'")}");
    }

    private bool TryBuild(Type type, object tag, object[] arguments, out object value)
    {
      Registration registration;
      lock (myRegistrations) myRegistrations.TryGetValue((type, tag), out registration);
      if (registration != null)
      {
        value = registration.Get(arguments);
        return true;
      }
      foreach (var parent in myParents)
        if (parent.TryBuild(type, tag, arguments, out value))
          return true;
      value = null;
      return false;
    }

    internal Registration Register(Type type, object tag, Func<object[], object> factory)
    {
      var registration = new Registration(factory);
      lock (myRegistrations) myRegistrations[(type, tag)] = registration;
      return registration;
    }

    /// <summary>Creates the type by its longest public constructor, arguments first, registrations next.</summary>
    internal object Create(Type type, object[] arguments)
    {
      var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                        ?? throw new ArmatureException($"{type} has no public constructor");
      var unused = arguments.ToList();
      var values = constructor.GetParameters().Select(parameter =>
      {
        var argument = unused.FirstOrDefault(parameter.ParameterType.IsInstanceOfType);
        if (argument != null)
        {
          unused.Remove(argument);
          return argument;
        }
        var tag = parameter.GetCustomAttribute<InjectAttribute>()?.Tag;
        if (TryBuild(parameter.ParameterType, tag, new object[0], out var value)) return value;
        if (parameter.HasDefaultValue) return parameter.DefaultValue;
        throw new ArmatureException($"{type} needs {parameter.ParameterType} '{parameter.Name}'{(tag == null ? "" : $" tagged '{tag}'")}, which is not registered");
      }).ToArray();
      try
      {
        return constructor.Invoke(values);
      }
      catch (TargetInvocationException e) when (e.InnerException != null)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        throw;
      }
    }

    internal class Registration : IFinalTuner
    {
      private readonly Func<object[], object> myFactory;
      private bool mySingleton;
      private bool myBuilt;
      private bool myBuilding;
      private bool myEnded;
      private object myValue;

      public Registration(Func<object[], object> factory)
      {
        myFactory = factory;
      }

      public IFinalTuner AsSingleton()
      {
        mySingleton = true;
        return this;
      }

      public object Get(object[] arguments)
      {
        lock (this)
        {
          if (myEnded) throw new OperationCanceledException("The lifetime of the registration has ended");
          if (mySingleton && myBuilt) return myValue;
          if (myBuilding) throw new ArmatureException("Cyclic dependency while building");
          myBuilding = true;
          try
          {
            var value = myFactory(arguments);
            if (mySingleton)
            {
              myValue = value;
              myBuilt = true;
            }
            return value;
          }
          finally
          {
            myBuilding = false;
          }
        }
      }

      /// <summary>Drops (and disposes) the value; building it again is cancelled.</summary>
      public void End()
      {
        lock (this)
        {
          myEnded = true;
          (myValue as IDisposable)?.Dispose();
          myValue = null;
        }
      }
    }

    private class TreatingTuner<T> : ITreatingTuner<T>
    {
      private readonly Builder myBuilder;
      private readonly object myTag;

      public TreatingTuner(Builder builder, object tag)
      {
        myBuilder = builder;
        myTag = tag;
      }

      public IFinalTuner AsIs() => AsCreated<T>();

      public IFinalTuner AsCreated<TImplementation>() =>
        myBuilder.Register(typeof(T), myTag, arguments => myBuilder.Create(typeof(TImplementation), arguments));

      public void AsInstance(T instance) => myBuilder.Register(typeof(T), myTag, _ => instance);

      public IFinalTuner AsCreatedWith(Func<T> factory) => myBuilder.Register(typeof(T), myTag, _ => factory());

      public IFinalTuner AsCreatedWith<TDependency>(Func<TDependency, T> factory) =>
        myBuilder.Register(typeof(T), myTag, _ => factory(myBuilder.Build<TDependency>()));
    }
  }
}
