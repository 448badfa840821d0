// Stand-in for platform utilities (JetBrains.Util) as the debugger backends of parts 003 and 005 call them.
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public static class DebuggerFileSystemPathEx
  {
    extension(FileSystemPath path)
    {
      public bool IsAbsolute => !path.IsEmpty && Path.IsPathRooted(path.FullPath);
      public bool IsValidOnCurrentOS => path.FullPath.IndexOfAny(Path.GetInvalidPathChars()) < 0;
    }

    public static byte[] ReadAllBytes(this FileSystemPath path) => File.ReadAllBytes(path.FullPath);

    extension(FileSystemPath path)
    {
      /// <summary>The path to open the file with.</summary>
      public string FileAccessPath => path.FullPath;
    }

    /// <summary>The path in quotes when it has spaces.</summary>
    public static string QuoteIfNeeded(this FileSystemPath path) => path.FullPath.IndexOf(' ') >= 0 ? "\"" + path.FullPath + "\"" : path.FullPath;
  }

  public static class SoftCorUtil
  {
    extension(CollectionUtil)
    {
      public static IEnumerable<T> Concat<T>(IEnumerable<T> first, IEnumerable<T> second) => System.Linq.Enumerable.Concat(first, second);
    }

    public static int ToInt(this bool value) => value ? 1 : 0;

    public static string Join(this IEnumerable<string> items, string separator) => string.Join(separator, items);

    public static FileSystemPath GetPath(this System.Reflection.Assembly assembly) => FileSystemPath.Parse(assembly.Location);

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      foreach (var item in items)
        collection.Add(item);
    }

    public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      foreach (var item in items)
        collection.Remove(item);
    }

    /// <summary>Times the work up to disposal, when the level is on.</summary>
    public static IDisposable StopwatchCookie(this LogWithLevel? log, string name)
    {
      var stopwatch = System.Diagnostics.Stopwatch.StartNew();
      return new Lifetimes.DisposeAction(() => log?.Log($"{name} took {stopwatch.ElapsedMilliseconds} ms"));
    }
  }

  public enum JetArchitecture { Unknown, X86, X64, ARM, ARM64 }

  public static class ProcessorUtil
  {
    public static JetArchitecture ProcessArchitecture
    {
      get
      {
        switch (System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture)
        {
          case System.Runtime.InteropServices.Architecture.X86: return JetArchitecture.X86;
          case System.Runtime.InteropServices.Architecture.X64: return JetArchitecture.X64;
          case System.Runtime.InteropServices.Architecture.Arm: return JetArchitecture.ARM;
          case System.Runtime.InteropServices.Architecture.Arm64: return JetArchitecture.ARM64;
          default: return JetArchitecture.Unknown;
        }
      }
    }
  }

  public static class SoftCorLoggerEx
  {
    /// <summary>Runs the action; its exception is logged, not thrown.</summary>
    public static void Catch(this ILogger logger, Action action, ExceptionOrigin origin)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        logger.Warn(e, origin, "Caught");
      }
    }

    public static void Warn(this ILogger logger, Exception exception, ExceptionOrigin origin, string message) =>
      logger.Log(LoggingLevel.WARN, $"{message} ({origin})", exception);

    /// <summary>The message is built only when tracing is on.</summary>
    public static void Trace(this ILogger logger, Func<string> message)
    {
      if (logger.IsEnabled(LoggingLevel.TRACE))
        logger.Log(LoggingLevel.TRACE, message());
    }
  }
}

namespace JetBrains.Collections.Synchronized
{
  /// <summary>A set whose every operation takes its lock.</summary>
  public class SynchronizedSet<T>
  {
    private readonly HashSet<T> mySet;

    public SynchronizedSet(IEnumerable<T> items = null, IEqualityComparer<T> comparer = null)
    {
      mySet = new HashSet<T>(items ?? new T[0], comparer ?? EqualityComparer<T>.Default);
    }

    public bool Contains(T item) { lock (mySet) return mySet.Contains(item); }
    public bool Add(T item) { lock (mySet) return mySet.Add(item); }
    public bool Remove(T item) { lock (mySet) return mySet.Remove(item); }
  }
}

namespace JetBrains.Util.Special
{
  public static class ExceptionRenderer
  {
    /// <summary>The exception as the log shows it; an absent one as "no error".</summary>
    public static Exception RenderException(Exception exception) => exception ?? new Exception("No error");
  }
}

namespace JetBrains.Diagnostics.StringInterpolation
{
  internal static class NamespaceMarker { }
}

namespace JetBrains.Util.Util.MessageDispatching
{
  internal static class NamespaceMarker { }
}
