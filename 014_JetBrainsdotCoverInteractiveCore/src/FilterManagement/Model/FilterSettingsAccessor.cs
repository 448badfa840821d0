/*
 * Reads and appends the user's exclude filters, which are stored as one newline-separated settings
 * string. Also holds the editable masks of one filter and an adder that hands new filters to the
 * accessor.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Settings.Model.Interface;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.Interactive.Core.FilterManagement.Model
{
  /// <summary>
  /// Reads and writes the exclude filters kept in the global settings, one settings string a line;
  /// lines that do not parse are skipped.
  /// </summary>
  public class FilterSettingsAccessor : IFilterSettingsAccessor
  {
    private readonly IGlobalSettingsProvider myGlobalSettingsProvider;

    public FilterSettingsAccessor(Lifetime lifetime, ISettingsStore settingsStore, IGlobalSettingsProvider globalSettingsProvider)
    {
      myGlobalSettingsProvider = globalSettingsProvider;
    }

    /// <summary>
    /// Splits on '\n' and parses each line. Lines that fail to parse become null and are dropped,
    /// and the rest keep their stored order.
    /// </summary>
    public IReadOnlyCollection<CoverageFilter> GetExcludeCoverageFilters() =>
      myGlobalSettingsProvider.GetValue(FilteringSettings.ExcludeCoverageFiltersExpression).Split('\n')
        .Select(line => CoverageFilterSettingsStringParser.TryParse(line, out var filter) ? filter : null)
        .Where(filter => filter != null).ToList();

    public virtual void AddExcludeCoverageFilters(IReadOnlyCollection<CoverageFilter> filters)
    {
      // Empty lines are dropped first, so blank lines in the stored string are gone after any add.
      var lines = myGlobalSettingsProvider.GetValue(FilteringSettings.ExcludeCoverageFiltersExpression).Split('\n')
        .Where(line => line.Length > 0).ToList();
      // Except removes filters already stored and repeats among the new ones. For example, stored
      // "A\nB" plus new A and C gives "A\nB\nC".
      lines.AddRange(filters.Select(CoverageFilterSettingsStringParser.ToSettingsString).Except(lines));
      // Writes the whole list back in one value.
      myGlobalSettingsProvider.SetValue(FilteringSettings.ExcludeCoverageFiltersExpression, string.Join("\n", lines));
    }
  }

  /// <summary>
  /// The masks of one filter while it is edited in a dialog.
  /// </summary>
  public class CoverageFilterData
  {
    /// <summary>
    /// Each mask starts as an empty string.
    /// </summary>
    public IProperty<string> AssemblyName { get; } = new Property<string>("CoverageFilterData.AssemblyName", "");
    public IProperty<string> ClassName { get; } = new Property<string>("CoverageFilterData.ClassName", "");
    public IProperty<string> MethodName { get; } = new Property<string>("CoverageFilterData.MethodName", "");
  }

  [ShellComponent]
  public class CoverageFiltersAdder : ICoverageFiltersAdder
  {
    private readonly IFilterSettingsAccessor myFilterSettingsAccessor;
    public CoverageFiltersAdder(IFilterSettingsAccessor filterSettingsAccessor) { myFilterSettingsAccessor = filterSettingsAccessor; }
    /// <summary>
    /// Only forwards, so any deduplication comes from the accessor.
    /// </summary>
    public void AddExcludeFilters(IReadOnlyCollection<CoverageFilter> filters) => myFilterSettingsAccessor.AddExcludeCoverageFilters(filters);
  }
}
