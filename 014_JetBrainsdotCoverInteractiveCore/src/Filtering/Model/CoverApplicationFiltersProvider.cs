/*
 * Declares the filter-set contract and its implementation for covering an application. Includes
 * come from overridable module masks, each widened to "*" for the other masks. Excludes join the
 * user's stored filters with the system module filters. The attribute filter names the framework's
 * ExcludeFromCodeCoverageAttribute.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Settings;
using JetBrains.dotCover.ClientCore.Filtering.Model.Interface;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;

namespace JetBrains.dotCover.Interactive.Core.Filtering.Model.Interface
{
  public interface IFiltersProvider
  {
    CoverageFilterSet GetCoverageFilters();
    AttributeFilterSet GetAttributeFilters();
  }
}

namespace JetBrains.dotCover.Interactive.Core.Filtering.Model
{
  using JetBrains.dotCover.Interactive.Core.Filtering.Model.Interface;

  /// <summary>
  /// Filters for covering an application: its modules are included by the default masks, and the
  /// user's exclude filters and the runtime's modules are left out.
  /// </summary>
  public class CoverApplicationFiltersProvider : IFiltersProvider
  {
    private readonly IFilterSettingsAccessor myFilterSettingsAccessor;
    private readonly ISystemModuleFiltersProvider mySystemModuleFiltersProvider;

    public CoverApplicationFiltersProvider(ISettingsStore settingsStore, IFilterSettingsAccessor filterSettingsAccessor, ISystemModuleFiltersProvider systemModuleFiltersProvider)
    {
      myFilterSettingsAccessor = filterSettingsAccessor;
      mySystemModuleFiltersProvider = systemModuleFiltersProvider;
    }

    /// <summary>
    /// Built anew on each call, so stored filter changes show on the next call. With the default
    /// mask "*", there is one include filter: ("*", "*", "*", "*", true).
    /// </summary>
    public CoverageFilterSet GetCoverageFilters() =>
      new CoverageFilterSet(
        GetDefaultIncludeModuleMasks().Select(mask => new CoverageFilter(mask, "*", "*", "*", true)),
        myFilterSettingsAccessor.GetExcludeCoverageFilters().Concat(mySystemModuleFiltersProvider.GetSystemModuleFilters()));

    /// <summary>
    /// Names the standard System.Diagnostics.CodeAnalysis attribute by its full type name.
    /// </summary>
    public AttributeFilterSet GetAttributeFilters() => new AttributeFilterSet(new[] { "System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute" });

    /// <summary>
    /// The default "*" includes every module; subclasses override this to narrow the includes.
    /// </summary>
    protected virtual IEnumerable<string> GetDefaultIncludeModuleMasks() => new[] { "*" };
  }
}
