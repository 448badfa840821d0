/*
 * Excludes chosen coverage nodes in two steps. The filter configurator turns the nodes into
 * exclude filters, which the adder stores in settings. A virtual flag then decides whether the
 * nodes are also excluded from current results at once, or only logged as left out of the next
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Progress;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.dotCover.Workspace.Contract.Filtering;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.dotCover.Interactive.Core.Filtering.Actions
{
  /// <summary>
  /// Excludes nodes of the open snapshot: stores exclude filters for them, and drops their data at
  /// once where filters affect the results immediately (else the next coverage run leaves them out).
  /// </summary>
  public class ExcludeNodesAndCreateCoverageFilterRoutine
  {
    private readonly ICoverageFiltersAdder myCoverageFiltersAdder;
    private readonly IManualNodesFilterConfigurator myFilterConfigurator;
    private readonly ILogger myLogger;

    public ExcludeNodesAndCreateCoverageFilterRoutine(Lifetime lifetime, ICoverageFiltersAdder coverageFiltersAdder,
      IManualNodesFilterConfigurator filterConfigurator, IWorkspaceProgressTracker workspaceProgressTracker,
      UITaskExecutor uiTaskExecutor, IThreading threading, ILogger logger)
    {
      myCoverageFiltersAdder = coverageFiltersAdder;
      myFilterConfigurator = filterConfigurator;
      myLogger = logger;
    }

    /// <summary>
    /// False here, so only filters are stored; a subclass that returns true also calls
    /// ExcludeNodes.
    /// </summary>
    protected virtual bool CoverageFiltersAffectResultsImmediately => false;

    public void Execute(IReadOnlyCollection<CoverageNodeId> nodes)
    {
      // Empty input stores nothing and logs nothing.
      if (nodes.Count == 0)
        return;
      // Runs in both branches, before any exclusion of the nodes.
      myCoverageFiltersAdder.AddExcludeFilters(myFilterConfigurator.CreateExcludeFilters(nodes));
      if (CoverageFiltersAffectResultsImmediately)
        myFilterConfigurator.ExcludeNodes(nodes);
      else
        myLogger.Verbose($"{nodes.Count} nodes will be left out of the next coverage run");
    }
  }
}
