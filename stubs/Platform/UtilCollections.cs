// Stand-in for more of the platform's general utilities (JetBrains.Util): empty instances, one-to-many
// maps, string formatting helpers and time spans from numbers (JetBrains.Util.Dotnet.TimeSpans).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EmptyArray<T>
  {
    public static readonly T[] Instance = new T[0];
  }

  public static class EmptyList<T>
  {
    public static readonly IReadOnlyList<T> Instance = new T[0];
  }

  public static class EmptyAction<T>
  {
    public static readonly Action<T> Instance = _ => { };
  }

  public class OneToSetMap<TKey, TValue>
  {
    private readonly Dictionary<TKey, HashSet<TValue>> myMap = new Dictionary<TKey, HashSet<TValue>>();

    public void Add(TKey key, TValue value)
    {
      if (!myMap.TryGetValue(key, out var set)) myMap[key] = set = new HashSet<TValue>();
      set.Add(value);
    }

    public void RemoveKey(TKey key) => myMap.Remove(key);
    public ICollection<TKey> Keys => myMap.Keys;
    public IReadOnlyCollection<TValue> Values => myMap.Values.SelectMany(s => s).ToList();
    public IReadOnlyCollection<TValue> this[TKey key] => myMap.TryGetValue(key, out var set) ? set.ToList() : new List<TValue>();
  }

  public class OneToListMap<TKey, TValue>
  {
    private readonly Dictionary<TKey, List<TValue>> myMap = new Dictionary<TKey, List<TValue>>();

    public void AddValue(TKey key, TValue value)
    {
      if (!myMap.TryGetValue(key, out var list)) myMap[key] = list = new List<TValue>();
      list.Add(value);
    }

    public void RemoveKey(TKey key) => myMap.Remove(key);
    public ICollection<TKey> Keys => myMap.Keys;

    /// <summary>The values of the key; empty for a key never added.</summary>
    public IList<TValue> this[TKey key] => myMap.TryGetValue(key, out var list) ? list : new List<TValue>();
  }

  public static class StringUtil
  {
    public static bool IsNullOrEmpty(string text) => string.IsNullOrEmpty(text);
    public static string Join<T>(IEnumerable<T> items, string separator) => string.Join(separator, items);
  }

  public static class UtilEx
  {
    public static string FormatEx(this string format, params object[] args) => string.Format(format, args);
    public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);
    public static bool IsNullOrEmpty(this FileSystemPath path) => path == null || path.IsEmpty;
    public static TimeSpan Milliseconds(this int count) => TimeSpan.FromMilliseconds(count);
    public static TimeSpan Seconds(this int count) => TimeSpan.FromSeconds(count);
    public static List<T> AsList<T>(this IEnumerable<T> items) => items as List<T> ?? items.ToList();
    public static IEnumerable<T> Concat<T>(this IEnumerable<T> items, T item) => items.Concat(new[] { item });
    public static void InfoFormat(this ILogger logger, string format, params object[] args) => logger.Info(string.Format(format, args));
  }

  public sealed class Pair<TFirst, TSecond>
  {
    public Pair(TFirst first, TSecond second)
    {
      First = first;
      Second = second;
    }

    public TFirst First { get; }
    public TSecond Second { get; }
    public override string ToString() => $"({First}, {Second})";
  }
}

namespace JetBrains.Util.Dotnet.TimeSpans { internal static class NamespaceMarker { } }
