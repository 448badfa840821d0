/*
 * The non-generic base exposes only CleanUp, so callers can clean up without knowing the
 * occurrence type. The generic layer adds typed entity access and statistics logging.
 */
using System.Collections.Generic;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Impl.Util;

namespace DPA.Core.Storage
{
  public interface IOccurrenceStorage
  {
    void CleanUp(HashSet<OccurrenceId> aliveOccurrences);
  }

  public interface IOccurrenceStorage<TDalOccurrence> : IOccurrenceStorage
  {
    IEntityStorage<OccurrenceId, TDalOccurrence> Occurrences { get; }

    void LogStatistics();
  }
}
