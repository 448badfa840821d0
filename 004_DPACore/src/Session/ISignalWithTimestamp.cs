/*
 * Fire takes a ulong timestamp along with the value. A subscriber uses AdviseWithTimestamp to
 * receive both or Advise to receive the value alone, with each subscription scoped to a Lifetime.
 */
using DPA.Core.DataCollector.Dal;
using JetBrains.Lifetimes;

namespace DPA.Core.Session
{
  public interface ISignalWithTimestamp<T>
  {
    void Fire(ulong timestamp, T value);
    void AdviseWithTimestamp(Lifetime lifetime, System.Action<EventWithTimeStamp<T>> handler);
    void Advise(Lifetime lifetime, System.Action<T> handler);
  }
}
