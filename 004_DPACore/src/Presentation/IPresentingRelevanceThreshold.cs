using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation {
  /// <summary>
  /// Issues below their type's threshold are hidden.
  /// </summary>
  public interface IPresentingRelevanceThreshold {
    /// <summary>
    /// Holds the issue threshold per-type for filtering out issues presented in the UI
    /// </summary>
    IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds { get; }
  }
}
