/*
 * Carries a connection count for one occurrence, widened to long as its Metric.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlConnectionCountOccurrencePayload
    :
      IOccurrencePayload
  {
    public SqlConnectionCountOccurrencePayload(int count)
    {
      Count = count;
    }

    public int Count { get; }

    #region OccurrencePayload

    public long Metric => Count;

    #endregion
  }
}
