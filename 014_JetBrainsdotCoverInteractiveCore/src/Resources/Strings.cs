/*
 * Gives typed access to the localized texts of this assembly. Each static property passes its own
 * name to Get, and Get asks one shared JetResourceManager for that key, so a property's name and
 * its resource entry must stay equal.
 */
namespace JetBrains.dotCover.Interactive.Core.Resources
{
  using JetBrains.Application.I18n;

  /// <summary>
  /// Resource accessor of this assembly: each text is looked up by its own name in the resources of
  /// the current culture, falling back to the name.
  /// </summary>
  public static class Strings
  {
    /// <summary>
    /// Created once, when the class is first used; every lookup depends on this base name matching
    /// the assembly's embedded resource and on typeof(Strings).Assembly being the assembly that
    /// holds it.
    /// </summary>
    private static readonly JetResourceManager ourResourceManager = new JetResourceManager("JetBrains.dotCover.Interactive.Core.Resources.Strings", typeof(Strings).Assembly);

    /// <summary>
    /// Every property funnels through here. This class caches nothing, so each property access
    /// performs a new lookup.
    /// </summary>
    private static string Get(string name) => ourResourceManager.GetString(name, null);

    /// <summary>
    /// nameof makes the key the property name: renaming a property changes the key it reads, so the
    /// resource entry has to be renamed with it.
    /// </summary>
    public static string GeneralSettingsSettingDescription => Get(nameof(GeneralSettingsSettingDescription));
    public static string WhetherToAskUserToSaveUnsavedSnapshotsSettingDescription => Get(nameof(WhetherToAskUserToSaveUnsavedSnapshotsSettingDescription));
    public static string EnableInternalWorkspaceHostDebugSettingDescription => Get(nameof(EnableInternalWorkspaceHostDebugSettingDescription));
    public static string AutoMapSourceFilesPathsInSnapshotsSettingDescription => Get(nameof(AutoMapSourceFilesPathsInSnapshotsSettingDescription));
    public static string WorkspaceHostInitializationTimeoutPeriodInMillisecondsSettingDescription => Get(nameof(WorkspaceHostInitializationTimeoutPeriodInMillisecondsSettingDescription));
    public static string UsePreloadedUnitTestRunnersSettingDescription => Get(nameof(UsePreloadedUnitTestRunnersSettingDescription));
    public static string CoverTestsInParallelSettingDescription => Get(nameof(CoverTestsInParallelSettingDescription));
    public static string RunTestClassesInParallelSettingDescription => Get(nameof(RunTestClassesInParallelSettingDescription));
    public static string EnableUpdatesTrackingSettingDescription => Get(nameof(EnableUpdatesTrackingSettingDescription));
    public static string UseNGenImagesIfSupportedSettingDescription => Get(nameof(UseNGenImagesIfSupportedSettingDescription));
    public static string ReportingFeatureSettingsSettingDescription => Get(nameof(ReportingFeatureSettingsSettingDescription));
    public static string InitialDirectorySettingDescription => Get(nameof(InitialDirectorySettingDescription));
    /// <summary>
    /// Presentable names of the report formats, one for each format of the export dialog.
    /// </summary>
    public static string Report_Html => Get(nameof(Report_Html));
    public static string Report_Xml => Get(nameof(Report_Xml));
    public static string Report_DetailedXml => Get(nameof(Report_DetailedXml));
    public static string Report_Json => Get(nameof(Report_Json));
    public static string Report_NDependXml => Get(nameof(Report_NDependXml));
    /// <summary>
    /// Extensions for the save dialog. The detailed XML and NDepend formats have no entry of their
    /// own here.
    /// </summary>
    public static string FileExtension_Html => Get(nameof(FileExtension_Html));
    public static string FileExtension_Xml => Get(nameof(FileExtension_Xml));
    public static string FileExtension_Json => Get(nameof(FileExtension_Json));
    /// <summary>
    /// Texts of the yes/no and error dialogs shown after an export.
    /// </summary>
    public static string ReportDialog_OpenReportQuestion => Get(nameof(ReportDialog_OpenReportQuestion));
    public static string ReportDialog_FailedOpen => Get(nameof(ReportDialog_FailedOpen));
    public static string ReportDialog_Error => Get(nameof(ReportDialog_Error));
  }
}
