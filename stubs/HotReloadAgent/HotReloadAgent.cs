// Stand-in for the hot-reload agent (JetBrains.HotReloadAgent) that the debugger loads into the
// debuggee and starts there: it keeps the port and host addresses it is created with; it opens no
// socket and applies no code deltas.
using System.Collections.Generic;

namespace JetBrains.HotReloadAgent
{
  public class HotReloadAgent
  {
    private HotReloadAgent(int port, string hostAddresses)
    {
      Port = port;
      HostAddresses = hostAddresses;
    }

    public int Port { get; }
    public string HostAddresses { get; }

    /// <summary>Called in the debuggee by the debugger once the entry point is reached.</summary>
    public static HotReloadAgent Create(int port, string hostAddresses) => new HotReloadAgent(port, hostAddresses);

    /// <summary>The assemblies the agent needs loaded before its own; it has none.</summary>
    public static IEnumerable<string> GetDependencyAssemblies() => new string[0];
  }
}
