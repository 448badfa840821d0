/*
 * Wires each supported IssueType to its per-type components in three scopes. The frontend
 * processing scope gets a tooltip provider and a suppressor for each type. The backend processing
 * scope gets an issue payload, an occurrence payload, a persistence helper and their Dal payload
 * counterparts. The session scope gets one inspection per enabled type. The frontend and backend
 * methods register all ten types every time, while the session method registers only the types the
 * caller lists, so adding an IssueType means extending all three methods.
 */
using System;
using System.Collections.Generic;
using BeatyBit.Armature.Interface;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Session;
using DPA.Core.Session.Impl.Inspections;
using DPA.Core.Session.Impl.Inspections.Asp;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
    public static class IssueTypeScopesRegistrations
    {
        /// <summary>
        /// Registers the same ten issue types as the backend method, pairing each with a tooltip
        /// provider and a suppressor under the given lifetime.
        /// </summary>
        public static void RegisterFrontendProcessingScopeIssueComponents(this ProcessingScope processingScope,
            Lifetime lifetime)
        {
            processingScope.RegisterIssueTypeServices<ClosureAllocationIssueTooltipProvider, ClosureAllocationIssueTypeSuppressor>
                (lifetime, IssueType.AllocationClosure);
            // LOH and top SOH allocations share AllocationIssueTypeSuppressor, while closure
            // allocations use their own suppressor.
            processingScope.RegisterIssueTypeServices<LohAllocationIssueTooltipProvider, AllocationIssueTypeSuppressor>
                (lifetime, IssueType.AllocationLoh);
            processingScope.RegisterIssueTypeServices<TopSohAllocationIssueTooltipProvider, AllocationIssueTypeSuppressor>
                (lifetime, IssueType.AllocationTopSoh);
            processingScope.RegisterIssueTypeServices<SqlCommandCountIssueTooltipProvider, SqlCommandCountIssueTypeSuppressor>
                (lifetime, IssueType.SqlCommandCount);
            processingScope.RegisterIssueTypeServices<SqlRecordCountIssueTooltipProvider, SqlRecordCountIssueTypeSuppressor>
                (lifetime, IssueType.SqlRecordCount);
            processingScope.RegisterIssueTypeServices<SqlConnectionCountIssueTooltipProvider, SqlConnectionCountIssueTypeSuppressor>
                (lifetime, IssueType.SqlConnectionCount);
            processingScope.RegisterIssueTypeServices<SqlCommandDurationIssueTooltipProvider, SqlCommandDurationIssueTypeSuppressor>
                (lifetime, IssueType.SqlCommandDuration);
            processingScope.RegisterIssueTypeServices<AspControllerActionDurationIssueTooltipProvider, AspControllerActionDurationIssueTypeSuppressor>
                (lifetime, IssueType.AspControllerActionDuration);
            processingScope.RegisterIssueTypeServices<AspHandlerDurationIssueTooltipProvider, AspHandlerDurationIssueTypeSuppressor>
                (lifetime, IssueType.AspHandlerDuration);
            processingScope.RegisterIssueTypeServices<AspViewComponentDurationIssueTooltipProvider, AspViewComponentDurationIssueTypeSuppressor>
                (lifetime, IssueType.AspViewComponentDuration);
        }

        /// <summary>
        /// Each call supplies five types for one issue type: the issue payload, the occurrence
        /// payload, the persistence helper, and the Dal issue and occurrence payloads.
        /// </summary>
        public static void RegisterBackendProcessingScopeIssueComponents(this ProcessingScope processingScope,
            Lifetime lifetime)
        {
            // The three allocation types use identical type arguments and differ only in the
            // IssueType they are registered for.
            processingScope
                .RegisterIssueTypeServices
                <AllocationIssuePayload, AllocationOccurrencePayload, AllocationIssuePersistenceHelper, AllocationDalIssuePayload, AllocationDalOccurrencePayload>
                (lifetime, IssueType.AllocationClosure);
            processingScope
                .RegisterIssueTypeServices
                <AllocationIssuePayload, AllocationOccurrencePayload, AllocationIssuePersistenceHelper, AllocationDalIssuePayload, AllocationDalOccurrencePayload>
                (lifetime, IssueType.AllocationLoh);
            processingScope
                .RegisterIssueTypeServices
                <AllocationIssuePayload, AllocationOccurrencePayload, AllocationIssuePersistenceHelper, AllocationDalIssuePayload, AllocationDalOccurrencePayload>
                (lifetime, IssueType.AllocationTopSoh);
            // SqlCommandCount and SqlConnectionCount share the TotalCount occurrence payloads.
            // Their issue payloads differ: command text for one, connection string for the other.
            processingScope
                .RegisterIssueTypeServices
                <SqlCommandTextIssuePayload, TotalCountOccurrencePayload, SqlCommandCountIssuePersistenceHelper, SqlCommandTextDalIssuePayload, TotalCountDalOccurrencePayload>
                (lifetime, IssueType.SqlCommandCount);
            // SqlRecordCount reuses the command-text issue payload from SqlCommandCount but has
            // its own record-count occurrence payload.
            processingScope
                .RegisterIssueTypeServices
                <SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload, SqlRecordCountIssuePersistenceHelper, SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload>
                (lifetime, IssueType.SqlRecordCount);
            processingScope
                .RegisterIssueTypeServices
                <SqlConnectionStringIssuePayload, TotalCountOccurrencePayload, SqlConnectionCountIssuePersistenceHelper, SqlConnectionStringDalIssuePayload, TotalCountDalOccurrencePayload>
                (lifetime, IssueType.SqlConnectionCount);
            processingScope
                .RegisterIssueTypeServices
                <SqlCommandTextIssuePayload, DurationOccurrencePayload, SqlCommandDurationIssuePersistenceHelper, SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload>
                (lifetime, IssueType.SqlCommandDuration);
            // The three ASP duration types use the Empty issue payload, Empty persistence helper
            // and Empty Dal issue payload, paired with duration occurrence payloads.
            processingScope
                .RegisterIssueTypeServices
                <EmptyIssuePayload, DurationOccurrencePayload, EmptyIssuePersistenceHelper, EmptyDalIssuePayload, DurationDalOccurrencePayload>
                (lifetime, IssueType.AspControllerActionDuration);
            processingScope
                .RegisterIssueTypeServices
                <EmptyIssuePayload, DurationOccurrencePayload, EmptyIssuePersistenceHelper, EmptyDalIssuePayload, DurationDalOccurrencePayload>
                (lifetime, IssueType.AspHandlerDuration);
            processingScope
                .RegisterIssueTypeServices
                <EmptyIssuePayload, DurationOccurrencePayload, EmptyIssuePersistenceHelper, EmptyDalIssuePayload, DurationDalOccurrencePayload>
                (lifetime, IssueType.AspViewComponentDuration);
        }

        /// <summary>
        /// Unlike the processing-scope methods, this registers an inspection only for the types in
        /// enabledInspections, in the collection's enumeration order. An empty collection registers
        /// nothing.
        /// </summary>
        public static void RegisterSessionScopeIssueComponents(this SessionScope sessionScope,
            Lifetime lifetime,
            [NotNull] ICollection<IssueType> enabledInspections)
        {
            // Each listed type is dispatched separately. For example, a collection holding
            // SqlCommandCount and AspHandlerDuration registers only SqlCommandCountInspection and
            // AspHandlerDurationInspection.
            foreach (IssueType issueType in enabledInspections)
            {
                switch (issueType)
                {
                    case IssueType.AllocationClosure:
                        sessionScope.RegisterIssueTypeServices<ClosureInspection>(lifetime, issueType);
                        break;
                    case IssueType.AllocationLoh:
                        sessionScope.RegisterIssueTypeServices<LohInspection>(lifetime, issueType);
                        break;
                    case IssueType.AllocationTopSoh:
                        sessionScope.RegisterIssueTypeServices<TopSohInspection>(lifetime, issueType);
                        break;
                    case IssueType.SqlCommandCount:
                        sessionScope.RegisterIssueTypeServices<SqlCommandCountInspection>(lifetime, issueType);
                        break;
                    case IssueType.SqlRecordCount:
                        sessionScope.RegisterIssueTypeServices<SqlRecordCountInspection>(lifetime, issueType);
                        break;
                    case IssueType.SqlConnectionCount:
                        sessionScope.RegisterIssueTypeServices<SqlConnectionCountInspection>(lifetime, issueType);
                        break;
                    case IssueType.SqlCommandDuration:
                        sessionScope.RegisterIssueTypeServices<SqlCommandDurationInspection>(lifetime, issueType);
                        break;
                    case IssueType.AspControllerActionDuration:
                        sessionScope.RegisterIssueTypeServices<AspControllerActionDurationInspection>(lifetime, issueType);
                        break;
                    case IssueType.AspHandlerDuration:
                        sessionScope.RegisterIssueTypeServices<AspHandlerDurationInspection>(lifetime, issueType);
                        break;
                    case IssueType.AspViewComponentDuration:
                        sessionScope.RegisterIssueTypeServices<AspViewComponentDurationInspection>(lifetime, issueType);
                        break;
                    default:
                        // A type missing from these ten cases throws here and stops the loop.
                        // Types enumerated before it stay registered.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
