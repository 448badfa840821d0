// Stand-in for the native debugging interface's value helpers (JetBrains.Debugger.CorApi.SharpGenUtil):
// a value kept alive by a strong handle until the cookie is disposed.
using System;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.SharpGenUtil
{
  public struct PinnedICorDebugValueCookie<T> : IDisposable where T : class, ICorDebugValue
  {
    public PinnedICorDebugValueCookie(T value)
    {
      Value = value;
    }

    public T Value { get; private set; }

    public void Dispose() => Value = null;
  }

  public static class PinnedValueEx
  {
    public static PinnedICorDebugValueCookie<T> GetPinnedValueCookie<T>(this T value) where T : class, ICorDebugValue =>
      new PinnedICorDebugValueCookie<T>(value);
  }
}
