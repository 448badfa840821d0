/*
 * Converts configuration-and-platform pairs between the protocol model type and the solution model
 * type, carrying Configuration and Platform over unchanged.
 */
using JetBrains.Annotations;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core
{
  public static class SolutionConfigurationsEx
  {
    public static ISolutionConfigurationAndPlatform CreateSolutionConfigurationAndPlatform([CanBeNull] RdConfigurationAndPlatform configurationAndPlatform) {
      // A null protocol value becomes the shared missing instance rather than null.
      if (configurationAndPlatform == null)
        return MissingSolutionConfigurationAndPlatform.Instance;
      return new SolutionConfigurationAndPlatform(configurationAndPlatform.Configuration, configurationAndPlatform.Platform);
    }

    [CanBeNull]
    public static RdConfigurationAndPlatform CreateRdConfigurationAndPlatform([CanBeNull] ISolutionConfigurationAndPlatform configurationAndPlatform) {
      // Only a SolutionConfigurationAndPlatform is converted; null or any other implementation
      // yields null.
      if (!(configurationAndPlatform is SolutionConfigurationAndPlatform solutionConfigurationAndPlatform))
        return null;
      return new RdConfigurationAndPlatform(solutionConfigurationAndPlatform.Configuration, solutionConfigurationAndPlatform.Platform);
    }
  }
}
