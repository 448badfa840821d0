// Stand-in for the platform pieces the runtime analysis IDE glue and the monitoring services call
// (JetBrains.Application.Components, JetBrains.Application.Threading, JetBrains.Application.Settings,
// JetBrains.ReSharper.Resources.Shell): startup activities, main-thread starts without locks at
// hand, and indexed settings entries (one value per key) with their change notification.
using System;
using System.Collections.Generic;
using System.Linq;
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
  public static class TaskSchedulerPart017Ex
  {
    public static Task Queue(this TaskScheduler scheduler, Action action) =>
      Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);
  }
}

namespace JetBrains.ReSharper.Resources.Shell
{
  public static partial class ShellLifetimes
  {
    /// <summary>Work for the main thread: run under the guard, unless the lifetime is gone.</summary>
    public static Task StartMainUnguarded(Lifetime lifetime, Action action) =>
      Task.Run(() => { if (lifetime.IsAlive) Application.Threading.ReentrancyGuard.Instance.Execute("StartMainUnguarded", action); });

    public static Task StartMainRead(Lifetime lifetime, Action action) =>
      Task.Run(() => { if (lifetime.IsAlive) Application.Threading.ReentrancyGuard.Instance.Execute("StartMainRead", action); });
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
    public static MemberInfo GetIndexedEntry<TKey, TIndex, TValue>(this SettingsSchema schema, Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> expression) =>
      SettingsStoreEx.GetEntry(expression);

    public static MemberInfo GetScalarEntry<TKey, TValue>(this SettingsSchema schema, Expression<Func<TKey, TValue>> expression) =>
      SettingsStoreEx.GetEntry(expression);

    /// <summary>The keys and values of an indexed entry; none when nothing is stored.</summary>
    public static IEnumerable<KeyValuePair<object, object>> EnumIndexedValues(this IContextBoundSettingsStore store, MemberInfo entry, IDictionary<object, object> keyIndices)
    {
      object stored;
      try { stored = store.GetValue(entry); }
      catch (ArgumentException) { yield break; }
      if (!(stored is System.Collections.IDictionary values)) yield break;
      foreach (System.Collections.DictionaryEntry pair in values) yield return new KeyValuePair<object, object>(pair.Key, pair.Value);
    }

    public static void SetIndexedValue<TKey, TIndex, TValue>(this IContextBoundSettingsStore store, Expression<Func<TKey, IIndexedEntry<TIndex, TValue>>> expression, TIndex index, TValue value)
    {
      var entry = SettingsStoreEx.GetEntry(expression);
      var values = new IndexedEntry<TIndex, TValue>();
      foreach (var pair in store.EnumIndexedValues(entry, null)) values[(TIndex) pair.Key] = (TValue) pair.Value;
      values[index] = value;
      store.SetValue(entry, values);
    }

    extension(MemberInfo changed)
    {
      /// <summary>The entries a change notification names.</summary>
      public IReadOnlyCollection<MemberInfo> ChangedEntries => new[] { changed };
    }
  }
}
