/*
 * Pairs a Detach operation with a string EventName.
 */
namespace DPA.Core.Session
{
  public interface IDetacher
  {
    string EventName { get; }
    void Detach();
  }
}
