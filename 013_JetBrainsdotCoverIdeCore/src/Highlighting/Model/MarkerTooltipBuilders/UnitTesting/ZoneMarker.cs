/*
 * Limits this namespace's components to solutions where the dotCover unit testing zone is active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel.Constraints;
using JetBrains.ProjectModel.Properties;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.MarkerTooltipBuilders.UnitTesting
{
  [ZoneMarker]
  // ReSharper disable once UnusedType.Global
  public class ZoneMarker : IRequire<IDotCoverUnitTestingZone>
  {
  }
}
