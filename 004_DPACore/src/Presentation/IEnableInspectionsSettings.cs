/*
 * Exposes requested and enabled on/off maps per issue type, a flag for allocations under
 * debugging, and a setter per type.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
  public interface IEnableInspectionsSettings {
    IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections { get; }
    IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; }
    IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; }
    void SetEnable(IssueType type, bool value);
  }
}
