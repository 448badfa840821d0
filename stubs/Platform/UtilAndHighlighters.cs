// Stand-in for the platform helpers the runtime-analysis core calls (JetBrains.Util,
// JetBrains.Util.dataStructures, JetBrains.Util.Collections, JetBrains.Application.Threading,
// JetBrains.Application.Settings): formatted logging, clonable values, collection helpers, a small
// frugal list and an object pool, tasks of wait handles, main-thread starts, timed actions and indexed
// settings entries; text ranges, the registration of highlighters (JetBrains.TextControl.DocumentMarkup)
// and the code analysis zone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.Util
{
  public interface ICloneable<out T> : ICloneable
  {
    new T Clone();
  }

  public static class ILoggerEx
  {
    private static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

    public static void Trace(this ILogger logger, string format, params object[] args)
    {
      if (logger.IsEnabled(LoggingLevel.TRACE)) logger.Log(LoggingLevel.TRACE, Format(format, args));
    }

    public static void Verbose(this ILogger logger, string format, params object[] args)
    {
      if (logger.IsEnabled(LoggingLevel.VERBOSE)) logger.Log(LoggingLevel.VERBOSE, Format(format, args));
    }

    public static void Info(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.INFO, Format(format, args));
    public static void Warn(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.WARN, Format(format, args));
    public static void Error(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.ERROR, Format(format, args));
    public static void Error(this ILogger logger, Exception exception, string format, params object[] args) => logger.Log(LoggingLevel.ERROR, Format(format, args), exception);

    public static ILogger GetSublogger(this ILogger logger, string name) => Logging.Logger.GetLogger(logger.Category + "." + name);

    public static T Catch<T>(this ILogger logger, Func<T> action)
    {
      try
      {
        return action();
      }
      catch (Exception e)
      {
        logger.Log(LoggingLevel.ERROR, e.Message, e);
        return default;
      }
    }

    public static void LogException(this ILogger logger, LoggingLevel level, Exception exception, ExceptionOrigin origin, string message) =>
      logger.Log(level, $"{message} ({origin})", exception);

    public static void LogExceptionSilently(this ILogger logger, Exception exception) => logger.Log(LoggingLevel.WARN, exception.Message, exception);
  }

  public static class EnumEx
  {
    public static T[] GetValues<T>() where T : struct, Enum => (T[]) Enum.GetValues(typeof(T));
  }

  public static class ExceptionDataEx
  {
    public static TException AddDataUnsafe<TException>(this TException exception, string key, object value) where TException : Exception
    {
      exception.Data[key] = value;
      return exception;
    }

    public static void AddSimpleData<TException>(this TException exception, string key, object value) where TException : Exception =>
      exception.Data[key] = value;
  }

  public static class CollectionQueriesEx
  {
    public static T[] WhereNotNull<T>(this T[] items) => items.Where(item => item != null).ToArray();
    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items) => items.Where(item => item != null);
    public static bool IsNullOrEmpty<T>(this ICollection<T> items) => items == null || items.Count == 0;
    public static TValue GetValueSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
      dictionary.TryGetValue(key, out var value) ? value : default;

    public static TCollection AddRangeFluent<TCollection, T>(this TCollection collection, IEnumerable<T> items) where TCollection : ICollection<T>
    {
      foreach (var item in items) collection.Add(item);
      return collection;
    }

    public static string AggregateString<T>(this IEnumerable<T> items, string separator) => string.Join(separator, items);
  }

  /// <summary>A range of offsets in a text, the end excluded.</summary>
  public readonly struct TextRange
  {
    public TextRange(int startOffset, int endOffset)
    {
      StartOffset = startOffset;
      EndOffset = endOffset;
    }

    public int StartOffset { get; }
    public int EndOffset { get; }
    public int Length => EndOffset - StartOffset;
    public override string ToString() => $"({StartOffset}-{EndOffset})";
  }
}

namespace JetBrains.Util.dataStructures
{
  /// <summary>A list value that holds its items in an array, growing it when full.</summary>
  public struct FrugalLocalList<T> : IEnumerable<T>
  {
    private T[] myItems;
    private int myCount;

    public static FrugalLocalList<T> Of(T item)
    {
      var list = new FrugalLocalList<T>();
      list.Add(item);
      return list;
    }

    public int Count => myCount;

    /// <summary>
    /// Unlike the platform's FrugalLocalList, which holds a few items inline without allocating an
    /// array, this stub allocates a one-item array on the first Add and doubles it each time it is
    /// full, so a list of one, two, three or five items has an array of 1, 2, 4 or 8.
    /// </summary>
    public void Add(T item)
    {
      if (myItems == null) myItems = new T[1];
      else if (myCount == myItems.Length) Array.Resize(ref myItems, myCount * 2);
      myItems[myCount++] = item;
    }

    public IEnumerator<T> GetEnumerator()
    {
      for (var i = 0; i < myCount; i++) yield return myItems[i];
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace JetBrains.Util.Collections
{
  /// <summary>Hands out returned objects again before creating new ones.</summary>
  public class ObjectPool<T> where T : class
  {
    private readonly Func<T> myFactory;
    private readonly Stack<T> myFree = new Stack<T>();

    public ObjectPool(Func<T> factory) { myFactory = factory; }

    public T GetObject()
    {
      lock (myFree) return myFree.Count > 0 ? myFree.Pop() : myFactory();
    }

    public void ReturnObject(T item)
    {
      lock (myFree) myFree.Push(item);
    }
  }
}

namespace JetBrains.Util.Threading
{
  public static class WaitHandleEx
  {
    /// <summary>A task that completes when the handle is signalled, or is cancelled by the token or the timeout.</summary>
    public static Task ToTask(this WaitHandle handle, TimeSpan? timeout, CancellationToken cancellationToken)
    {
      var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
      var registration = ThreadPool.RegisterWaitForSingleObject(handle, (_, timedOut) =>
      {
        if (timedOut) completion.TrySetCanceled();
        else completion.TrySetResult(true);
      }, null, timeout ?? Timeout.InfiniteTimeSpan, true);
      var cancellation = cancellationToken.Register(() => completion.TrySetCanceled());
      completion.Task.ContinueWith(_ =>
      {
        registration.Unregister(null);
        cancellation.Dispose();
      });
      return completion.Task;
    }
  }
}

namespace JetBrains.Application.Threading
{
  /// <summary>Runs actions after a delay unless their lifetime ends first.</summary>
  public class TimedActions
  {
    public static readonly TimedActions Instance = new TimedActions();

    public void Queue(Lifetime lifetime, string name, Action action, TimeSpan delay) =>
      Task.Delay(delay, lifetime.ToCancellationToken()).ContinueWith(task =>
      {
        if (!task.IsCanceled && lifetime.IsAlive) ReentrancyGuard.Instance.Execute(name, action);
      });
  }

  public static class ShellLocksStartsEx
  {
    public static void AssertNonMainThread(this IShellLocks locks)
    {
      if (locks.IsMainThread) throw new InvalidOperationException("Must not be called on the main thread");
    }

    public static Task StartMainRead(this IShellLocks locks, Lifetime lifetime, Action action) => locks.Queue(lifetime, "StartMainRead", action);

    public static Task StartMainUnguarded(this IShellLocks locks, Lifetime lifetime, Action action) => locks.Queue(lifetime, "StartMainUnguarded", action);

    public static Task StartBackgroundAsync(this IShellLocks locks, Lifetime lifetime, Func<Task> action) =>
      lifetime.IsAlive ? Task.Run(action, lifetime.ToCancellationToken()) : Task.CompletedTask;

    extension(IShellLocks locks)
    {
      public TimedActions TimedActions => TimedActions.Instance;
    }
  }
}

namespace JetBrains.Application.Settings
{
  /// <summary>The type of a settings entry that holds one value per key.</summary>
  public interface IIndexedEntry<TKey, TValue>
  {
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class SettingsIndexedEntryAttribute : Attribute
  {
    public SettingsIndexedEntryAttribute(Type resourceType, string descriptionResourceName) { Description = descriptionResourceName; }
    public string Description { get; }
  }
}

namespace JetBrains.Util.Interop { internal static class NamespaceMarker { } }

namespace JetBrains.TextControl.DocumentMarkup
{
  public enum EffectType { TEXT, SOLID_BACKGROUND, GUTTER_MARK, FRAME, WAVE }

  public static class HighlighterGroupPriority
  {
    public const int EDITOR_HIGHLIGHTER = 100;
  }

  /// <summary>Declares a group of highlighters the settings show together.</summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RegisterHighlighterGroupAttribute : Attribute
  {
    public RegisterHighlighterGroupAttribute(string id, string presentableName, int priority)
    {
      Id = id;
      PresentableName = presentableName;
      Priority = priority;
    }

    public string Id { get; }
    public string PresentableName { get; }
    public int Priority { get; }
    public Type RiderNamesProviderType { get; set; }
  }

  /// <summary>Declares a highlighter: how text it marks looks.</summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RegisterHighlighterAttribute : Attribute
  {
    public RegisterHighlighterAttribute(string id) { Id = id; }

    public string Id { get; }
    public string BackgroundColor { get; set; }
    public string DarkBackgroundColor { get; set; }
    public EffectType EffectType { get; set; }
    public bool TransmitUpdates { get; set; }
    public Type GutterMarkType { get; set; }
    public Type RiderPresentableNameResourceType { get; set; }
    public string RiderPresentableNameResourceName { get; set; }
  }
}

namespace JetBrains.ReSharper.Resources.Shell
{
  using JetBrains.Application.BuildScript.Application.Zones;

  /// <summary>The zone of the code analysis features.</summary>
  public interface PsiFeaturesImplZone : IZone
  {
  }
}
