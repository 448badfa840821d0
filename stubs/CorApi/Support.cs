// Stand-in for the native-interop helpers the debugger uses with the runtime's debugging interfaces:
// HRESULT codes and checks (JetBrains.Interop.WinApi, JetBrains.UI.Interop), and the SharpGen
// callback container type that the package version served here no longer has.
using System;
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public enum HResults : uint
  {
    S_OK = 0,
    S_FALSE = 1,
    E_NOTIMPL = 0x80004001,
    E_FAIL = 0x80004005
  }

  public static class HResultHelpers
  {
    public static string GetFullMessageForHr(HResults hr) => $"{hr} (0x{(uint) hr:X8})";
  }
}

namespace JetBrains.UI.Interop
{
  public static class HResultsEx
  {
    public static bool SUCCEEDED(this int hr) => hr >= 0;
    public static bool FAILED(this int hr) => hr < 0;

    public static Exception GetExceptionIfFailed(this int hr, string message = null) =>
      hr < 0 ? new COMException(message ?? $"HRESULT 0x{hr:X8}", hr) : null;

    public static void AssertSucceeded(this int hr, string message)
    {
      var exception = hr.GetExceptionIfFailed(message);
      if (exception != null) throw exception;
    }
  }
}

namespace SharpGen.Runtime
{
  /// <summary>Holds the callback shadows of an object handed to native code.</summary>
  public class ShadowContainer { }
}
