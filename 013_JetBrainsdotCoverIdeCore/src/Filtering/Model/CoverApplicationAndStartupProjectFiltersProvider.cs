/*
 * Supplies default module include masks for coverage runs in a solution. When the application-wide
 * setting to exclude non-solution assemblies is on, the masks are the solution's project assembly
 * names taken from the tracker. Otherwise the base provider's defaults apply.
 */
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.dotCover.ClientCore.Filtering.Model.Interface;
using JetBrains.dotCover.Ide.Core.Filtering.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Filtering.Model;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Ide.Core.Filtering.Model
{
  [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class CoverApplicationAndStartupProjectFiltersProvider :
    CoverApplicationFiltersProvider, 
    ICoverStartupProjectFiltersProvider
  {
    private readonly ISettingsStore mySettingsStore;
    private readonly ISolutionAssemblyNamesTracker mySolutionAssemblyNamesTracker;

    public CoverApplicationAndStartupProjectFiltersProvider(
      ISettingsStore settingsStore, IFilterSettingsAccessor filterSettingsAccessor,
      ISystemModuleFiltersProvider systemModuleFiltersProvider,
      ISolutionAssemblyNamesTracker solutionAssemblyNamesTracker)
      : base(settingsStore, filterSettingsAccessor, systemModuleFiltersProvider)
    {
      mySettingsStore = settingsStore;
      mySolutionAssemblyNamesTracker = solutionAssemblyNamesTracker;
    }

    protected override IEnumerable<string> GetDefaultIncludeModuleMasks()
    {
      // The setting is read on each call through a transient binding, so a change takes effect on
      // the next call.
      var settings = mySettingsStore
        .BindToContextTransient(ContextRange.ApplicationWide);
      var excludeNonSolutionAssemblies = settings
        .GetValue(FilteringSettings.ExcludeNonSolutionAssembliesExpression);

      // Assembly names serve directly as masks. For example, a solution building App and App.Tests
      // yields exactly those two masks.
      return excludeNonSolutionAssemblies 
        ? mySolutionAssemblyNamesTracker.AssemblyNames 
        : base.GetDefaultIncludeModuleMasks();
    }
  }
}
