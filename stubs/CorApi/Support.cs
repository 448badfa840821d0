// Stand-in for the native-interop helpers the debugger uses with the runtime's debugging interfaces:
// HRESULT codes and checks (JetBrains.Interop.WinApi, JetBrains.UI.Interop), and the SharpGen
// callback container type that the package version served here no longer has.
using System;
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public enum HResults
  {
    S_OK = 0,
    S_FALSE = 1,
    E_NOTIMPL = unchecked((int) 0x80004001),
    E_FAIL = unchecked((int) 0x80004005)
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

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public static class StreamEx
  {
    /// <summary>Reads the stream from its current position to its end.</summary>
    public static unsafe byte[] ToByteArray(this SharpGen.Runtime.Win32.IStream stream)
    {
      var result = new System.IO.MemoryStream();
      var buffer = new byte[4096];
      fixed (byte* pointer = buffer)
      {
        uint read;
        while ((read = stream.Read((System.IntPtr) pointer, (uint) buffer.Length)) > 0)
          result.Write(buffer, 0, (int) read);
      }
      return result.ToArray();
    }
  }
}

namespace SharpGen.Runtime
{
  /// <summary>Holds the callback shadows of an object handed to native code.</summary>
  public class ShadowContainer { }
}
