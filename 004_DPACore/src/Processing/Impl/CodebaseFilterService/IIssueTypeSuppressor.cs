/*
 * Tells whether message-id filter parameters suppress an issue, and reports pairs of intention
 * strings for a set of issues through a callback.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  public interface IIssueTypeSuppressor {
    bool IsSuppressedByMessageIdFilter(Issue issue, IEnumerable<KeyValuePair<string, string>> parameters);

    void GetIntentions(ICollection<Issue> issues, Action<string, string> onIntention);
  }
}
