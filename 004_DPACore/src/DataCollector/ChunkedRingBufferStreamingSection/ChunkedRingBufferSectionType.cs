/*
 * Numbers the two section kinds from 1, so 0 matches no member.
 */
namespace DPA.Core.DataCollector.ChunkedRingBufferStreamingSection
{
    public enum ChunkedRingBufferSectionType
    {
        Index = 1,
        Data = 2
    }
}
