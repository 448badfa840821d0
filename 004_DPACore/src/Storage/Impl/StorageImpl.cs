/*
 * Keeps the shared in-memory parts of storage: an id generator, a string table and a set of
 * process names, each usable from several threads. Storage only bundles the generator and the
 * string storage it is given. StringStorage draws its ids from that generator's string counter.
 * StorageCleanerConstants supplies fixed retention limits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Impl
{
  public class Storage : IStorage
  {
    public Storage(IIdGenerator ids, IStringStorage strings)
    {
      Ids = ids;
      Strings = strings;
    }

    public IIdGenerator Ids { get; }
    public IStringStorage Strings { get; }
  }

  /// <summary>
  /// Hands out ids counting up from 1, one counter per kind.
  /// </summary>
  public class IdGenerator : IIdGenerator
  {
    /// <summary>
    /// One counter per kind, indexes 0 to 12, each used by exactly one method below.
    /// </summary>
    private readonly int[] myCounters = new int[13];

    /// <summary>
    /// Interlocked.Increment gives concurrent callers distinct values. The first id of each kind is
    /// 1, and after int.MaxValue the counter wraps to int.MinValue.
    /// </summary>
    private int Next(int kind) => Interlocked.Increment(ref myCounters[kind]);

    public StringId NextStringId() => new StringId(Next(0));
    public ModuleId NextModuleId() => new ModuleId(Next(1));
    public MethodId NextMethodId() => new MethodId(Next(2));
    public DocumentId NextDocumentId() => new DocumentId(Next(3));
    public MethodNamePartsId NextMethodNamePartsId() => new MethodNamePartsId(Next(4));
    public SequencePointId NextSequencePointId() => new SequencePointId(Next(5));
    public SessionId NextSessionId() => new SessionId(Next(6));
    public StackFrameId NextStackFrameId() => new StackFrameId(Next(7));
    public StackTraceId NextStackTraceId() => new StackTraceId(Next(8));
    public OccurrenceId NextSuspicionId() => new OccurrenceId(Next(9));
    public IssueId NextIssueId() => new IssueId(Next(10));
    public ModuleInstanceId NextModuleInstanceId() => new ModuleInstanceId(Next(11));
    public MethodInstanceId NextMethodInstanceId() => new MethodInstanceId(Next(12));
  }

  public class StringStorage : IStringStorage
  {
    private readonly IIdGenerator myIds;
    private readonly Dictionary<string, StringId> myIdsByText = new Dictionary<string, StringId>();
    private readonly Dictionary<StringId, string> myTexts = new Dictionary<StringId, string>();

    public StringStorage(IIdGenerator ids) => myIds = ids;

    public StringId GetOrAdd(string text)
    {
      // One lock guards both dictionaries, so they always hold the same pairs.
      lock (myTexts)
      {
        // Text seen before returns its first id. A null text makes the dictionary throw.
        if (myIdsByText.TryGetValue(text, out var id)) return id;
        id = myIds.NextStringId();
        myIdsByText.Add(text, id);
        myTexts.Add(id, text);
        return id;
      }
    }

    public string Get(StringId id)
    {
      // An unknown id gives null rather than throwing.
      lock (myTexts) return myTexts.TryGetValue(id, out var text) ? text : null;
    }
  }

  public class ProcessesStorage : IProcessesStorage
  {
    private readonly HashSet<string> myProcessNames = new HashSet<string>();

    public void Add(string processName)
    {
      lock (myProcessNames) myProcessNames.Add(processName);
    }

    public IReadOnlyCollection<string> ProcessNames
    {
      // Returns a copy taken under the lock, so callers can enumerate it while others add. A name
      // added twice appears only once.
      get { lock (myProcessNames) return myProcessNames.ToList(); }
    }
  }
}

namespace DPA.Core.Storage.Impl.Cleaner
{
  /// <summary>
  /// How long stored issues and sessions are kept.
  /// </summary>
  public interface IStorageCleanerConstants
  {
    System.TimeSpan SessionTimeToLive { get; }
    int MaxSessions { get; }
  }

  public class StorageCleanerConstants : IStorageCleanerConstants
  {
    public System.TimeSpan SessionTimeToLive => System.TimeSpan.FromDays(14);
    public int MaxSessions => 100;
  }
}
