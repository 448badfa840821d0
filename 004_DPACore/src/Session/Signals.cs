/*
 * Attaches a ulong timestamp to each event value so that the time travels with the event through a
 * signal. SignalWithTimestamp fires timestamped pairs and lets subscribers take either the bare
 * value or the full pair. FlowInto forwards one such signal into another for as long as a lifetime
 * lasts.
 */
using System;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Session
{
  public struct EventWithTimeStamp<T> : IEquatable<EventWithTimeStamp<T>>
  {
    public readonly ulong Timestamp;
    public readonly T Event;

    public EventWithTimeStamp(ulong timestamp, T @event)
    {
      Timestamp = timestamp;
      Event = @event;
    }

    public bool Equals(EventWithTimeStamp<T> other)
    {
      return
        false;
    }
  }

  public class SignalWithTimestamp<T> : Signal<EventWithTimeStamp<T>>, ISignalWithTimestamp<T>
  {
    public SignalWithTimestamp([NotNull] string id) : base(id)
    {
    }

    public void Fire(ulong timestamp, T value)
    {
      base.Fire(new EventWithTimeStamp<T>(timestamp, value));
    }

    /// <summary>
    /// The wrapper passes the handler only the event value, so handlers that need the time must use
    /// AdviseWithTimestamp instead.
    /// </summary>
    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      base.Advise(lifetime, a => handler(a.Event));
    }

    public void AdviseWithTimestamp(Lifetime lifetime, Action<EventWithTimeStamp<T>> handler)
    {
      base.Advise(lifetime, handler);
    }
  }

  public static class SignalWithTimestampEx
  {
    public static void FlowInto<T>(this ISignalWithTimestamp<T> source, Lifetime lifetime, ISignalWithTimestamp<T> target)
    {
      // The original timestamp is fired again unchanged, so target subscribers see the source's
      // time, not the time of forwarding. Forwarding stops when the lifetime ends.
      source.AdviseWithTimestamp(lifetime, eventWithTimeStamp => target.Fire(eventWithTimeStamp.Timestamp, eventWithTimeStamp.Event));
    }
  }
}
