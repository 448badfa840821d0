/*
 * Identifies a SQL command duration issue by its command text alone. Equality is an ordinal string
 * comparison of CommandText, and the hash comes from the same string, so all durations of one
 * command text map to a single issue.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlCommandDurationIssuePayload
    :
      IIssuePayload<SqlCommandDurationIssuePayload>,
      IEquatable<SqlCommandDurationIssuePayload>
  {
    public SqlCommandDurationIssuePayload(string commandText)
    {
      CommandText = commandText;
    }

    public string CommandText { get; }

    #region IIssuePayload

    public bool Equals(SqlCommandDurationIssuePayload other)
    {
      return CommandText == other.CommandText;
    }

    public override bool Equals(object obj)
    {
      return obj is SqlCommandDurationIssuePayload f && Equals(f);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(CommandText);
    }

    #endregion
  }
}
