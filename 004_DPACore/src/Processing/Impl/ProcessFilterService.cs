using System.Linq;
using System.Text.RegularExpressions;
using DPA.Core.Settings;
using JetBrains.Application.Settings;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  /// <summary>
  /// Filters processes by the include and exclude filters of the settings (names, '*' for any
  /// text, case ignored): with an include filter on, only the processes it names pass; a process an
  /// exclude filter names never passes.
  /// </summary>
  public class ProcessFilterService : IProcessFilterService
  {
    private readonly IContextBoundSettingsStore myStore;

    public ProcessFilterService(Lifetime lifetime, ISettingsStore settingsStore)
    {
      myStore = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
    }

    public bool PassFilter(string processName)
    {
      var include = EnabledFilters(DpaSettings.IncludeFiltersExpr);
      return (include.Length == 0 || include.Any(filter => Matches(filter, processName)))
             && !EnabledFilters(DpaSettings.ExcludeFiltersExpr).Any(filter => Matches(filter, processName));
    }

    private string[] EnabledFilters(System.Linq.Expressions.Expression<System.Func<DpaSettings, IIndexedEntry<string, bool>>> expression) =>
      myStore.EnumIndexedValues(myStore.Schema.GetIndexedEntry(expression), null)
        .Where(pair => pair.Value is true).Select(pair => (string) pair.Key).ToArray();

    private static bool Matches(string filter, string processName) =>
      Regex.IsMatch(processName, "^" + Regex.Escape(filter).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
  }
}
