/*
 * Tags the runtime engine in 16 bits: Clr is 0 and Java takes the top value, 0xFFFF = 65535.
 */
namespace DPA.Core.DataCollector.Dal.Clr
{
    public enum EngineType : ushort
    {
        Clr = 0,
        Java = 0xFFFF
    }
}
