using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Processing.Impl.CodebaseFilterService;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// The suppress actions a highlighting offers for its issues: one per check id and message id,
  /// from the suppressor of each issue type.
  /// </summary>
  public class SuppressActionsGenerator
  {
    private readonly IIssueTypeServiceLocator<IIssueTypeSuppressor> mySuppressors;

    public SuppressActionsGenerator(IIssueTypeServiceLocator<IIssueTypeSuppressor> suppressors) => mySuppressors = suppressors;

    public IReadOnlyList<(string CheckId, string MessageId)> GetActions(IEnumerable<Issue> issues)
    {
      var actions = new List<(string, string)>();
      foreach (var group in issues.GroupBy(issue => issue.Type))
        mySuppressors[group.Key].GetIntentions(group.ToList(), (checkId, messageId) => actions.Add((checkId, messageId)));
      return actions.Distinct().ToList();
    }
  }
}
