/*
 * Builds collector parameters from the debugging and attach flags, returning the active
 * inspections through an out parameter, and derives child-session parameters from a parent's.
 */
using System.Collections.Generic;
using DPA.Core.Model;

namespace DPA.Core.Processing
{
    public interface ICollectorParametersService
    {
        CollectorParameters GetCollectorParameters(bool underDebugging, bool isAttach, out
            ICollection<IssueType> activeInspections);

        CollectorParameters GetChildSessionCollectorParameters(CollectorParameters collectorParameters);
    }
}
