/*
 * Exposes observable thresholds for each issue type and a setter that takes the value in model
 * units.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
  public interface IThresholdSettings {
    IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds { get; }

    void SetThreshold(IssueType type, long modelValue);
  }
}
