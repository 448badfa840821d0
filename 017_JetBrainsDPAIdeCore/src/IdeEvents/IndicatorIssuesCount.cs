/*
 * Merges four separate issue counts (the total, allocation, SQL and ASP counts) into one provider
 * of a single IssuesCounts value, so consumers receive all four together.
 */
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.IdeEvents
{
    [UsedImplicitly]
    public class IndicatorIssuesCount
    {
        /// <summary>
        /// An immutable snapshot of the four counts taken together at one moment.
        /// </summary>
        public readonly struct IssuesCounts
        {
            public readonly int IssuesCount;

            public readonly int AllocationIssuesCount;

            public readonly int SqlIssuesCount;

            public readonly int AspIssuesCount;

            public IssuesCounts(int issuesCount, int allocationIssuesCount, int sqlIssuesCount, int aspIssuesCount)
            {
                IssuesCount = issuesCount;
                AllocationIssuesCount = allocationIssuesCount;
                SqlIssuesCount = sqlIssuesCount;
                AspIssuesCount = aspIssuesCount;
            }
        }

        public IndicatorIssuesCount(IShellLocks shellLocks, IssuesThrottlingCounts issuesThrottlingCounts, Lifetime lifetime)
        {
            var totalCount = issuesThrottlingCounts.TotalIssuesCount;
            var allocationCount = issuesThrottlingCounts.AllocationIssuesCount;
            var sqlCount = issuesThrottlingCounts.SqlIssuesCount;
            var aspCount = issuesThrottlingCounts.AspIssuesCount;

            // Combine yields a provider whose value is rebuilt from the current four inputs, so a
            // change in any one count produces a new snapshot holding all four.
            Count = totalCount.Combine(allocationCount, sqlCount, aspCount, (issuesCount, allocationIssuesCount, sqlIssuesCount, aspIssuesCount) =>
                new IssuesCounts(issuesCount, allocationIssuesCount, sqlIssuesCount, aspIssuesCount));
        }

        public IDataProvider<IssuesCounts> Count { get; }
    }
}
