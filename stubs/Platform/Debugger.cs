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
  }

  public static class SoftCorLoggerEx
  {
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
