/*
 * Loads the components in this namespace only when the dotCover unit testing zone is present.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel.Constraints;
using JetBrains.ProjectModel.Properties;
using JetBrains.ProjectModel.Properties.Managed;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDotCoverUnitTestingZone> {}
}
