/*
 * Binds the solution coverage workspace once, loads its cumulative snapshot from the solution's
 * data folder and saves the snapshot on every change. The tracker follows that workspace: it
 * subscribes to BoundToWorkspace and also tries any workspace already bound, so construction order
 * does not matter. It keeps CoverageInfoExists in step with the snapshot's statement count, and it
 * answers whether a test is covered by searching the statements' test ids. A shared exclusive
 * scheduler serializes cumulative snapshot tasks, and the analyzable-elements provider keeps only
 * elements of kind Test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.SolutionCoverage
{
  /// <summary>
  /// Binds the solution coverage workspace on the first request. Its snapshot starts from the
  /// coverage data kept in the solution's data folder and is written back there on every change.
  /// </summary>
  [SolutionComponent]
  internal class SolutionCoverageWorkspaceController : ISolutionCoverageWorkspaceController
  {
    /// <summary>
    /// Saved in the folder that ISolutionCoverageDataLocationProvider returns.
    /// </summary>
    private const string CumulativeSnapshotFileName = "Cumulative.dcvr";
    private readonly Lifetime myLifetime;
    private readonly ISolution mySolution;
    private readonly ISolutionCoverageDataLocationProvider myDataLocationProvider;
    /// <summary>
    /// Guards only the check and set of myWorkspace, so concurrent binds create at most one
    /// workspace.
    /// </summary>
    private readonly object myLock = new object();
    /// <summary>
    /// Null until the first bind. TryExecuteWithWorkspace reads it without the lock.
    /// </summary>
    private IWorkspace myWorkspace;

    public SolutionCoverageWorkspaceController(Lifetime lifetime, ISolution solution, ISolutionCoverageDataLocationProvider dataLocationProvider)
    {
      myLifetime = lifetime;
      mySolution = solution;
      myDataLocationProvider = dataLocationProvider;
    }

    public ISignal<IWorkspace> BoundToWorkspace { get; } = new Signal<IWorkspace>(nameof(SolutionCoverageWorkspaceController) + "." + nameof(BoundToWorkspace));

    public Task BindToWorkspaceAsync(IWorkspaceFactory workspaceFactory)
    {
      CoverageWorkspace workspace;
      lock (myLock)
      {
        // Later calls return a completed task at once, and the factory they pass is not used.
        if (myWorkspace != null)
          return Task.CompletedTask;
        workspace = workspaceFactory.CreateWorkspace(myLifetime, new WorkspaceContext(SolutionCoverageWorkspaceEx.SolutionCoverageWorkspaceKind, mySolution.Name), mySolution);
        myWorkspace = workspace;
      }

      // The directory is read at bind time, e.g. <data folder>/Cumulative.dcvr.
      var file = Path.Combine(myDataLocationProvider.GetDirectory().FullPath, CumulativeSnapshotFileName);
      // With no file, the snapshot starts empty; an existing file is loaded.
      var snapshot = File.Exists(file) ? CoverageSnapshot.Load(file) : new CoverageSnapshot();
      // Every change rewrites the whole file. The handler is detached when the workspace lifetime
      // ends.
      snapshot.Changed.Advise(workspace.Lifetime, _ =>
      {
        // Creates the folder in case it does not exist yet; nothing happens if it already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        snapshot.Save(file);
      });
      workspace.OpenSnapshot(snapshot);
      // Fires only after the snapshot is opened and its save handler is attached.
      BoundToWorkspace.Fire(workspace);
      // All the work is synchronous, so the returned task is already complete.
      return Task.CompletedTask;
    }

    public bool TryExecuteWithWorkspace(Action<IWorkspace> action)
    {
      // A local copy, so the checks and the call use the same instance.
      var workspace = myWorkspace;
      // Returns false, without running the action, when no workspace was bound or its lifetime has
      // ended.
      if (workspace == null || workspace.Lifetime.IsNotAlive)
        return false;
      action(workspace);
      return true;
    }
  }

  [SolutionComponent]
  internal class SolutionCoverageThreading : ISolutionCoverageThreading
  {
    /// <summary>
    /// One pair per component, so all callers share one exclusive scheduler that runs its tasks one
    /// at a time.
    /// </summary>
    public TaskScheduler CumulativeSnapshotTasksScheduler { get; } = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler;
  }

  /// <summary>
  /// Coverage info exists once the solution's cumulative snapshot holds statements; a session is
  /// covered when each of its tests appears among the tests covering them.
  /// </summary>
  [SolutionComponent]
  internal class SolutionCoverageMissingCoverageInfoTracker : ISolutionCoverageMissingCoverageInfoTracker
  {
    private readonly ISolutionCoverageWorkspaceController myWorkspaceController;

    public SolutionCoverageMissingCoverageInfoTracker(Lifetime lifetime, ISolutionCoverageWorkspaceController workspaceController)
    {
      myWorkspaceController = workspaceController;
      // Subscribing first and then trying the current workspace covers a workspace bound both
      // before and after this tracker is built.
      workspaceController.BoundToWorkspace.Advise(lifetime, workspace => Track(workspace));
      workspaceController.TryExecuteWithWorkspace(Track);
    }

    /// <summary>
    /// Stays false until Track finds a snapshot.
    /// </summary>
    public IProperty<bool> CoverageInfoExists { get; } = new Property<bool>(nameof(SolutionCoverageMissingCoverageInfoTracker) + "." + nameof(CoverageInfoExists), false);

    private void Track(IWorkspace workspace)
    {
      // Returns without subscribing when no snapshot is open, and CoverageInfoExists keeps its
      // value.
      var snapshot = workspace.SnapshotContainer.Value?.GetComponent<CoverageSnapshot>();
      if (snapshot == null)
        return;
      // Set now and again after each change. An empty snapshot, with 0 statements, gives false.
      CoverageInfoExists.SetValue(snapshot.TotalStatements > 0);
      snapshot.Changed.Advise(workspace.Lifetime, _ => CoverageInfoExists.SetValue(snapshot.TotalStatements > 0));
    }

    /// <summary>
    /// Only elements of kind Test are checked, and All gives true for a session with no tests.
    /// </summary>
    public bool IsSessionCovered(IUnitTestSession session) => session.Elements.Where(e => e.IsOfKind(UnitTestElementKind.Test)).All(IsCovered);

    /// <summary>
    /// False when no workspace is bound or the container holds no snapshot. Otherwise true if any
    /// statement lists the element's id string among its tests; "== true" turns a null result into
    /// false.
    /// </summary>
    public bool IsCovered(IUnitTestElement element)
    {
      var covered = false;
      myWorkspaceController.TryExecuteWithWorkspace(workspace =>
        covered = workspace.SnapshotContainer.Value?.GetComponent<CoverageSnapshot>().Statements.Any(s => s.Tests.Contains(element.Id.ToString())) == true);
      return covered;
    }
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.SolutionCoverage
{
  using System.Collections.Generic;
  using JetBrains.ReSharper.UnitTestFramework.Elements;

  /// <summary>
  /// Coverage is analyzed for the tests themselves, not for the elements that group them.
  /// </summary>
  [SolutionComponent]
  internal class SolutionCoverageAnalyzableElementsProvider : ISolutionCoverageAnalyzableElementsProvider
  {
    /// <summary>
    /// Lazy filter: only elements of kind Test pass, and it runs when the result is enumerated.
    /// </summary>
    public IEnumerable<IUnitTestElement> GetAnalyzableElements(IEnumerable<IUnitTestElement> elements) =>
      elements.Where(element => element.IsOfKind(UnitTestElementKind.Test));
  }
}
