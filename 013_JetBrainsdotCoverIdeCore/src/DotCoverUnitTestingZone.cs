using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.dotCover.Ide.Core
{
  /// <summary>
  /// The zone of coverage for unit tests.
  /// </summary>
  public interface IDotCoverUnitTestingZone : IZone
  {
  }
}
