using DPA.Core.Model.Id;

namespace DPA.Core.Model.Session
{
  /// <summary>
  /// What stored issues are looked up by when a suspicion is matched: the type, the payload's hash
  /// and the stack's innermost user method.
  /// </summary>
  public readonly record struct IssueMatcherHash(int Value)
  {
    public override string ToString() => Value.ToString("X8");
  }

  /// <summary>
  /// An issue's type, payload and stack, as compared when a suspicion is matched with it.
  /// </summary>
  public class IssueMatchData<TIssuePayload> where TIssuePayload : IIssuePayload<TIssuePayload>
  {
    public IssueMatchData(IssueType issueType, TIssuePayload payload, StackTrace stackTrace)
    {
      IssueType = issueType;
      Payload = payload;
      StackTrace = stackTrace;
    }

    public IssueType IssueType { get; }
    public TIssuePayload Payload { get; }
    public StackTrace StackTrace { get; }
  }

  /// <summary>
  /// One time an issue was found: in which session, at which stack and how bad it was.
  /// </summary>
  public class Occurrence
  {
    public Occurrence(OccurrenceId id, SessionId sessionId, StackTrace stackTrace, long metric)
    {
      Id = id;
      SessionId = sessionId;
      StackTrace = stackTrace;
      Metric = metric;
    }

    public OccurrenceId Id { get; }
    public SessionId SessionId { get; }
    public StackTrace StackTrace { get; }
    public long Metric { get; }
  }

  public class Occurrence<TOccurrencePayload> : Occurrence where TOccurrencePayload : IOccurrencePayload
  {
    public Occurrence(OccurrenceId id, SessionId sessionId, StackTrace stackTrace, TOccurrencePayload payload)
      : base(id, sessionId, stackTrace, payload.Metric)
    {
      Payload = payload;
    }

    public TOccurrencePayload Payload { get; }
  }

  /// <summary>
  /// An issue found again, or for the first time, in a session.
  /// </summary>
  public class SessionIssue
  {
    public SessionIssue(SessionId sessionId, Issue issue, Occurrence occurrence)
    {
      SessionId = sessionId;
      Issue = issue;
      Occurrence = occurrence;
    }

    public SessionId SessionId { get; }
    public Issue Issue { get; }
    public Occurrence Occurrence { get; }
  }
}
