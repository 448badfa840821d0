/*
 * Lists the two collector controller modes; ETW is 0 and so is the default value.
 */
namespace DPA.Core.DataCollector
{
    public enum CollectorControllerMode
    {
        ETW,

        EventPipe
    }
}
