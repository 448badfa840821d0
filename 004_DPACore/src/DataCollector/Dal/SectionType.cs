/*
 * Numbers seven kinds of collector data sections from 1, so 0 matches no member.
 */
namespace DPA.Core.DataCollector.Dal
{
    public enum SectionType
    {
        RuntimeMetadata = 1,
        RuntimeData = 2,
        Rundown = 3,
        Process = 4,
        Debugger = 5,
        Kernel = 6,
        Events = 7
    }
}
