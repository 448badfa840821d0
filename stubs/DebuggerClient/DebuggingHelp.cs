// Stand-in for the debugger's launch helpers (Mono.DebuggingHelp.Launch): a scope in which this
// thread formats with another culture.
using System;
using System.Globalization;
using System.Threading;
using JetBrains.Lifetimes;

namespace Mono.DebuggingHelp.Launch
{
  public static class CultureCookie
  {
    public static IDisposable SetCulture(CultureInfo culture)
    {
      var previous = (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture);
      Thread.CurrentThread.CurrentCulture = culture;
      Thread.CurrentThread.CurrentUICulture = culture;
      return new DisposeAction(() => (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture) = previous);
    }
  }
}
