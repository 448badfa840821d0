// Stand-in for the application platform's component model (JetBrains.Application.Parts,
// JetBrains.Application.Components): component attributes and a small container that finds marked
// classes in the loaded assemblies and creates them with constructor injection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Parts
{
  public enum Instantiation
  {
    DemandAnyThreadSafe,
    DemandAnyThreadUnsafe,
    ContainerAsyncAnyThreadSafe,
    ContainerAsyncAnyThreadUnsafe,
    ContainerAsyncPrimaryThread,
    ContainerSyncPrimaryThread,
    Demand
  }

  /// <summary>Marks a class that a component container creates.</summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public abstract class PartAttribute : Attribute
  {
    /// <summary>
    /// This stub only stores the instantiation mode, and nothing in this stub's container reads it:
    /// every part is created on first request or by ComposeAll, whatever mode it carries. The
    /// platform instead uses the mode to decide when, and on which thread, a part is created.
    /// </summary>
    protected PartAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) { Instantiation = instantiation; }
    public Instantiation Instantiation { get; }
  }
}

namespace JetBrains.Application
{
  using JetBrains.Application.Parts;

  public sealed class ShellComponentAttribute : PartAttribute
  {
    public ShellComponentAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) : base(instantiation) { }
  }
}

namespace JetBrains.Application.Components
{
  /// <summary>
  /// Creates the classes marked with one part attribute, once each, passing constructor arguments
  /// from its own components, the parent container's, its lifetime and the extra values given.
  /// </summary>
  public class ComponentContainer : IComponentContainer
  {
    private readonly ComponentContainer myParent;
    private readonly List<Type> myTypes = new List<Type>();
    private readonly Dictionary<Type, object> myInstances = new Dictionary<Type, object>();
    private readonly HashSet<Type> myCreating = new HashSet<Type>();
    private readonly List<object> myValues = new List<object>();

    public ComponentContainer(Lifetime lifetime, string id, ComponentContainer parent = null)
    {
      Lifetime = lifetime;
      Id = id;
      myParent = parent;
    }

    public Lifetime Lifetime { get; }
    public string Id { get; }

    public ComponentContainer RegisterValue(object value)
    {
      myValues.Add(value);
      return this;
    }

    public ComponentContainer RegisterParts<TAttribute>(IEnumerable<Assembly> assemblies) where TAttribute : Attribute
    {
      foreach (var assembly in assemblies)
      {
        Type[] types;
        try { types = assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
        myTypes.AddRange(types.Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetCustomAttribute<TAttribute>(false) != null));
      }
      return this;
    }

    public IEnumerable<Type> PartTypes => myTypes;

    /// <summary>Creates every registered part that is not created yet.</summary>
    public void ComposeAll()
    {
      foreach (var type in myTypes.ToList()) GetInstance(type);
    }

    public T GetComponent<T>() where T : class => (T) Resolve(typeof(T)) ?? throw new InvalidOperationException($"No component {typeof(T)} in {Id}");

    public T TryGetComponent<T>() where T : class => (T) Resolve(typeof(T));

    public IEnumerable<T> GetComponents<T>() where T : class => ResolveAll(typeof(T)).Cast<T>();

    public object Resolve(Type type)
    {
      var value = myValues.LastOrDefault(type.IsInstanceOfType);
      if (value != null) return value;
      var part = myTypes.Where(type.IsAssignableFrom).FirstOrDefault(t => !IsHidden(t));
      if (part != null) return GetInstance(part);
      return myParent?.Resolve(type);
    }

    private bool IsHidden(Type part) =>
      myTypes.Any(t => t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHideImplementation<>) && i.GetGenericArguments()[0] == part));

    public IEnumerable<object> ResolveAll(Type type)
    {
      var own = myValues.Where(type.IsInstanceOfType).Concat(myTypes.Where(type.IsAssignableFrom).Select(GetInstance));
      return myParent == null ? own.ToList() : myParent.ResolveAll(type).Concat(own).ToList();
    }

    private object GetInstance(Type type)
    {
      if (myInstances.TryGetValue(type, out var instance)) return instance;
      if (!myCreating.Add(type)) throw new InvalidOperationException($"Circular dependency on {type} in {Id}");
      try
      {
        var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        var arguments = constructor.GetParameters().Select(p => ResolveParameter(type, p)).ToArray();
        instance = constructor.Invoke(arguments);
        myInstances[type] = instance;
        if (instance is IDisposable disposable) Lifetime.OnTermination(disposable);
        return instance;
      }
      finally
      {
        myCreating.Remove(type);
      }
    }

    private object ResolveParameter(Type owner, ParameterInfo parameter)
    {
      var type = parameter.ParameterType;
      if (type == typeof(Lifetime)) return Lifetime;
      if (type.IsGenericType)
      {
        var definition = type.GetGenericTypeDefinition();
        var argument = type.GetGenericArguments()[0];
        if (definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyCollection<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>))
        {
          var all = ResolveAll(argument).ToList();
          var array = Array.CreateInstance(argument, all.Count);
          for (var i = 0; i < all.Count; i++) array.SetValue(all[i], i);
          return array;
        }
        if (definition == typeof(Lazy<>))
          return Activator.CreateInstance(type, CreateLazyFactory(argument));
        if (definition == typeof(ILazy<>))
          return Activator.CreateInstance(typeof(LazyComponent<>).MakeGenericType(argument), CreateLazyFactory(argument));
      }
      var resolved = Resolve(type);
      if (resolved != null) return resolved;
      if (type == typeof(JetBrains.Util.ILogger)) return JetBrains.Util.Logging.Logger.GetLogger(owner);
      if (parameter.HasDefaultValue) return parameter.DefaultValue;
      throw new InvalidOperationException($"{owner} needs {type}, which {Id} does not have");
    }

    private Delegate CreateLazyFactory(Type type)
    {
      var method = typeof(ComponentContainer).GetMethod(nameof(ResolveTyped), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(type);
      return Delegate.CreateDelegate(typeof(Func<>).MakeGenericType(type), this, method);
    }

    private T ResolveTyped<T>() => (T) Resolve(typeof(T));
  }

  /// <summary>Replaces the component T: where both are registered, T is not used.</summary>
  public interface IHideImplementation<T>
  {
  }

  /// <summary>A component created on its first use.</summary>
  public interface ILazy<out T>
  {
    T Value { get; }
  }

  public class LazyComponent<T> : ILazy<T>
  {
    private readonly Lazy<T> myLazy;
    public LazyComponent(Func<T> factory) { myLazy = new Lazy<T>(factory); }
    public T Value => myLazy.Value;
  }

  public interface IComponentContainer
  {
    T GetComponent<T>() where T : class;
    T TryGetComponent<T>() where T : class;
    IEnumerable<T> GetComponents<T>() where T : class;
  }
}
