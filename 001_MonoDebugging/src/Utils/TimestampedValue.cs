using System;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// A value computed again on the first read after the session's debuggee timestamp moved, so it
  /// never outlives a resume of the debuggee.
  /// </summary>
  public class TimestampedValue<T> where T : class
  {
    private readonly IDebuggerSessionInternal mySession;
    private readonly Func<T> myFactory;
    private readonly object myLock = new object();
    private long myTimestamp = -1;
    private T myValue;

    public TimestampedValue(IDebuggerSessionInternal session, Func<T> factory)
    {
      mySession = session;
      myFactory = factory;
    }

    public T Value
    {
      get
      {
        lock (myLock)
        {
          var timestamp = mySession.DebuggeeTimestamp;
          if (myTimestamp != timestamp)
          {
            myValue = myFactory();
            myTimestamp = timestamp;
          }
          return myValue;
        }
      }
    }
  }
}
