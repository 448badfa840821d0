/*
 * Reports an issue count, a threshold map per issue type, and an optional threshold for tree
 * resolution.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
  public interface IInspectingRelevanceThreshold {
    int IssuesCount { get; }

    IReadOnlyDictionary<IssueType, long> GetThresholds();

    long? ResolveTreeThreshold { get; }
  }
}
