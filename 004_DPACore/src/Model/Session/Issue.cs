/*
 * Defines issue payloads for a visitor: a payload is handed to a visitor with one overload for
 * each of the four payload kinds, which returns TOut for an argument of type TArgs.
 */
using System.Collections.Concurrent;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Model.Session
{
    public interface IIssuePayload
    {
        int GetHashCode();
        TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args);
    }

    /// <summary>
    /// TOut is covariant and TArgs is contravariant, so one visitor can be used where a base result
    /// type or a derived argument type is expected.
    /// </summary>
    public interface IIssuePayloadVisitor<out TOut, in TArgs>
    {
        TOut Accept(Issues.EmptyIssuePayload payload, TArgs args);
        TOut Accept(Issues.AllocationIssuePayload payload, TArgs args);
        TOut Accept(Issues.SqlCommandTextIssuePayload payload, TArgs args);
        TOut Accept(Issues.SqlConnectionStringIssuePayload payload, TArgs args);
    }
}
