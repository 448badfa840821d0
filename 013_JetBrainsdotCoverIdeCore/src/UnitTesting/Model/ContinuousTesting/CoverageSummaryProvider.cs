/*
 * Publishes a coverage summary (percent, covered and total statements) for the current snapshot of
 * the solution coverage workspace while Enable is true. Turning Enable on subscribes to workspace
 * binding. Each workspace's snapshot container is followed, and every structure or details change
 * starts a fresh asynchronous Update that reads the root details and writes CoverageSummary. A
 * SequentialLifetimes object makes each new update terminate the previous one's lifetime, so a
 * stale, slower query cannot overwrite a newer result. The summary is set to null when the
 * workspace ends or its container is null.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Core.ComponentContainers;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.CoverageAnalysis;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Threading;
using JetBrains.Util.Threading.Tasks;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class CoverageSummaryProvider : IHideImplementation<DefaultCoverageSummaryProvider>, ICoverageSummaryProvider
  {
    public CoverageSummaryProvider(
      Lifetime lifetime,
      [NotNull] ISolutionCoverageWorkspaceController workspaceController,
      [NotNull] IThreading threading)
    {
      myThreading = threading.NotNull(nameof(threading));

      Enable = new Property<bool>($"{nameof(CoverageSummaryProvider)}.Enable");
      CoverageSummary = new Property<CoverageSummary>($"{nameof(CoverageSummaryProvider)}.CoverageSummary");

      // workspace could be changed even if Enable==False
      Enable.WhenTrue(lifetime, enableLifetime =>
      {
        workspaceController.BoundToWorkspace.Advise(enableLifetime, workspace => OnWorkspaceChanged(enableLifetime, workspace));
        // Also handles the workspace that is already bound when Enable turns true, if there is
        // one.
        workspaceController.TryExecuteWithWorkspace(workspace => OnWorkspaceChanged(enableLifetime, workspace));
      });
    }

    public IProperty<bool> Enable { get; }
    public IProperty<CoverageSummary> CoverageSummary { get; }

    private void OnWorkspaceChanged(Lifetime enableLifetime, IWorkspace workspace)
    {
      // A null workspace is treated like a null snapshot container, which clears the summary.
      if (workspace == null)
      {
        OnCoverageSnapshotContainerChanged(enableLifetime, null);
        return;
      }

      // This handler is tied to the workspace lifetime, not to Enable, so the summary is cleared
      // when the workspace ends even after Enable has gone false.
      workspace.Lifetime.OnTermination(() => CoverageSummary.SetValue(null));
      // The subscriptions end as soon as either Enable turns false or the workspace terminates.
      var wkspLifetime = enableLifetime.Intersect(workspace.Lifetime);
      workspace.SnapshotContainer.ForEachValue(wkspLifetime, OnCoverageSnapshotContainerChanged);
    }

    private void OnCoverageSnapshotContainerChanged(Lifetime lifetime, IReadOnlySimpleContainer coverageSnapshotContainer)
    {
      if (coverageSnapshotContainer == null)
      {
        CoverageSummary.SetValue(null);
        return;
      }

      // Each Next() ends the lifetime handed out before it. For example, if details change twice
      // in quick succession, the first Update sees its lifetime dead after its awaits and returns
      // without publishing.
      var seqLifetime = new SequentialLifetimes(lifetime);
      var structureProvider = coverageSnapshotContainer.GetComponent<ICoverageTreeStructureProvider>();
      var detailsProvider = coverageSnapshotContainer.GetComponent<ICoverageDetailsProvider>();

      // The initial update starts on the current thread; the later ones are started in the
      // background.
      TaskEx.NoAwait(Update(seqLifetime.Next(), detailsProvider));

      structureProvider.StructureChanged.Advise(lifetime, _ =>
      {
        var innerLifetime = seqLifetime.Next();
        TaskEx.NoAwait(ShellLifetimes.StartBackgroundAsync(innerLifetime, () => Update(innerLifetime, detailsProvider)));
      });
      detailsProvider.DetailsChanged.Advise(lifetime, _ =>
      {
        var innerLifetime = seqLifetime.Next();
        TaskEx.NoAwait(ShellLifetimes.StartBackgroundAsync(innerLifetime, () => Update(innerLifetime, detailsProvider)));
      });
    }

    /// <summary>
    /// Lifetime is checked before the query and again after both awaits, because a newer change may
    /// have terminated it while waiting.
    /// </summary>
    private async Task Update(Lifetime lifetime, ICoverageDetailsProvider detailsProvider)
    {
      if (lifetime.IsNotAlive)
        return;
      var details = await detailsProvider.GetRootDetails();
      await myThreading.Tasks.YieldToIfNeeded(lifetime);
      if (lifetime.IsNotAlive)
        return;
      CoverageSummary.SetValue(new CoverageSummary(details.CoveragePercent, details.CoveredStatements, details.TotalStatements));
    }

    private readonly IThreading myThreading;
  }
}
