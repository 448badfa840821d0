/*
 * Exposes one long metric for each occurrence payload.
 */
namespace DPA.Core.Model.Session
{
    public interface IOccurrencePayload
    {
        long Metric { get; }
    }
}
