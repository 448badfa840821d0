// Stand-in for the native debugging interface's loader (JetBrains.Debugger.CorApi.Pinvoke): the
// runtime files a .NET Core debugger loads to read a process or a dump.
namespace JetBrains.Debugger.CorApi.Pinvoke
{
  public class CoreClrDebugFiles
  {
    public CoreClrDebugFiles(string dbgShimPath, string mscordbiPath, string dacPath)
    {
      DbgShimPath = dbgShimPath;
      MscordbiPath = mscordbiPath;
      DacPath = dacPath;
    }

    public string DbgShimPath { get; }
    public string MscordbiPath { get; }
    public string DacPath { get; }
  }
}
