using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.dotCover.Ide.Core.SolutionCoverage.Model.Interface
{
  public enum SolutionBrowserActivationType
  {
    Never,
    FirstTime,
    Always
  }

  [SettingsKey(typeof(EnvironmentSettings), "SolutionCoverageSettings")]
  public class SolutionCoverageSettings
  {
    /// <summary>
    /// When a coverage launch shows the coverage window: by default only while there is no
    /// coverage data yet.
    /// </summary>
    [SettingsEntry(SolutionBrowserActivationType.FirstTime, "CoverageBrowserActivationType")]
    public readonly SolutionBrowserActivationType CoverageBrowserActivationType;
    public static readonly Expression<Func<SolutionCoverageSettings, SolutionBrowserActivationType>> CoverageBrowserActivationTypeExpression = settings => settings.CoverageBrowserActivationType;
  }
}
