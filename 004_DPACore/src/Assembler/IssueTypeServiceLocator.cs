/*
 * Maps IssueType values to services through an array indexed by the enum's integer value. The
 * locator copies its dictionary into such a vector once at construction, and lookups then index
 * the array directly.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections;
using JetBrains.Util;

namespace DPA.Core.Assembler
{
    public class IssueTypeServiceLocator<T> : IIssueTypeServiceLocator<T>
    {
        private readonly IssueTypeVector<T> myServices;

        public IssueTypeServiceLocator(IDictionary<IssueType, T> services)
        {
            myServices = new IssueTypeVector<T>();
            foreach ((IssueType issueType, T value) in services)
            {
                myServices[issueType] = value;
            }
        }

        public T this[IssueType issueType] => myServices[issueType];

        public ICollection<T> AllServices => myServices.AllEntries;
    }

    public readonly struct IssueTypeVector<T>
    {
        private readonly T[] myEntries;

        public IssueTypeVector()
        {
            myEntries = new T[IssueTypeEx.MaxIssueTypeValue + 1];
        }

        public ref T this[IssueType issueType] => ref myEntries[(int)issueType];

        /// <summary>
        /// Slots that were never assigned keep their default value and are dropped when null, so
        /// only services that were set are listed.
        /// </summary>
        public ICollection<T> AllEntries => myEntries.WhereNotNull();
    }
}
