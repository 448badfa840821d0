using DPA.Core.Model.Id;
using JetBrains.Util;

namespace DPA.Core.Storage
{
  /// <summary>
  /// Where the solution's analysis data is kept.
  /// </summary>
  public interface IStorageLocation
  {
    FileSystemPath Directory { get; }
  }

  /// <summary>
  /// What the processing scopes of the solution share of the storage.
  /// </summary>
  public interface IStorageScope
  {
    IIdGenerator Ids { get; }
    IStringStorage Strings { get; }
  }

  public interface IStorage : IStorageScope
  {
  }

  /// <summary>
  /// Stored strings, each kept once under one id.
  /// </summary>
  public interface IStringStorage
  {
    StringId GetOrAdd(string text);
    string Get(StringId id);
  }

  /// <summary>
  /// The executables the analysis has run, for the process name completion.
  /// </summary>
  public interface IProcessesStorage
  {
    void Add(string processName);
    System.Collections.Generic.IReadOnlyCollection<string> ProcessNames { get; }
  }
}
