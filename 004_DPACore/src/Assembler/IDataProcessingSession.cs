/*
 * Declares a session that adds a detacher, disable monitor, streaming storage and CLR data
 * provider to ISession, and a factory that returns a processing scope for a build configuration.
 */
using DPA.Core.Model;
using DPA.Core.Session;
using JetBrains.Diagnostics;

namespace DPA.Core.Assembler
{
  public interface IDataProcessingSession : ISession
  {
    IDetacher Detacher { get; }
    IDisableMonitor DisableMonitor { get; }
    IStreamingStorage StreamingStorage { get; }
    IClrDataProvider ClrDataProvider { get; }
  }

  public interface IProcessingScopeFactory
  {
    IProcessingScope GetProcessingScope(BuildConfigurationInfo buildConfigurationInfo);
  }
}
