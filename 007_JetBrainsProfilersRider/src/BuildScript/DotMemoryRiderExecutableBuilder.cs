/*
 * For a source-built subplatform containing this class, this build step produces native launchers
 * for six Linux, macOS and Windows runtime identifiers. The launchers start the .NET assembly
 * JetBrains.Profilers.Rider.exe one directory above. Launcher parameters are built up through With
 * calls whose results are reassigned to stuff. The parameters then go to LauncherInstallHelper,
 * and the files it embeds are returned. Any other subplatform gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Helpers.Icons;
using JetBrains.Application.BuildScript.Install.Launcher;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;


namespace JetBrains.Profilers.Rider.BuildScript
{
  [ZoneMarker(typeof(IStandaloneAvaloniaUIEnvZone))]
  public class DotMemoryRiderExecutableBuilder
  {
    [BuildStep]
    public static async Task<IReadOnlyCollection<SubplatformFileForPackagingFast>> CreateNetCoreLaunchers(
      Lifetime lifetime, AllAssembliesOnEverything allAssembliesOnEverything, LauncherInstallHelper launcherGen,
      ILogger logger)
    {
      if (AllAssembilesEx.FindSubplatformByClass<DotMemoryRiderExecutableBuilder>(
        allAssembliesOnEverything) is SubplatformOnSources subplatform)
      {
        var stuff = new LauncherInstallHelper.StuffingParams();
        stuff = stuff.WithCoreClrExecuteAssembly((RelativePath)"../JetBrains.Profilers.Rider.exe");
        stuff = stuff.WithSubplatform(subplatform.Name);
        // All six configurations use the Windows launcher subsystem, the Linux and macOS ones
        // included.
        stuff = stuff.WithConfigurations(
          LauncherConfig.CreateNative(JetRid.LinuxGlibcArm64, LauncherSubsystem.Windows),
          LauncherConfig.CreateNative(JetRid.LinuxGlibcX64, LauncherSubsystem.Windows),
          LauncherConfig.CreateNative(JetRid.MacOsArm64, LauncherSubsystem.Windows),
          LauncherConfig.CreateNative(JetRid.MacOsX64, LauncherSubsystem.Windows),
          LauncherConfig.CreateNative(JetRid.WindowsArm64, LauncherSubsystem.Windows),
          LauncherConfig.CreateNative(JetRid.WindowsX64, LauncherSubsystem.Windows));
        stuff = stuff.WithAppIcon(CoreImages.GenericProductIcon);
        stuff = stuff.WithProduct(new ProductNameAndVersionArtifact("ExampleVendor", "ExampleVendor, Inc", "JetBrains.Profilers.Rider", GlobalDefines.SemanticVersion));
        // The naming scheme maps every configuration set above to an empty string, so
        // WithConfigurations must run before this line.
        stuff = stuff.WithNamingScheme(
          new LauncherNamingScheme(stuff.LauncherConfigurations.ToDictionary(x => x, _ => "")));

        return await launcherGen.EmbedInSubplatformAsync(lifetime, stuff, logger);
      }

      // A materialized empty list satisfies the IReadOnlyCollection return type.
      return Enumerable.Empty<SubplatformFileForPackagingFast>().ToList();
    }
  }
}
