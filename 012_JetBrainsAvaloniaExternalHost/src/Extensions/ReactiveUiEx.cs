using System;
using Avalonia.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host.Extensions;

public static class ReactiveUiEx
{
  /// <summary>
  /// Runs the handler on the UI thread for each value: at once when already there, else posted,
  /// and a posted value is dropped if the lifetime has ended by then. A posted handler that throws
  /// is logged and the value left unhandled; the process goes on.
  /// </summary>
  public static void AdviseOnUiThread<T>(this ISource<T> source, Lifetime lifetime, Action<T> handler)
  {
    source.Advise(lifetime, value =>
    {
      if (Dispatcher.UIThread.CheckAccess())
        handler(value);
      else
        Dispatcher.UIThread.Post(() =>
        {
          try { if (lifetime.IsAlive) handler(value); }
          catch (Exception e) { Util.Logging.Logger.GetLogger(typeof(ReactiveUiEx)).Error(e); }
        });
    });
  }
}
