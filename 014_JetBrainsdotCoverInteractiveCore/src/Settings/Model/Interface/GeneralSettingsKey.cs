/*
 * Declares the general settings key stored under the environment settings root, with ten entries.
 * Each entry's attribute gives its default value and its description resource. Six of the boolean
 * entries also get a static expression selector. Code passes such a selector to a settings
 * provider to read or write one entry through a typed member instead of a name, as the report
 * strategy does with ReportingFeatureSettings.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.dotCover.Interactive.Core.Resources;
using WellKnownRootKeys = JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.dotCover.Interactive.Core.Settings.Model.Interface
{
  [SettingsKey(typeof (WellKnownRootKeys.EnvironmentSettings), typeof (Strings), nameof(Strings.GeneralSettingsSettingDescription))]
  public class GeneralSettingsKey
  {
    /// <summary>
    /// Only the entries named in these selectors have one; the other four entries have no selector
    /// in this class.
    /// </summary>
    public static readonly Expression<Func<GeneralSettingsKey, bool>> EnableWorkspaceHostDebugInternalExpression = settings => settings.EnableWorkspaceHostDebugInternal;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> EnableSnapshotFilesMappingExpression = settings => settings.EnableSnapshotFilesMapping;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> UsePreloadedCoverageTaskRunnersExpression = settings => settings.UsePreloadedCoverageTaskRunners;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> RunTestClassesInParallelExpression = settings => settings.RunTestClassesInParallel;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> UseNGenImagesExpression = settings => settings.UseNGenImages;
    public static readonly Expression<Func<GeneralSettingsKey, bool>> UseTcpBridgeExpression = settings => settings.UseTcpBridge;

    [SettingsEntry(true, typeof (Strings), nameof(Strings.WhetherToAskUserToSaveUnsavedSnapshotsSettingDescription))]
    public readonly bool AskUserForSnapshotSave;

    [SettingsEntry(false, typeof (Strings), nameof(Strings.EnableInternalWorkspaceHostDebugSettingDescription))]
    public readonly bool EnableWorkspaceHostDebugInternal;

    [SettingsEntry(true, typeof (Strings), nameof(Strings.AutoMapSourceFilesPathsInSnapshotsSettingDescription))]
    public readonly bool EnableSnapshotFilesMapping;

    /// <summary>
    /// This is the only integer entry; per its description resource, the default of 16000 is in
    /// milliseconds, that is 16 seconds.
    /// </summary>
    [SettingsEntry(16000, typeof (Strings), nameof(Strings.WorkspaceHostInitializationTimeoutPeriodInMillisecondsSettingDescription))]
    public readonly int WorkspaceHostInitializationTimeout;

    [SettingsEntry(true, typeof (Strings), nameof(Strings.UsePreloadedUnitTestRunnersSettingDescription))]
    public readonly bool UsePreloadedCoverageTaskRunners;

    [SettingsEntry(false, typeof (Strings), nameof(Strings.CoverTestsInParallelSettingDescription))]
    public readonly bool CoverTestsInParallel;

    [SettingsEntry(false, typeof (Strings), nameof(Strings.RunTestClassesInParallelSettingDescription))]
    public readonly bool RunTestClassesInParallel;

    [SettingsEntry(true, typeof (Strings), nameof(Strings.EnableUpdatesTrackingSettingDescription))]
    public readonly bool EnableUpdatesTracking;

    [SettingsEntry(true, typeof (Strings), nameof(Strings.UseNGenImagesIfSupportedSettingDescription))]
    public readonly bool UseNGenImages;

    /// <summary>
    /// Unlike the other entries, this one takes its description from a literal string instead of a
    /// Strings resource.
    /// </summary>
    [SettingsEntry(false, "Use TCP for core-to-client communication")]
    public readonly bool UseTcpBridge;
  }
}
