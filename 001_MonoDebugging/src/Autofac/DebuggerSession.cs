using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Debugger.Common.PathResolution;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Marks a class that a debugger session creates: for sessions whose debugger type is the given
  /// one or derives from it, or for every session when no type is given.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class DebuggerSessionComponentAttribute : Attribute
  {
    public DebuggerSessionComponentAttribute(Type debuggerType = null)
    {
      DebuggerType = debuggerType;
    }

    public Type DebuggerType { get; }
  }

  /// <summary>A property of a session component that the session sets after creating it.</summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class InjectedAttribute : Attribute
  {
  }

  /// <summary>A kind of debugger; its sessions get the components marked for it or for a base kind.</summary>
  public abstract class DebuggerType
  {
    public virtual string Name => GetType().Name;
  }

  /// <summary>
  /// A debugging session: the container of the session components found in the given assemblies.
  /// Components are created on first request, once each; open generic components are closed for
  /// the value and thread types they are asked for. The container ends with the session lifetime.
  /// </summary>
  public class DebuggerSession : IDebuggerSessionInternal
  {
    private readonly IContainer myContainer;
    private readonly List<Type> myComponentTypes;
    private long myDebuggeeTimestamp;

    public DebuggerSession(Lifetime lifetime, DebuggerType debuggerType, IEnumerable<Assembly> assemblies, Action<ContainerBuilder> register = null)
    {
      Lifetime = lifetime;
      DebuggerType = debuggerType;
      myComponentTypes = assemblies.SelectMany(GetLoadableTypes).Where(IsComponentFor).ToList();

      var builder = new ContainerBuilder();
      builder.RegisterInstance(this).As(GetType()).AsSelf().AsImplementedInterfaces().ExternallyOwned();
      builder.Register(_ => lifetime).As<Lifetime>();
      var logger = new ResolvedParameter((p, _) => p.ParameterType == typeof(ILogger), (p, _) => Logger.GetLogger(p.Member.DeclaringType));
      var injected = new DelegatePropertySelector((property, _) => property.GetCustomAttribute<InjectedAttribute>() != null);
      foreach (var type in myComponentTypes)
      {
        if (type.IsGenericTypeDefinition)
          builder.RegisterGeneric(type).AsSelf().AsImplementedInterfaces().SingleInstance().WithParameter(logger).PropertiesAutowired(injected, true);
        else
          builder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance().WithParameter(logger).PropertiesAutowired(injected, true);
      }
      builder.RegisterType<HeuristicPathResolver>().SingleInstance();
      register?.Invoke(builder);
      myContainer = builder.Build();
      lifetime.OnTermination(myContainer);
    }

    public Lifetime Lifetime { get; }
    public DebuggerType DebuggerType { get; }
    public DebuggerSessionOptions Options { get; } = new DebuggerSessionOptions();
    public Client.DebuggerOptions.IEvaluationOptions EvaluationOptions => Options.EvaluationOptions;
    public virtual IPathResolutionManager PathResolutionManager { get; } = new PathResolutionManager();
    /// <summary>The session's app domains component, or one that knows no app domain.</summary>
    public virtual Client.AppDomainsInfo.IAppDomainsManager AppDomainsManager => TryGetComponent<Client.AppDomainsInfo.IAppDomainsManager>() ?? NoAppDomains.Instance;
    public long DebuggeeTimestamp => System.Threading.Interlocked.Read(ref myDebuggeeTimestamp);
    public ISignal<TargetNotificationEventArgs> TargetNotificationSent { get; } = new Signal<TargetNotificationEventArgs>();
    public ISignal<string> DebuggerOutput { get; } = new Signal<string>();
    public ISignal<ModuleLoadedEventArgs> ModuleLoaded { get; } = new Signal<ModuleLoadedEventArgs>();
    public ISignal<ModuleLoadedEventArgs> ModuleUnloaded { get; } = new Signal<ModuleLoadedEventArgs>();
    /// <summary>A stop or the exit of the debuggee.</summary>
    public ISignal<TargetEventArgs> TargetEvent { get; } = new Signal<TargetEventArgs>();

    public T GetComponent<T>() where T : class => myContainer.Resolve<T>();
    public T TryGetComponent<T>() where T : class => myContainer.ResolveOptional<T>();
    public IEnumerable<T> GetComponents<T>() where T : class => myContainer.Resolve<IEnumerable<T>>();

    /// <summary>Creates every non-generic component that is not created yet.</summary>
    public void ComposeAll()
    {
      foreach (var type in myComponentTypes.Where(t => !t.IsGenericTypeDefinition))
        myContainer.Resolve(type);
    }

    public void IncrementDebuggeeTimestamp() => System.Threading.Interlocked.Increment(ref myDebuggeeTimestamp);

    public TimestampedValue<T> CreateTimestampedValue<T>(Func<T> factory) where T : class => new TimestampedValue<T>(this, factory);

    public void RaiseTargetNotificationSent(string message, NotificationType type, NotificationSubject subject) =>
      TargetNotificationSent.Fire(new TargetNotificationEventArgs(message, type, subject));

    public void OnDebuggerOutput(bool isStdErr, string text) => DebuggerOutput.Fire(text);
    public void RaiseModuleLoaded(ModuleLoadedEventArgs args) => ModuleLoaded.Fire(args);
    public void RaiseModuleUnloaded(ModuleLoadedEventArgs args) => ModuleUnloaded.Fire(args);

    private class NoAppDomains : Client.AppDomainsInfo.IAppDomainsManager
    {
      public static readonly NoAppDomains Instance = new NoAppDomains();
      public Client.AppDomainsInfo.IAppDomainInfo GetAppDomainInfoById(ulong id) => null;
    }

    private bool IsComponentFor(Type type)
    {
      var attribute = type.GetCustomAttribute<DebuggerSessionComponentAttribute>(false);
      return attribute != null && !type.IsAbstract && (attribute.DebuggerType == null || attribute.DebuggerType.IsInstanceOfType(DebuggerType));
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
      try { return assembly.GetTypes(); }
      catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
    }
  }
}
