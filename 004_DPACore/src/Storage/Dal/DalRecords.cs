namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored occurrence payload; its metric is the one the occurrence is ranked by.
  /// </summary>
  public interface IDalOccurrencePayload
  {
    long Metric { get; }
  }

  // The stored records of the issue, occurrence and metadata storages: only their types are named
  // (by IIssueStorage, IIssuePersistenceHelper and IMetadataStorage), as this program keeps no such
  // storage.
  public readonly struct DalIssue { }
  public readonly struct DalOccurrence { }
  public readonly struct DalModule { }
  public readonly struct DalMethodNameParts { }
  public readonly struct DalMethod { }
  public readonly struct DalDocument { }
  public readonly struct DalSequencePoint { }

  /// <summary>
  /// A hash of a method's IL, by which an issue notices that the method it points at has changed.
  /// </summary>
  public readonly record struct MethodBodyHash(long Value)
  {
    public override string ToString() => Value.ToString("X16");
  }
}
