using System.Diagnostics;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Assembler
{
  /// <summary>
  /// A handle together with the process whose handle table it belongs to, so that another process
  /// can duplicate it.
  /// </summary>
  public readonly record struct InterProcessHandle(int OwnerPid, int Handle)
  {
    public static InterProcessHandle CreateForCurrentProcess(SafeFileHandle handle) =>
      new InterProcessHandle(Process.GetCurrentProcess().Id, (int) handle.DangerousGetHandle());

    public override string ToString() => $"{Handle} of {OwnerPid}";
  }
}
