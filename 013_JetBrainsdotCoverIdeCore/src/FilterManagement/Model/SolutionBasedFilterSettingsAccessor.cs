/*
 * Adds exclude coverage filters to the shared solution settings when a solution is open, and falls
 * back to the base accessor otherwise. Before adding, each filter is removed from the personal
 * solution settings by its settings-string form, so the same filter is not kept in both layers.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Annotations;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Ide.Core.Settings.Model.Interface;
using JetBrains.dotCover.Ide.Core.SolutionInfrastructure.Model.Interface;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Settings.Model.Interface;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Ide.Core.FilterManagement.Model
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class SolutionBasedFilterSettingsAccessor : FilterSettingsAccessor
  {
    private readonly ISolutionStateTracker mySolutionStateTracker;

    public SolutionBasedFilterSettingsAccessor(Lifetime lifetime,
      [NotNull] ISettingsStore settingsStore,
      [NotNull] IGlobalSettingsProvider globalSettingsProvider,
      [NotNull] ISolutionStateTracker solutionStateTracker)
      : base(lifetime, settingsStore, globalSettingsProvider)
    {
      mySolutionStateTracker = solutionStateTracker;
    }

    public override void AddExcludeCoverageFilters(IReadOnlyCollection<CoverageFilter> filters)
    {
      var solution = mySolutionStateTracker.Solution;
      // With no tracked solution, the filters go wherever the base class puts them.
      if (solution == null)
      {
        base.AddExcludeCoverageFilters(filters);
        return;
      }

      var settingsProvider = solution.GetComponent<IPersonalSolutionSettingsProvider>();
      // Each filter is converted to its settings string, the form under which the personal
      // settings index exclude filters.
      foreach (var filterString in filters.Select(x => CoverageFilterSettingsStringParser.ToSettingsString(x)))
      {
        settingsProvider.RemoveIndexedValue(FilteringSettings.ExcludeCoverageFiltersExpression, filterString);
      }

      solution.GetComponent<ISharedSolutionSettingsProvider>().AddExcludeFilter(filters);
    }
  }
}
