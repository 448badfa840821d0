// Stand-in for the platform pieces the runtime analysis IDE glue and the monitoring services call
// (JetBrains.Application.Components, JetBrains.Application.Threading, JetBrains.Application.Settings,
// JetBrains.ReSharper.Resources.Shell): startup activities, main-thread starts without locks at
// hand, and indexed settings entries (one value per key) with their change notification.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Components
{
  /// <summary>A component that is created when its container starts.</summary>
  public interface IStartupActivity
  {
  }
}

namespace JetBrains.Application.Threading
{
  public static class TaskSchedulerQueueEx
  {
    public static Task Queue(this TaskScheduler scheduler, Action action) =>
      Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);
  }

  /// <summary>Where settings notifications are delivered; here on the thread that changes the value.</summary>
  public class ApartmentForNotifications
  {
    public static ApartmentForNotifications Primary(IShellLocks locks) => new ApartmentForNotifications();
  }
}

namespace JetBrains.ReSharper.Resources.Shell
{
  public static class ShellLifetimes
  {
    /// <summary>Work for the main thread: run under the guard, unless the lifetime is gone.</summary>
    public static Task StartMainUnguarded(Lifetime lifetime, Action action) =>
      Task.Run(() => { if (lifetime.IsAlive) Application.Threading.ReentrancyGuard.Instance.Execute("StartMainUnguarded", action); });

    public static Task StartMainRead(Lifetime lifetime, Action action) =>
      Task.Run(() => { if (lifetime.IsAlive) Application.Threading.ReentrancyGuard.Instance.Execute("StartMainRead", action); });

    public static Task StartBackgroundAsync(Lifetime lifetime, Func<Task> action) =>
      lifetime.IsAlive ? Task.Run(action) : Task.CompletedTask;
  }
}

namespace JetBrains.Application.Settings
{
  /// <summary>The stored value of an indexed entry: its keys and values.</summary>
  public class IndexedEntry<TIndex, TValue> : Dictionary<TIndex, TValue>, IIndexedEntry<TIndex, TValue>
  {
  }

  public static class IndexedSettingsEx
  {
    public static SettingsIndexedEntry GetIndexedEntry<TKey, TIndex, TValue>(this SettingsSchema schema, Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> expression) =>
      new SettingsIndexedEntry(SettingsStoreEx.GetEntry(expression));

    public static SettingsScalarEntry GetScalarEntry<TKey, TValue>(this SettingsSchema schema, Expression<Func<TKey, TValue>> expression) =>
      new SettingsScalarEntry(SettingsStoreEx.GetEntry(expression));

    /// <summary>The keys and values of an indexed entry; none when nothing is stored.</summary>
    public static IEnumerable<KeyValuePair<object, object>> EnumIndexedValues(this IContextBoundSettingsStore store, SettingsIndexedEntry entry, IDictionary<object, object> keyIndices)
    {
      try { return store.EnumIndexedValues(entry); }
      catch (ArgumentException) { return new Dictionary<object, object>(); }
    }

    public static void SetIndexedValue<TKey, TIndex, TValue>(this IContextBoundSettingsStore store, Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> expression, TIndex index, TValue value) =>
      store.SetIndexedValue(new SettingsIndexedEntry(SettingsStoreEx.GetEntry(expression)), index, value);

    /// <summary>Writes the value at the index, keeping the entry's other values.</summary>
    public static void SetIndexedValue(this IContextBoundSettingsStore store, SettingsIndexedEntry entry, object index, object value)
    {
      var values = (System.Collections.IDictionary) Activator.CreateInstance(typeof(IndexedEntry<,>).MakeGenericType(SettingsStore.EntryType(entry.Member).GetGenericArguments()));
      foreach (var pair in store.EnumIndexedValues(entry, null)) values[pair.Key] = pair.Value;
      values[index] = value;
      store.SetValue(entry.Member, values);
    }

    extension(MemberInfo changed)
    {
      /// <summary>The entries a change notification names.</summary>
      public ChangedEntries ChangedEntries => new ChangedEntries(changed);
    }

    public static DataFlow.IProperty<TValue> GetValueProperty2<TKey, TValue>(this IContextBoundSettingsStore store, Lifetime lifetime, Expression<Func<TKey, TValue>> expression, Threading.ApartmentForNotifications apartment) =>
      store.GetValueProperty(lifetime, expression);
  }

  public class ChangedEntries
  {
    private readonly MemberInfo myChanged;

    public ChangedEntries(MemberInfo changed) { myChanged = changed; }

    public bool Contains(SettingsScalarEntry entry) => Equals(entry.Member, myChanged);
  }
}

namespace JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations
{
  public interface ISolutionConfigurationAndPlatform
  {
    string Uid { get; }
  }

  /// <summary>A solution configuration and platform, such as Debug and Any CPU.</summary>
  public class SolutionConfigurationAndPlatform : ISolutionConfigurationAndPlatform
  {
    public SolutionConfigurationAndPlatform(string configuration, string platform)
    {
      Configuration = configuration;
      Platform = platform;
    }

    public string Configuration { get; }
    public string Platform { get; }
    public string Uid => Configuration + "|" + Platform;
  }

  /// <summary>Stands for no configuration.</summary>
  public class MissingSolutionConfigurationAndPlatform : ISolutionConfigurationAndPlatform
  {
    public static readonly MissingSolutionConfigurationAndPlatform Instance = new MissingSolutionConfigurationAndPlatform();
    public string Uid => "";
  }

  public interface IActiveConfigurationManager
  {
    DataFlow.IProperty<ISolutionConfigurationAndPlatform> ActiveConfigurationAndPlatform { get; }
  }

  /// <summary>The solution's active configuration: Debug | Any CPU until the user picks another.</summary>
  [SolutionComponent]
  public class ActiveConfigurationManager : IActiveConfigurationManager
  {
    public DataFlow.IProperty<ISolutionConfigurationAndPlatform> ActiveConfigurationAndPlatform { get; } =
      new DataFlow.Property<ISolutionConfigurationAndPlatform>("ActiveConfigurationAndPlatform", new SolutionConfigurationAndPlatform("Debug", "Any CPU"));
  }
}

namespace JetBrains.IDE.UI.Extensions
{
  using JetBrains.Collections.Viewable;
  using JetBrains.DataFlow;

  /// <summary>Joins a backend property to a protocol property: one way (FlowIntoRd) or both ways (Bind).</summary>
  public static class RdPropertyBindingEx
  {
    public static void FlowIntoRd<T>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<T> target)
    {
      target.Value = source.Value;
      source.Change.Advise(lifetime, args => target.Value = args.New);
    }

    public static void Bind<T>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<T> target)
    {
      source.FlowIntoRd(lifetime, target);
      target.Change.Advise(lifetime, value => source.SetValue(value));
    }
  }
}

namespace JetBrains.Util
{
  public static class Pair
  {
    public static Pair<TFirst, TSecond> Of<TFirst, TSecond>(TFirst first, TSecond second) => new Pair<TFirst, TSecond>(first, second);
  }

  public static class EnumerableMapEx
  {
    public static List<TResult> ToList<T, TResult>(this IEnumerable<T> items, Func<T, TResult> map) => System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(items, map));
  }
}

namespace JetBrains.Application.Help
{
  /// <summary>The help topics the IDE opens; here those of the runtime analysis issues.</summary>
  public enum HelpId
  {
    DpaHelp_ClosureAllocation,
    DpaHelp_LohAllocation,
    DpaHelp_SohAllocation,
    DpaHelp_SqlCommandCount,
    DpaHelp_SqlRecordCount,
    DpaHelp_SqlConnectionCount,
    DpaHelp_SqlCommandDuration,
    DpaHelp_AspControllerActionDuration,
    DpaHelp_AspHandlerDuration,
    DpaHelp_AspViewComponentDuration
  }
}
