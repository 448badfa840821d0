/*
 * Declares the persisted setting that holds the directory last chosen for report export.
 * InitialDirectoryExpr is the selector the report strategy passes to the settings provider to read
 * and write it.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Application.Settings;
using JetBrains.dotCover.Interactive.Core.Resources;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Presenters
{
  [SettingsKey(typeof (Missing), typeof (Strings), nameof(Strings.ReportingFeatureSettingsSettingDescription))]
  public class ReportingFeatureSettings
  {
    public static readonly Expression<Func<ReportingFeatureSettings, string>> InitialDirectoryExpr = key => key.InitialDirectory;

    [SettingsEntry("", typeof (Strings), nameof(Strings.InitialDirectorySettingDescription))]
    public readonly string InitialDirectory;
  }
}
