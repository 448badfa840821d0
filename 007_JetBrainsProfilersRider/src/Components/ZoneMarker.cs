/*
 * Declares that components in this namespace require the dotMemory Rider and Avalonia UI
 * environment zones.
 */
using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.Profilers.Rider.Components
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDotMemoryRiderZone>, IRequire<IAvaloniaUIEnvZone>
  {
  }
}
