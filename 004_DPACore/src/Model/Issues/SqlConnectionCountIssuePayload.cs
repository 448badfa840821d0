/*
 * Identifies a SQL connection count issue by its connection string. The constructor argument is
 * stored as ConnectionString, and equality and hashing both use that string ordinally.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlConnectionCountIssuePayload
    :
      IIssuePayload<SqlConnectionCountIssuePayload>,
      IEquatable<SqlConnectionCountIssuePayload>
  {
    public SqlConnectionCountIssuePayload(string commandString)
    {
      ConnectionString = commandString;
    }

    public string ConnectionString { get; }

    #region IIssuePayload

    public bool Equals(SqlConnectionCountIssuePayload other)
    {
      return ConnectionString == other.ConnectionString;
    }

    public override bool Equals(object obj)
    {
      return obj is SqlConnectionCountIssuePayload f && Equals(f);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(ConnectionString);
    }

    #endregion
  }
}
