/*
 * Maps each issue type to a service of type T and also exposes the whole set of services.
 */
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Assembler
{
    public interface IIssueTypeServiceLocator<T>
    {
        T this[IssueType issueType] { get; }

        ICollection<T> AllServices { get; }
    }
}
