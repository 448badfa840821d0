/*
 * Exposes active issues as observable dictionary events, a processing state, and a call that
 * reanalyzes them.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Processing
{
    public interface ICodebaseFilterService
    {
        IDictionaryEvents<IssueId, Issue> ActiveIssues { get; }

        IAsyncDataProvider<ProcessingState> State { get; }

        void Reanalyze();
    }
}
