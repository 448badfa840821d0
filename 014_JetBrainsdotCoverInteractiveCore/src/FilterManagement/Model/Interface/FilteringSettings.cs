/*
 * Defines the filtering settings key with typed expressions for its entries, plus the contracts
 * for reading and adding exclude filters.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using WellKnownRootKeys = JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface
{
  /// <summary>
  /// Stored under the environment settings root.
  /// </summary>
  [SettingsKey(typeof(WellKnownRootKeys.EnvironmentSettings), "FilteringSettings")]
  public class FilteringSettings
  {
    /// <summary>The exclude filters, one settings string a line.</summary>
    [SettingsEntry("", "ExcludeCoverageFilters")]
    public readonly string ExcludeCoverageFilters;
    /// <summary>
    /// FilterSettingsAccessor passes this expression to the global settings provider for both its
    /// reads and its writes.
    /// </summary>
    public static readonly Expression<Func<FilteringSettings, string>> ExcludeCoverageFiltersExpression = settings => settings.ExcludeCoverageFilters;

    /// <summary>When on, only the solution's own assemblies are covered.</summary>
    [SettingsEntry(false, "ExcludeNonSolutionAssemblies")]
    public readonly bool ExcludeNonSolutionAssemblies;
    public static readonly Expression<Func<FilteringSettings, bool>> ExcludeNonSolutionAssembliesExpression = settings => settings.ExcludeNonSolutionAssemblies;
  }

  /// <summary>
  /// Implemented by FilterSettingsAccessor, which parses the stored lines and appends without
  /// repeats.
  /// </summary>
  public interface IFilterSettingsAccessor
  {
    IReadOnlyCollection<CoverageFilter> GetExcludeCoverageFilters();
    void AddExcludeCoverageFilters(IReadOnlyCollection<CoverageFilter> filters);
  }

  /// <summary>
  /// The entry point ExcludeNodesAndCreateCoverageFilterRoutine uses to store new exclude filters.
  /// </summary>
  public interface ICoverageFiltersAdder
  {
    void AddExcludeFilters(IReadOnlyCollection<CoverageFilter> filters);
  }
}
