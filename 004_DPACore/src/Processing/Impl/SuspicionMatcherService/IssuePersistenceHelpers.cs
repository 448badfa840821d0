using DPA.Core.Model;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// Registered in the child scope of each issue type for the issue storage of the backend; the
  /// storage itself is not part of this program, so a helper only knows the type it serves.
  /// </summary>
  public abstract class IssuePersistenceHelper
  {
    protected IssuePersistenceHelper(IssueType issueType) => IssueType = issueType;

    public IssueType IssueType { get; }
  }

  public class AllocationIssuePersistenceHelper : IssuePersistenceHelper { public AllocationIssuePersistenceHelper(IssueType issueType) : base(issueType) { } }
  public class SqlCommandCountIssuePersistenceHelper : IssuePersistenceHelper { public SqlCommandCountIssuePersistenceHelper(IssueType issueType) : base(issueType) { } }
  public class SqlRecordCountIssuePersistenceHelper : IssuePersistenceHelper { public SqlRecordCountIssuePersistenceHelper(IssueType issueType) : base(issueType) { } }
  public class SqlConnectionCountIssuePersistenceHelper : IssuePersistenceHelper { public SqlConnectionCountIssuePersistenceHelper(IssueType issueType) : base(issueType) { } }
  public class SqlCommandDurationIssuePersistenceHelper : IssuePersistenceHelper { public SqlCommandDurationIssuePersistenceHelper(IssueType issueType) : base(issueType) { } }
  public class EmptyIssuePersistenceHelper : IssuePersistenceHelper { public EmptyIssuePersistenceHelper(IssueType issueType) : base(issueType) { } }
}
