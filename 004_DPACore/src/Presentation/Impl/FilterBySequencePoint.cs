/*
 * Holds the sequence-point filter currently applied to the issues tool window, and reports which
 * issue types sit on given sequence points by looking them up in the aggregator's
 * sequence-point-to-issues map.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public class FilterBySequencePoint
  {
    private readonly IToolWindowActivator           myToolWindowActivator;
    private readonly SequencePointAggregator        mySequencePointAggregator;
    private readonly ISolution                      mySolution;

    public FilterBySequencePoint(Lifetime lifetime,
      IToolWindowActivator toolWindowActivator, SequencePointAggregator sequencePointAggregator, ISolution solution)
    {
      mySolution = solution;
      myToolWindowActivator = toolWindowActivator;
      mySequencePointAggregator = sequencePointAggregator;
      Applied = new Property<IEnumerable<SequencePointId>>(lifetime, "DPA Issues Filter");
    }
    
    /// <summary>
    /// Sequence points with no map entry are dropped by GetValueSafe and WhereNotNull, and the
    /// remaining issue types are unioned into one set. Two points holding types {A, B} and {B} give
    /// {A, B}; no matching points give an empty set.
    /// </summary>
    public HashSet<IssueType> IssueTypes(IEnumerable<SequencePoint> sequencePoints)
    {
      return sequencePoints.Select(sp => mySequencePointAggregator.SequencePointToIssues.GetValueSafe(sp))
        .WhereNotNull()
        .Aggregate(new HashSet<IssueType>(),
          (HashSet<IssueType> acc, IReadOnlySet<Issue> set) => acc.AddRangeFluent(set.Select(f => f.Type)));
    }

    public IProperty<IEnumerable<SequencePointId>> Applied { get; }
    
    /// <summary>
    /// The tool window is asked to activate before Applied changes, so listeners of Applied run
    /// after that request.
    /// </summary>
    public void Apply(IEnumerable<SequencePointId> sequencePointIds, IssueToolWindow issueToolWindow)
    {
      myToolWindowActivator.Activate((ToolWindowTab) issueToolWindow, mySolution);
      Applied.Value = sequencePointIds;
    }
  }
}
