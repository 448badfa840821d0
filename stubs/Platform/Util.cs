// Stand-in for the platform's general utilities (JetBrains.Util): file-system paths, user data keyed
// by Key instances, empty collections and the collection/string/service-provider helpers the parts call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace JetBrains.Util
{
  /// <summary>An absolute or relative path on the local file system; the empty path stands for "none".</summary>
  public class FileSystemPath : IEquatable<FileSystemPath>
  {
    public static readonly FileSystemPath Empty = new FileSystemPath("");

    private FileSystemPath(string path) { FullPath = path; }

    public string FullPath { get; }
    public bool IsEmpty => FullPath.Length == 0;
    public string Name => Path.GetFileName(FullPath);
    public string ExtensionNoDot => Path.GetExtension(FullPath).TrimStart('.');
    public FileSystemPath Parent => TryParse(Path.GetDirectoryName(FullPath));
    public FileSystemPath Directory => Parent;
    public bool ExistsFile => !IsEmpty && File.Exists(FullPath);
    public bool ExistsDirectory => !IsEmpty && System.IO.Directory.Exists(FullPath);

    public static FileSystemPath Parse(string path)
    {
      // Unlike the platform's path, which keeps the system's separator, every backslash becomes a
      // forward slash. A trailing slash is dropped unless the path is one character long, so "/"
      // stays "/" but "C:/dir/" becomes "C:/dir".
      var normalized = path.Replace('\\', '/');
      return new FileSystemPath(normalized.Length > 1 ? normalized.TrimEnd('/') : normalized);
    }

    /// <summary>Empty for a null, empty or malformed path instead of throwing.</summary>
    public static FileSystemPath TryParse(string path)
    {
      if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        return Empty;
      return Parse(path);
    }

    public static FileSystemPath CreateByCanonicalPath(string path) => Parse(path);

    public FileSystemPath Combine(string relative) => Parse(Path.Combine(FullPath, relative.Replace('\\', '/')));
    public FileSystemPath Combine(RelativePath relative) => Combine(relative.Path);
    public static FileSystemPath operator /(FileSystemPath path, string relative) => path.Combine(relative);
    public static FileSystemPath operator /(FileSystemPath path, RelativePath relative) => path.Combine(relative);
    public FileSystemPath ChangeExtension(string extension) => Parse(Path.ChangeExtension(FullPath, extension));
    public FileSystemPath AddSuffix(string suffix) => Parse(FullPath + suffix);
    public bool IsValidAndExistFile() => ExistsFile;
    public VirtualFileSystemPath ToVirtualFileSystemPath() => new VirtualFileSystemPath(FullPath);

    public bool Equals(FileSystemPath other) => other != null && string.Equals(FullPath, other.FullPath, StringComparison.Ordinal);
    public override bool Equals(object obj) => Equals(obj as FileSystemPath);
    public override int GetHashCode() => FullPath.GetHashCode();
    public override string ToString() => FullPath;
  }

  /// <summary>A path in the platform's virtual file system; here always a local file.</summary>
  public class VirtualFileSystemPath
  {
    public VirtualFileSystemPath(string fullPath) { FullPath = fullPath; }
    public string FullPath { get; }
    public override string ToString() => FullPath;
  }

  public class RelativePath
  {
    private RelativePath(string path) { Path = path; }
    public string Path { get; }
    public static RelativePath Parse(string path) => new RelativePath(path.Replace('\\', '/').Trim('/'));
    public static explicit operator RelativePath(string path) => Parse(path);
    public override string ToString() => Path;
  }

  /// <summary>A typed key of a user data holder. Keys compare by identity, not by name.</summary>
  public class Key<T> where T : class
  {
    public Key(string name) { Name = name; }
    public string Name { get; }
    public override string ToString() => Name;
  }

  public interface IUserDataHolder
  {
    T GetData<T>(Key<T> key) where T : class;
    void PutData<T>(Key<T> key, T value) where T : class;
  }

  public class UserDataHolder : IUserDataHolder
  {
    private readonly Dictionary<object, object> myData = new Dictionary<object, object>();

    public T GetData<T>(Key<T> key) where T : class
    {
      lock (myData) return myData.TryGetValue(key, out var value) ? (T) value : null;
    }

    public void PutData<T>(Key<T> key, T value) where T : class
    {
      lock (myData) myData[key] = value;
    }
  }

  public static class UserDataHolderEx
  {
    /// <summary>Creates the value on the first request for the key and keeps it for the next ones.</summary>
    public static T GetOrCreateDataNoLock<T>(this IUserDataHolder holder, Key<T> key, Func<T> factory) where T : class
    {
      var value = holder.GetData(key);
      if (value == null)
        holder.PutData(key, value = factory());
      return value;
    }
  }

  public static class EmptySet<T>
  {
    /// <summary>
    /// This is an ordinary HashSet shared by all callers, not a read-only set as the platform's
    /// empty set is, so anything added to it stays there.
    /// </summary>
    public static readonly ISet<T> InstanceSet = new HashSet<T>();
    public static readonly ISet<T> Instance = InstanceSet;
  }

  public static class EmptyDictionary<TKey, TValue>
  {
    public static readonly IDictionary<TKey, TValue> InstanceDictionary = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
    public static readonly IDictionary<TKey, TValue> Instance = InstanceDictionary;
  }

  public static class JetFunc<T>
  {
    public static readonly Func<T, bool> True = _ => true;
    public static readonly Func<T, bool> False = _ => false;
  }

  public static class CollectionUtil
  {
    public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();
    public static bool IsEmpty(this string source) => string.IsNullOrEmpty(source);
    public static HashSet<T> ToSet<T>(this IEnumerable<T> source) => new HashSet<T>(source);

    public static string[] SplitByNewLine(this string text) =>
      text.Split(new[] {"\r\n", "\n", "\r"}, StringSplitOptions.None);

    /// <summary>The value stored under the key, or the given default when there is none.</summary>
    public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) =>
      dictionary.TryGetValue(key, out var value) ? value : defaultValue;
  }
}

namespace JetBrains.Util.Extension
{
  public static class ServiceProviderEx
  {
    public static T GetService<T>(this IServiceProvider provider) where T : class => provider.GetService(typeof(T)) as T;
  }
}
