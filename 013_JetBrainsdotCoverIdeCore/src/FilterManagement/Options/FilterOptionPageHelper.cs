/*
 * Converts between a coverage filter's settings string and the three editable dialog fields.
 */
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.Ide.Core.FilterManagement.Options
{
  public static class FilterOptionPageHelper
  {
    public static CoverageFilterData CreateDialogData(Lifetime lt, string value)
    {
      var result = new CoverageFilterData();
      // A string that does not parse yields blank data, so the dialog opens empty instead of
      // failing.
      if (!CoverageFilterSettingsStringParser.TryParse(value, out var filter)) return result;
      result.AssemblyName.Value = filter.ModuleMask;
      result.ClassName.Value = filter.ClassMask;
      result.MethodName.Value = filter.FunctionMask;
      return result;
    }

    public static string GetStringFromFilterData(this CoverageFilterData data)
    {
      // The second mask is always "*" and the last argument always true. Values not held in the
      // dialog data are therefore replaced by these constants.
      var coverageFilter = new CoverageFilter(data.AssemblyName.Value, "*", data.ClassName.Value, data.MethodName.Value, true);
      return CoverageFilterSettingsStringParser.ToSettingsString(coverageFilter);
    }
  }
}
