/*
 * Requires the PSI features zone in addition to the DPA and project model zones before components
 * here load.
 */
using DPA.Core.JetBrains;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Resources.Shell;
namespace DPA.Core.ShellComponents;

[ZoneMarker]
public class ZoneMarker : IRequire<IDpaZone>, IRequire<IProjectModelZone>, IRequire<PsiFeaturesImplZone>;
