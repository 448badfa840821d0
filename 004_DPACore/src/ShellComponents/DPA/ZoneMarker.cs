/*
 * Makes components in this namespace load only when both the DPA zone and the project model zone
 * are active.
 */
using DPA.Core.JetBrains;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;

namespace DPA.Core.ShellComponents.DPA;

[ZoneMarker]
public class ZoneMarker : IRequire<IDpaZone>, IRequire<IProjectModelZone>;
