/*
 * Defines the storage contract the suspicion matcher uses for issues and occurrences, in two
 * layers. The non-generic base works with untyped Issue, DalIssue and DalOccurrence values and
 * covers lookup by matcher hash, removal, cleanup and stack trace persistence. The generic layer
 * adds the payload-typed operations: loading matching data, creating issues, and persisting and
 * loading occurrences.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Dal;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  public interface IIssuePersistenceHelper
  {
    IssueType IssueType { get; }
    Issue LoadIssue(IssueId issueId);
    Tuple<DalOccurrence, long> LoadDalOccurrence(OccurrenceId occurrenceId);
    IEnumerator<IssueId> GetIssuesEnumerator();
    void CleanUpOccurrences(HashSet<OccurrenceId> aliveOccurrences);
    void RemoveIssue(IssueMatcherHash hash, IssueId issueId);
    void RemoveOccurrence(OccurrenceId occurrenceId);
    StackTrace PersistStackTrace(RuntimeStackTrace runtimeStackTrace);
    /// <summary>
    /// Returns an array because several stored issues can share one matcher hash, and each pair can
    /// be passed on to LoadIssueMatchingData.
    /// </summary>
    KeyValuePair<IssueId, DalIssue>[] GetDalIssues(IssueMatcherHash hash);

    void UpdateIssueOccurrence(IssueId issueId, Occurrence lastOccurrence, Occurrence maxOccurrence,
      Occurrence lastOccurrenceOverThreshold, StackTrace stacktrace);
  }

  public interface IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload> : IIssuePersistenceHelper
      where TIssuePayload : IIssuePayload<TIssuePayload>
      where TOccurrencePayload : IOccurrencePayload
  {
    IssueMatchData<TIssuePayload> LoadIssueMatchingData(IssueId issueId, DalIssue dalIssue);
    IssueId CreateIssue(IssueMatchData<TIssuePayload> issueMatchingData, Occurrence<TOccurrencePayload> lastOccurrence, Occurrence<TOccurrencePayload> maxOccurrence, Occurrence<TOccurrencePayload> lastOccurrenceOverThreshold);
    Occurrence<TOccurrencePayload> PersistOccurrence(Occurrence<TOccurrencePayload> occurrence);
    Occurrence<TOccurrencePayload> LoadOccurrence(OccurrenceId occurrenceId);
  }
}
