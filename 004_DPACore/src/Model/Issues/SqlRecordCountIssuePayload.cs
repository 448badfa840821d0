/*
 * Identifies a SQL record count issue by its command text. Payloads are equal when CommandText
 * matches ordinally, and the hash is computed from the same text, keeping equality and hashing
 * consistent.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlRecordCountIssuePayload
    :
      IIssuePayload<SqlRecordCountIssuePayload>,
      IEquatable<SqlRecordCountIssuePayload>
  {
    public SqlRecordCountIssuePayload(string commandText)
    {
      CommandText = commandText;
    }

    public string CommandText { get; }

    #region IIssuePayload

    public bool Equals(SqlRecordCountIssuePayload other)
    {
      return CommandText == other.CommandText;
    }

    public override bool Equals(object obj)
    {
      return obj is SqlRecordCountIssuePayload f && Equals(f);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(CommandText);
    }

    #endregion
  }
}
