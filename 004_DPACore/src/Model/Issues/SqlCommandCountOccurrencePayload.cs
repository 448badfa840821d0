/*
 * Carries how many times a command executed in one occurrence and exposes that count unchanged as
 * the occurrence Metric.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlCommandCountOccurrencePayload
    :
      IOccurrencePayload
  {
    public SqlCommandCountOccurrencePayload(long executedCount)
    {
      ExecutedCount = executedCount;
    }

    public long ExecutedCount { get; }

    #region OccurrencePayload

    public long Metric => ExecutedCount;

    #endregion
  }
}
