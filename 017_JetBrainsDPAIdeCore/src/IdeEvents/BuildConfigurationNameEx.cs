/*
 * Formats a configuration and its platform as one display name, such as "Debug | Any CPU", or
 * returns a fixed fallback text when it cannot.
 */
using JetBrains.Annotations;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    public static class BuildConfigurationNameEx
    {
        public static string CreateName([CanBeNull] this RdConfigurationAndPlatform configurationAndPlatform)
        {
            if (configurationAndPlatform == null)
                return "Unknown configuration";
            return configurationAndPlatform.Configuration + " | " + configurationAndPlatform.Platform;
        }

        public static string CreateName(this ISolutionConfigurationAndPlatform configurationAndPlatform)
        {
            // Only the concrete SolutionConfigurationAndPlatform type is formatted. Any other
            // implementation gives the fallback, and so does null, because the type test fails on
            // null.
            if (configurationAndPlatform is SolutionConfigurationAndPlatform c)
                return c.Configuration + " | " + c.Platform;

            return "Unknown configuration";
        }
    }
}
