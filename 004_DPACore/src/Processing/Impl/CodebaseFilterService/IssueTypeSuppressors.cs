/*
 * Decides whether a SuppressMessage attribute's parameters suppress an issue, and lists the
 * suppressions that could be offered for a set of issues. Both go through the check id built from
 * the issue type's number and the message id read from the issue's payload by a visitor. The
 * subclasses add nothing of their own and take the issue type from whoever constructs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// Suppression of one issue type by a SuppressMessage attribute: its check id is "DPA" and the
  /// issue type's number; a MessageId, when given, limits it to the issues whose payload it names
  /// (the allocated type, the command text, the connection string).
  /// </summary>
  public class IssueTypeSuppressor : IIssueTypeSuppressor
  {
    public const string CheckIdKey = "CheckId";
    public const string MessageIdKey = "MessageId";

    public IssueTypeSuppressor(IssueType issueType) => CheckId = GetCheckId(issueType);

    public string CheckId { get; }

    /// <summary>
    /// D4 pads the number to four digits, so a type whose number is 12 gives "DPA0012".
    /// </summary>
    public static string GetCheckId(IssueType issueType) => $"DPA{(int) issueType:D4}";

    public static string GetMessageId(Issue issue) => issue.Payload?.Accept(MessageIdVisitor.Instance, 0) ?? "";

    public bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters)
    {
      var values = parameters.ToLookup(pair => pair.Key, pair => pair.Value);
      // Only the text before the first colon counts, and it is trimmed, so "DPA0012: some title"
      // matches DPA0012. Without a matching CheckId the issue is never suppressed, whatever the
      // MessageId says.
      if (!values[CheckIdKey].Any(checkId => checkId != null && checkId.Split(':')[0].Trim() == GetCheckId(issue.Type))) return false;
      var messageIds = values[MessageIdKey].Where(messageId => !string.IsNullOrEmpty(messageId)).ToList();
      // Empty MessageIds are dropped. With none left the whole type is suppressed; otherwise one
      // must equal the issue's message id exactly, case included, so an issue whose message id is
      // "" stays unsuppressed.
      return messageIds.Count == 0 || messageIds.Contains(GetMessageId(issue));
    }

    public void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention)
    {
      // Makes one callback per matching issue, so two issues with the same message id report the
      // same pair twice.
      foreach (var issue in issues.Where(issue => GetCheckId(issue.Type) == CheckId))
        onIntention(CheckId, GetMessageId(issue));
    }

    /// <summary>
    /// The empty payload yields "", as a null payload does in GetMessageId. Such issues can only be
    /// suppressed by a CheckId given without any MessageId.
    /// </summary>
    private sealed class MessageIdVisitor : IIssuePayloadVisitor<string, int>
    {
      public static readonly MessageIdVisitor Instance = new MessageIdVisitor();
      public string Accept(EmptyIssuePayload payload, int args) => "";
      public string Accept(AllocationIssuePayload payload, int args) => payload.TypeName;
      public string Accept(SqlCommandTextIssuePayload payload, int args) => payload.CommandText;
      public string Accept(SqlConnectionStringIssuePayload payload, int args) => payload.ConnectionString;
    }
  }

  public class ClosureAllocationIssueTypeSuppressor : IssueTypeSuppressor { public ClosureAllocationIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class AllocationIssueTypeSuppressor : IssueTypeSuppressor { public AllocationIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class SqlCommandCountIssueTypeSuppressor : IssueTypeSuppressor { public SqlCommandCountIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class SqlRecordCountIssueTypeSuppressor : IssueTypeSuppressor { public SqlRecordCountIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class SqlConnectionCountIssueTypeSuppressor : IssueTypeSuppressor { public SqlConnectionCountIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class SqlCommandDurationIssueTypeSuppressor : IssueTypeSuppressor { public SqlCommandDurationIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class AspControllerActionDurationIssueTypeSuppressor : IssueTypeSuppressor { public AspControllerActionDurationIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class AspHandlerDurationIssueTypeSuppressor : IssueTypeSuppressor { public AspHandlerDurationIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
  public class AspViewComponentDurationIssueTypeSuppressor : IssueTypeSuppressor { public AspViewComponentDurationIssueTypeSuppressor(IssueType issueType) : base(issueType) { } }
}
