/*
 * Decides from a process name alone whether that process passes the filter.
 */
namespace DPA.Core.Processing.Impl
{
    public interface IProcessFilterService
    {
        bool PassFilter(string processName);
    }
}
