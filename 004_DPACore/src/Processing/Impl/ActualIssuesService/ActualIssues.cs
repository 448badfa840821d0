using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  /// <summary>
  /// The actual issues by id: an issue matched again replaces the one of its id; the issues of a
  /// finished session stay until outdated.
  /// </summary>
  public class Merger : IMerger
  {
    public Merger(Lifetime lifetime)
    {
      ActualIssues = new DictionaryEvents<IssueId, Issue>(lifetime, "ActualIssues");
    }

    public IDictionaryEvents<IssueId, Issue> ActualIssues { get; }

    public void AddIssue(SessionIssue matchedIssue)
    {
      lock (ActualIssues) ActualIssues[matchedIssue.Issue.Id] = matchedIssue.Issue;
    }

    public void OnSessionFinished(SessionId sessionId) { }

    public void AddArchivedIssue(SessionIssue matchedIssue)
    {
      lock (ActualIssues)
        if (!ActualIssues.ContainsKey(matchedIssue.Issue.Id))
          ActualIssues.Add(matchedIssue.Issue.Id, matchedIssue.Issue);
    }

    public void OutdateIssue(IssueId issueId)
    {
      lock (ActualIssues) ActualIssues.Remove(issueId);
    }
  }

  /// <summary>
  /// The ids and types of the issues found in the scope's sessions; removing one outdates it.
  /// </summary>
  public class IssuesArchive : IIssuesArchive
  {
    private readonly ConcurrentDictionary<IssueId, IssueType> myIssues = new ConcurrentDictionary<IssueId, IssueType>();

    public ISignal<IssueId> OnIssueOutdated { get; } = new Signal<IssueId>(nameof(OnIssueOutdated));

    public void AddIssue(SessionIssue matchedIssue) => myIssues[matchedIssue.Issue.Id] = matchedIssue.Issue.Type;

    public void RemoveIssue(IssueId issueId)
    {
      if (myIssues.TryRemove(issueId, out _)) OnIssueOutdated.Fire(issueId);
    }

    public IEnumerable<KeyValuePair<IssueId, IssueType>> EnumerateArchive(CancellationToken cancellationToken)
    {
      foreach (var pair in myIssues)
      {
        cancellationToken.ThrowIfCancellationRequested();
        yield return pair;
      }
    }
  }
}
