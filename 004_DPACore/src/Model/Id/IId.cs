/*
 * Lets any identifier report whether it is empty.
 */
namespace DPA.Core.Model.Id
{
    public interface IId
    {
        bool IsEmpty { get; }
    }
}
