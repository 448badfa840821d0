/*
 * Exposes each status text as a static property. Every read looks the text up by the property's
 * own name through one shared resource manager.
 */
using JetBrains.Application.I18n;

namespace JetBrains.Rider.Roslyn.Host.Resources
{
  /// <summary>
  /// The texts of the worker's status; with no resource file present each text is its key name.
  /// </summary>
  public static class Strings
  {
    /// <summary>
    /// The base name and assembly given here decide where every lookup below is made.
    /// </summary>
    private static readonly JetResourceManager ourResourceManager =
      new JetResourceManager("JetBrains.Rider.Roslyn.Host.Resources.Strings", typeof(Strings).Assembly);

    private static string Get(string key) => ourResourceManager.GetString(key, null);

    /// <summary>
    /// nameof ties each key to its property name, so renaming a property changes the key it reads.
    /// </summary>
    public static string RoslynFrontendHost_UnknownProject => Get(nameof(RoslynFrontendHost_UnknownProject));
    public static string RoslynFrontendHost_RoslynAnalyzersArePresentInSolution => Get(nameof(RoslynFrontendHost_RoslynAnalyzersArePresentInSolution));
    public static string RoslynFrontendHost_RoslynWorkerExitedUnexpectedly => Get(nameof(RoslynFrontendHost_RoslynWorkerExitedUnexpectedly));
    public static string RoslynFrontendHost_HotReloadEnabled => Get(nameof(RoslynFrontendHost_HotReloadEnabled));
    public static string RoslynFrontendHost_RunningTasks => Get(nameof(RoslynFrontendHost_RunningTasks));
    public static string RoslynFrontendHost_ThereWereSomeIssues => Get(nameof(RoslynFrontendHost_ThereWereSomeIssues));
  }
}
