using System;
using System.Collections.Generic;
using System.Linq;

namespace DPA.Core.Processing.Impl
{
  /// <summary>
  /// Matching rules of the issues filter.
  /// </summary>
  public static class IssuesFilterLogic
  {
    /// <summary>
    /// The launched process names that contain the typed text, ignoring case, each once, in order.
    /// </summary>
    public static IEnumerable<string> FilterCompletion(string typed, IReadOnlyCollection<string> processNames)
    {
      return processNames
        .Where(name => string.IsNullOrEmpty(typed) || name.IndexOf(typed, StringComparison.OrdinalIgnoreCase) >= 0)
        .Distinct(StringComparer.OrdinalIgnoreCase)
        .ToList();
    }
  }
}
