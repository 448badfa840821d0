/*
 * Stores DalIssue records by IssueId. UpdateIssueOccurrence here takes ids, whereas the version in
 * IIssuePersistenceHelper takes Occurrence and StackTrace objects.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;

namespace DPA.Core.Storage
{
  public interface IIssueStorage
  {
    void CreateIssue(IssueId issuedId, DalIssue dalIssue);
    void UpdateIssueOccurrence(IssueId issueId, OccurrenceId lastOccurrenceId, OccurrenceId maxOccurrenceId, OccurrenceId lastOccurrenceOverThreshold, StackTraceId stacktraceId);
    void RemoveIssue(IssueId issueId);
    DalIssue GetIssue(IssueId issue);

    void LogStatistics();
  }
}
