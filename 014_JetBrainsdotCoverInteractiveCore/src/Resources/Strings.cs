namespace JetBrains.dotCover.Interactive.Core.Resources
{
  using System;
  using System.Globalization;
  using JetBrains.Application.I18n;
  using JetBrains.DataFlow;
  using JetBrains.Lifetimes;

  /// <summary>
  /// Resource accessor of this assembly, built as the model's Strings: each text is looked up by
  /// its own name in the current culture.
  /// </summary>
  public static class Strings
  {
    private static Lazy<JetResourceManager> ourResourceManager;

    static Strings()
    {
      CultureContextComponent.Instance.Change.Advise(Lifetime.Eternal,
        (PropertyChangedEventArgs<CultureContextComponent> args) =>
        {
          var component = args.HasNew ? args.New : null;
          ourResourceManager = component != null
            ? new Lazy<JetResourceManager>(() => component.CreateResourceManager("JetBrains.dotCover.Interactive.Core.Resources.Strings", typeof(Strings).Assembly))
            : null;
        });
    }

    public static JetResourceManager ResourceManager
    {
      get { var f = ourResourceManager; return f != null ? f.Value : ErrorJetResourceManager.Instance; }
    }

    private static string Get(string name) => ResourceManager.GetString(name, (CultureInfo) null);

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
    public static string Report_Html => Get(nameof(Report_Html));
    public static string Report_Xml => Get(nameof(Report_Xml));
    public static string Report_DetailedXml => Get(nameof(Report_DetailedXml));
    public static string Report_Json => Get(nameof(Report_Json));
    public static string Report_NDependXml => Get(nameof(Report_NDependXml));
    public static string FileExtension_Html => Get(nameof(FileExtension_Html));
    public static string FileExtension_Xml => Get(nameof(FileExtension_Xml));
    public static string FileExtension_Json => Get(nameof(FileExtension_Json));
    public static string ReportDialog_OpenReportQuestion => Get(nameof(ReportDialog_OpenReportQuestion));
    public static string ReportDialog_FailedOpen => Get(nameof(ReportDialog_FailedOpen));
    public static string ReportDialog_Error => Get(nameof(ReportDialog_Error));
  }
}
