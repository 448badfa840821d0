using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// The issues over threshold of the processing scope that the code base leaves: all of them, as they
  /// come and go; reanalyzing takes them all again.
  /// </summary>
  public class CodebaseFilter : ICodebaseFilterService
  {
    private readonly IActualIssuesOverThreshold myActualIssues;

    public CodebaseFilter(Lifetime lifetime, IActualIssuesOverThreshold actualIssues)
    {
      myActualIssues = actualIssues;
      ActiveIssues = new DictionaryEvents<IssueId, Issue>(lifetime, "CodebaseFilterService");
      State = actualIssues.State;
      actualIssues.ActualIssues.AddRemove.Advise(lifetime, args =>
      {
        if (args.IsAdding) ActiveIssues[args.Value.Key] = args.Value.Value;
        else ActiveIssues.Remove(args.Value.Key);
      });
    }

    public IDictionaryEvents<IssueId, Issue> ActiveIssues { get; }

    public IAsyncDataProvider<ProcessingState> State { get; }

    public void Reanalyze()
    {
      ActiveIssues.Clear();
      ActiveIssues.AddRange(myActualIssues.ActualIssues);
    }
  }
}
