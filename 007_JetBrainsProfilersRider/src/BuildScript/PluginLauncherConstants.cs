/*
 * Names the static Main method of the PluginLauncher type in the
 * JetBrains.DotMemory.Rider.Avalonia assembly as a value that build code can refer to.
 */
using JetBrains.Annotations;
using JetBrains.Build.Serialization;
using JetBrains.Metadata.Utils;

namespace JetBrains.Profilers.Rider.BuildScript
{
  public static class PluginLauncherConstants
  {
    public static readonly AssemblyQualifiedTypeMemberName MainMethod = new(
      "JetBrains.DotMemory.Rider.Avalonia.Launcher.PluginLauncher",
      "Main",
      (AssemblyNameInfo)"JetBrains.DotMemory.Rider.Avalonia");
  }
}
