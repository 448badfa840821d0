/*
 * Reads and writes the solution's coverage settings in a store bound to the solution's context,
 * where list-valued entries are kept as newline-separated strings. One class answers both the
 * personal and the shared interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.dotCover.Ide.Core.Settings.Model.Interface
{
  /// <summary>
  /// The solution's settings that only this user sees. Indexed values are kept one a line.
  /// </summary>
  public interface IPersonalSolutionSettingsProvider
  {
    void RemoveIndexedValue<TKey>(Expression<Func<TKey, string>> entry, string value);
  }

  /// <summary>
  /// The solution's settings shared with the team.
  /// </summary>
  public interface ISharedSolutionSettingsProvider
  {
    void AddExcludeFilter(IReadOnlyCollection<CoverageFilter> filters);
  }

  [SolutionComponent]
  public class SolutionSettingsProvider : IPersonalSolutionSettingsProvider, ISharedSolutionSettingsProvider
  {
    private readonly IContextBoundSettingsStore myStore;

    public SolutionSettingsProvider(ISolution solution, ISettingsStore settingsStore)
    {
      myStore = settingsStore.BindToContextTransient(ContextRange.Smart(solution.ToDataContext()));
    }

    /// <summary>
    /// Drops every line equal to value and every empty line, then joins the rest. For example,
    /// lines a, empty, b, a with a removed leave just b. A missing entry counts as empty.
    /// </summary>
    public void RemoveIndexedValue<TKey>(Expression<Func<TKey, string>> entry, string value) =>
      myStore.SetValue(entry, string.Join("\n", (myStore.GetValue(entry) ?? "").Split('\n').Where(line => line.Length > 0 && line != value)));

    public void AddExcludeFilter(IReadOnlyCollection<CoverageFilter> filters)
    {
      var lines = (myStore.GetValue(FilteringSettings.ExcludeCoverageFiltersExpression) ?? "").Split('\n').Where(line => line.Length > 0).ToList();
      // Except keeps the stored lines in place, skips filters already stored and also collapses
      // duplicates among the new ones.
      lines.AddRange(filters.Select(CoverageFilterSettingsStringParser.ToSettingsString).Except(lines));
      myStore.SetValue(FilteringSettings.ExcludeCoverageFiltersExpression, string.Join("\n", lines));
    }
  }
}
