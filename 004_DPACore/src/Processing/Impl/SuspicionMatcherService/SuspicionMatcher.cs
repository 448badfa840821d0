using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// Matches suspicions by their key (type, payload and the stack's innermost user method) with the
  /// issues known in the scope; an issue found again keeps its id and its greatest metric.
  /// </summary>
  public class SuspicionMatcher : ISuspicionMatcher
  {
    private readonly object myLock = new object();
    private readonly Dictionary<(IssueType, object, string), Issue> myIssues = new Dictionary<(IssueType, object, string), Issue>();
    private readonly ISuspicionCache mySuspicionCache;
    private int myLastIssueId;

    public SuspicionMatcher(ISuspicionCache suspicionCache)
    {
      mySuspicionCache = suspicionCache;
    }

    public ISignal<SessionIssue> OnExistingIssue { get; } = new Signal<SessionIssue>(nameof(OnExistingIssue));
    public ISignal<SessionIssue> OnNewIssue { get; } = new Signal<SessionIssue>(nameof(OnNewIssue));

    public void HandleSuspicion(Suspicion baseSuspicion, ISession session)
    {
      var payload = baseSuspicion.GetType().GetProperty("IssuePayload")?.GetValue(baseSuspicion);
      var key = (baseSuspicion.Type, payload, baseSuspicion.RuntimeStackTrace.FirstUserFrame?.Method.Method?.ToString());
      var frames = baseSuspicion.RuntimeStackTrace.StackFrames.Where(frame => frame?.Method?.Method != null).Select(frame => new StackFrame(frame.Method.Method, null)).ToList();
      Issue issue;
      bool existing;
      lock (myLock)
      {
        existing = myIssues.TryGetValue(key, out var known);
        issue = existing
          ? new Issue(known.Id, known.Type, known.StackTrace, known.Payload, System.Math.Max(known.Metric, baseSuspicion.Metric))
          : new Issue(new IssueId(++myLastIssueId), baseSuspicion.Type, mySuspicionCache.PersistStackTrace(new StackTrace(StackTraceId.Empty, frames)),
            payload as IIssuePayload, baseSuspicion.Metric);
        myIssues[key] = issue;
      }
      var sessionIssue = new SessionIssue(session.Id, issue, new Occurrence(OccurrenceId.Empty, session.Id, issue.StackTrace, baseSuspicion.Metric));
      (existing ? OnExistingIssue : OnNewIssue).Fire(sessionIssue);
    }

    public void RemoveIssue(IssueMatcherHash issueMatcherHash, IssueId issueId)
    {
      lock (myLock)
        foreach (var pair in myIssues.Where(pair => pair.Value.Id == issueId).ToList())
          myIssues.Remove(pair.Key);
    }

    public bool PrefilterSuspicion(Suspicion suspicion, SessionInfo sessionInfo, bool overThreshold) => true;
  }
}
