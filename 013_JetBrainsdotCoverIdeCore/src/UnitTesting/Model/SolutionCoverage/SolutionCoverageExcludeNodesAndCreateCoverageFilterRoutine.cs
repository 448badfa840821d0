/*
 * Adapts the base exclude-nodes-and-create-filter routine to solution coverage. Every service
 * except the workspace context is passed straight to the base constructor. The one change is the
 * answer to whether coverage filters affect results immediately: it is true whenever the current
 * workspace is a solution coverage workspace, and otherwise it is whatever the base reports.
 */
using JetBrains.Annotations;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Progress;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Filtering.Actions;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.Filtering;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.SolutionCoverage
{
  [SnapshotClientModelComponent]
  internal class SolutionCoverageExcludeNodesAndCreateCoverageFilterRoutine : ExcludeNodesAndCreateCoverageFilterRoutine
  {
    /// <summary>
    /// Read only by the override below.
    /// </summary>
    [NotNull] private readonly IWorkspaceContext myWorkspaceContext;

    public SolutionCoverageExcludeNodesAndCreateCoverageFilterRoutine(
      Lifetime lifetime,
      [NotNull] ICoverageFiltersAdder coverageFiltersAdder,
      [NotNull] IWorkspaceContext workspaceContext,
      [NotNull] IManualNodesFilterConfigurator filterConfigurator,
      [NotNull] IWorkspaceProgressTracker workspaceProgressTracker,
      [NotNull] UITaskExecutor uiTaskExecutor,
      [NotNull] IThreading threading,
      [NotNull] ILogger logger)
      : base(lifetime, coverageFiltersAdder, filterConfigurator, workspaceProgressTracker, uiTaskExecutor, threading, logger)
    {
      myWorkspaceContext = workspaceContext;
    }

    /// <summary>
    /// Example: in a solution coverage workspace this is true without asking the base; in any other
    /// workspace the base value is returned.
    /// </summary>
    protected override bool CoverageFiltersAffectResultsImmediately => myWorkspaceContext.IsSolutionCoverageWorkspace() || base.CoverageFiltersAffectResultsImmediately;
  }
}
