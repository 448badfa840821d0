// Stand-in for the debugger client API's start infos (Mono.Debugging.Client.StartInfos) as part 005
// uses them: what a session needs to open a crash dump, read with ClrMD.
using System.Collections.Generic;
using JetBrains.Util;
using Microsoft.Diagnostics.Runtime;

namespace Mono.Debugging.Client.StartInfos
{
  /// <summary>Finds the binaries (runtime, DAC, modules) a dump refers to.</summary>
  public interface IBinaryLocator
  {
    string FindBinary(string fileName, int buildTimeStamp, int imageSize);
  }

  public class DebugDumpStartInfo
  {
    public DebugDumpStartInfo(DataTarget dataTarget, IDataReader dataReader, ClrInfo clrInfo, IBinaryLocator symbolLocator,
      IReadOnlyCollection<FileSystemPath> symbols)
    {
      DataTarget = dataTarget;
      DataReader = dataReader;
      ClrInfo = clrInfo;
      SymbolLocator = symbolLocator;
      Symbols = symbols;
    }

    public DataTarget DataTarget { get; }
    public IDataReader DataReader { get; }
    public ClrInfo ClrInfo { get; }
    public IBinaryLocator SymbolLocator { get; }
    /// <summary>Extra symbol files, or null.</summary>
    public IReadOnlyCollection<FileSystemPath> Symbols { get; }
  }
}
