using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using JetBrains.DataFlow;
using JetBrains.Metadata.Debug;
using SequencePoint = DPA.Core.Model.SequencePoint;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// Matches suspicions by their key (type, payload and the stack's innermost user method) with the
  /// issues known in the scope; an issue found again keeps its id and its greatest metric. Frames
  /// get the sequence point of their IL offset from the portable PDB beside their module.
  /// </summary>
  public class SuspicionMatcher : ISuspicionMatcher
  {
    private readonly object myLock = new object();
    private readonly Dictionary<(IssueType, object, string), Issue> myIssues = new Dictionary<(IssueType, object, string), Issue>();
    private readonly ISuspicionCache mySuspicionCache;
    private readonly Dictionary<string, DebugData> myPdbs = new Dictionary<string, DebugData>();
    private readonly Dictionary<(string, int, int, int, int), SequencePoint> mySequencePoints = new Dictionary<(string, int, int, int, int), SequencePoint>();
    private int myLastIssueId;

    public SuspicionMatcher(ISuspicionCache suspicionCache)
    {
      mySuspicionCache = suspicionCache;
    }

    public ISignal<SessionIssue> OnExistingIssue { get; } = new Signal<SessionIssue>(nameof(OnExistingIssue));
    public ISignal<SessionIssue> OnNewIssue { get; } = new Signal<SessionIssue>(nameof(OnNewIssue));

    public void HandleSuspicion(Suspicion baseSuspicion, ISession session)
    {
      var key = GetKey(baseSuspicion);
      var payload = key.Item2;
      var frames = baseSuspicion.RuntimeStackTrace.StackFrames.Where(frame => frame?.Method?.Method != null).Select(frame => new StackFrame(frame.Method.Method, GetSequencePoint(frame))).ToList();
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

    /// <summary>
    /// Keeps a suspicion over its threshold, and one under it that matches a known issue.
    /// </summary>
    public bool PrefilterSuspicion(Suspicion suspicion, SessionInfo sessionInfo, bool overThreshold)
    {
      lock (myLock) return overThreshold || myIssues.ContainsKey(GetKey(suspicion));
    }

    private static (IssueType, object, string) GetKey(Suspicion suspicion) =>
      (suspicion.Type, suspicion.GetType().GetProperty("IssuePayload")?.GetValue(suspicion), suspicion.RuntimeStackTrace.FirstUserFrame?.Method.Method?.ToString());

    /// <summary>
    /// The last visible sequence point at or before the frame's IL offset; equal points share one
    /// instance and id. Null when the module has no portable PDB or the method no point there.
    /// </summary>
    private SequencePoint GetSequencePoint(RuntimeStackFrame frame)
    {
      var modulePath = frame.Method.MetadataModule.Module.Path ?? "";
      lock (myLock)
      {
        if (!myPdbs.TryGetValue(modulePath, out var pdb))
        {
          var pdbPath = Path.ChangeExtension(modulePath, ".pdb");
          try { pdb = File.Exists(pdbPath) ? DebugData.ReadPortablePdb(File.ReadAllBytes(pdbPath)) : null; }
          catch (System.BadImageFormatException) { pdb = null; }
          myPdbs[modulePath] = pdb;
        }
        var point = pdb?.TryGetMethod(frame.Method.MetadataToken)?.SequencePoints.LastOrDefault(p => !p.IsHidden && p.IlOffset <= frame.IlOffset);
        if (point == null) return null;
        var key = (point.Document.URL, point.StartLine, point.StartColumn, point.EndLine, point.EndColumn);
        if (!mySequencePoints.TryGetValue(key, out var sequencePoint))
          mySequencePoints[key] = sequencePoint = new SequencePoint(new SequencePointId(mySequencePoints.Count + 1), new Document(DocumentId.Empty, point.Document.URL),
            point.StartLine, point.StartColumn, point.EndLine, point.EndColumn);
        return sequencePoint;
      }
    }
  }
}
