/*
 * Start info for debugging a CoreCLR dump. It adds a CoreClrDebugFiles value to what
 * DebugDumpStartInfo holds, and passes the data target, reader, runtime info, symbol locator and
 * optional symbol paths straight to the base constructor.
 */
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Util;
using Microsoft.Diagnostics.Runtime;
using Mono.Debugging.Client.StartInfos;

namespace Mono.Debugging.Win32.StartInfos
{
  public class CoreClrDebugDumpStartInfo : DebugDumpStartInfo
  {
    public CoreClrDebugFiles DebugFiles { get; }

    public CoreClrDebugDumpStartInfo(DataTarget dataTarget, IDataReader dataReader, ClrInfo clrInfo,
      IBinaryLocator symbolLocator, CoreClrDebugFiles debugFiles, IReadOnlyCollection<FileSystemPath>? symbols)
      : base(dataTarget, dataReader, clrInfo, symbolLocator, symbols) =>
      DebugFiles = debugFiles;
  }
}
