/*
 * Holds a two-state progress flag; Processing is 0 and so is the default.
 */
namespace DPA.Core.Processing
{
    public enum ProcessingState
    {
        Processing,
        Ready
    }
}
