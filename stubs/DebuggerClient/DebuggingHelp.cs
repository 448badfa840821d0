// Stand-in for the debugger's launch helpers (Mono.DebuggingHelp.Launch): a scope in which this
// thread formats with another culture.
using System;
using System.Globalization;
using System.Threading;

namespace Mono.DebuggingHelp.Launch
{
  public static class CultureCookie
  {
    public static IDisposable SetCulture(CultureInfo culture)
    {
      var previous = (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture);
      Thread.CurrentThread.CurrentCulture = culture;
      Thread.CurrentThread.CurrentUICulture = culture;
      return new Restore(() => (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture) = previous);
    }

    private sealed class Restore : IDisposable
    {
      private Action myAction;
      public Restore(Action action) { myAction = action; }
      public void Dispose() => Interlocked.Exchange(ref myAction, null)?.Invoke();
    }
  }
}
