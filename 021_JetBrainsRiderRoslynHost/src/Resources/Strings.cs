using System.Resources;

namespace JetBrains.Rider.Roslyn.Host.Resources
{
  /// <summary>
  /// The texts of the worker's status; with no resource file present each text is its key name.
  /// </summary>
  public static class Strings
  {
    private static readonly ResourceManager ourResourceManager =
      new ResourceManager("JetBrains.Rider.Roslyn.Host.Resources.Strings", typeof(Strings).Assembly);

    private static string Get(string key)
    {
      try
      {
        return ourResourceManager.GetString(key) ?? key;
      }
      catch (MissingManifestResourceException)
      {
        return key;
      }
    }

    public static string RoslynFrontendHost_UnknownProject => Get(nameof(RoslynFrontendHost_UnknownProject));
    public static string RoslynFrontendHost_RoslynAnalyzersArePresentInSolution => Get(nameof(RoslynFrontendHost_RoslynAnalyzersArePresentInSolution));
    public static string RoslynFrontendHost_RoslynWorkerExitedUnexpectedly => Get(nameof(RoslynFrontendHost_RoslynWorkerExitedUnexpectedly));
    public static string RoslynFrontendHost_HotReloadEnabled => Get(nameof(RoslynFrontendHost_HotReloadEnabled));
    public static string RoslynFrontendHost_RunningTasks => Get(nameof(RoslynFrontendHost_RunningTasks));
    public static string RoslynFrontendHost_ThereWereSomeIssues => Get(nameof(RoslynFrontendHost_ThereWereSomeIssues));
  }
}
