/*
 * Identifies a SQL command count issue by its command text. Two payloads are equal exactly when
 * their CommandText strings match ordinally, and the hash is computed from that same text, so
 * equal payloads hash alike and group as one issue.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlCommandCountIssuePayload
    :
      IIssuePayload<SqlCommandCountIssuePayload>,
      IEquatable<SqlCommandCountIssuePayload>
  {
    public SqlCommandCountIssuePayload(string commandText)
    {
      CommandText = commandText;
    }

    public string CommandText { get; }

    #region IIssuePayload

    public bool Equals(SqlCommandCountIssuePayload other)
    {
      return CommandText == other.CommandText;
    }

    public override bool Equals(object obj)
    {
      return obj is SqlCommandCountIssuePayload f && Equals(f);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(CommandText);
    }

    #endregion
  }
}
