using JetBrains.Application.BuildScript.Application.Zones;

namespace DPA.Core.JetBrains
{
  /// <summary>
  /// The product zone of the runtime analysis: its components load only when the zone is active.
  /// </summary>
  public interface IDpaZone : IZone
  {
  }
}
