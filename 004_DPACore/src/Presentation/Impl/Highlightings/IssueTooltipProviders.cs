/*
 * Builds the hover text for a set of issues, one provider per issue type. Each provider keeps only
 * the issues of its own type and describes them by the type's resource string, their count and the
 * largest metric in the type's unit. Each of the ten subclasses fixes one type, and that type
 * alone decides which issues its tooltip counts and how their metric reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Resources;
using JetBrains.UI.RichText;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// A tooltip that names the issue type, counts the issues and gives the worst metric in the unit of
  /// the type; the provider is built in the child scope of its issue type.
  /// </summary>
  public abstract class IssueTooltipProvider : IIssueTooltipProvider
  {
    private readonly IssueType myIssueType;

    protected IssueTooltipProvider(IssueType issueType) => myIssueType = issueType;

    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      // With no issue of this type the result is null. Past that check the list is non-empty, so
      // Max always has a value; three closure issues of 2048, 5120 and 1024 bytes report a count
      // of 3 and "the worst 5 KB".
      var ofType = issues.Where(issue => issue.Type == myIssueType).ToList();
      if (ofType.Count == 0) return null;
      // Format divides bytes by 1024 with at most one decimal, so 1536 gives "1.5 KB". It turns
      // ticks into milliseconds, so 25000 ticks give "2.5 ms". The three database count types fall
      // through to a plain number.
      return new RichText($"{Describe(myIssueType)}: {ofType.Count} {(ofType.Count == 1 ? "issue" : Strings.Issue_Plural)}, the worst {Format(myIssueType, ofType.Max(issue => issue.Metric))}");
    }

    /// <summary>
    /// Any type other than the ten listed throws ArgumentOutOfRangeException. GetTooltip calls this
    /// before Format, so such a type fails as soon as one issue matches.
    /// </summary>
    public static string Describe(IssueType type) => type switch
    {
      IssueType.AllocationClosure => Strings.IssueTypeDescription_ClosureAllocation,
      IssueType.AllocationLoh => Strings.IssueTypeDescription_LohAllocation,
      IssueType.AllocationTopSoh => Strings.IssueTypeDescription_SohAllocation,
      IssueType.SqlCommandCount => Strings.IssueTypeDescription_SqlCommandCount,
      IssueType.SqlRecordCount => Strings.IssueTypeDescription_SqlRecordCount,
      IssueType.SqlConnectionCount => Strings.IssueTypeDescription_SqlConnectionCount,
      IssueType.SqlCommandDuration => Strings.IssueTypeDescription_SqlCommandDuration,
      IssueType.AspControllerActionDuration => Strings.IssueTypeDescription_AspControllerActionDuration,
      IssueType.AspHandlerDuration => Strings.IssueTypeDescription_AspHandlerDuration,
      IssueType.AspViewComponentDuration => Strings.IssueTypeDescription_AspViewComponentDuration,
      _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };

    /// <summary>
    /// Allocations are bytes, durations ticks, the rest plain counts.
    /// </summary>
    public static string Format(IssueType type, long metric) => type switch
    {
      IssueType.AllocationClosure or IssueType.AllocationLoh or IssueType.AllocationTopSoh => $"{metric / 1024.0:0.#} KB",
      IssueType.SqlCommandDuration or IssueType.AspControllerActionDuration or IssueType.AspHandlerDuration or IssueType.AspViewComponentDuration =>
        $"{TimeSpan.FromTicks(metric).TotalMilliseconds:0.#} ms",
      _ => metric.ToString()
    };
  }

  /// <summary>
  /// Each subclass only passes its fixed type to the base constructor.
  /// </summary>
  public class ClosureAllocationIssueTooltipProvider : IssueTooltipProvider { public ClosureAllocationIssueTooltipProvider() : base(IssueType.AllocationClosure) { } }
  public class LohAllocationIssueTooltipProvider : IssueTooltipProvider { public LohAllocationIssueTooltipProvider() : base(IssueType.AllocationLoh) { } }
  public class TopSohAllocationIssueTooltipProvider : IssueTooltipProvider { public TopSohAllocationIssueTooltipProvider() : base(IssueType.AllocationTopSoh) { } }
  public class SqlCommandCountIssueTooltipProvider : IssueTooltipProvider { public SqlCommandCountIssueTooltipProvider() : base(IssueType.SqlCommandCount) { } }
  public class SqlRecordCountIssueTooltipProvider : IssueTooltipProvider { public SqlRecordCountIssueTooltipProvider() : base(IssueType.SqlRecordCount) { } }
  public class SqlConnectionCountIssueTooltipProvider : IssueTooltipProvider { public SqlConnectionCountIssueTooltipProvider() : base(IssueType.SqlConnectionCount) { } }
  public class SqlCommandDurationIssueTooltipProvider : IssueTooltipProvider { public SqlCommandDurationIssueTooltipProvider() : base(IssueType.SqlCommandDuration) { } }
  public class AspControllerActionDurationIssueTooltipProvider : IssueTooltipProvider { public AspControllerActionDurationIssueTooltipProvider() : base(IssueType.AspControllerActionDuration) { } }
  public class AspHandlerDurationIssueTooltipProvider : IssueTooltipProvider { public AspHandlerDurationIssueTooltipProvider() : base(IssueType.AspHandlerDuration) { } }
  public class AspViewComponentDurationIssueTooltipProvider : IssueTooltipProvider { public AspViewComponentDurationIssueTooltipProvider() : base(IssueType.AspViewComponentDuration) { } }
}
