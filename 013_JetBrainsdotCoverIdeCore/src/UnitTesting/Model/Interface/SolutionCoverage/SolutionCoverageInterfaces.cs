using System;
using System.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage
{
  public class SolutionCoverageBrowserActivationArgs
  {
    public SolutionCoverageBrowserActivationArgs(bool shouldFocus) { ShouldFocus = shouldFocus; }
    public bool ShouldFocus { get; }
  }

  public interface ISolutionCoverageBrowserActivator
  {
    ISignal<SolutionCoverageBrowserActivationArgs> ActivationRequested { get; }
    void ActivateOnUnitTestLaunchStarted(IUnitTestLaunch launch, bool shouldFocus);
  }

  public interface ISolutionCoverageMissingCoverageInfoTracker
  {
    /// <summary>The solution coverage workspace holds coverage data.</summary>
    IProperty<bool> CoverageInfoExists { get; }
    /// <summary>Every test of the session has covered something.</summary>
    bool IsSessionCovered(IUnitTestSession session);
    bool IsCovered(JetBrains.ReSharper.UnitTestFramework.Elements.IUnitTestElement element);
  }

  public interface ISolutionCoverageDataLocationProvider
  {
    FileSystemPath GetDirectory();
  }

  public class CoverageStartArgs
  {
    public CoverageStartArgs(bool isContinuousTesting) { IsContinuousTesting = isContinuousTesting; }
    public bool IsContinuousTesting { get; }
  }

  public interface ISolutionCoverageEvents
  {
    ISignal<CoverageStartArgs> CoverageStarted { get; }
  }

  /// <summary>
  /// Owns the solution's coverage workspace, whose snapshot accumulates the coverage of every
  /// coverage launch.
  /// </summary>
  public interface ISolutionCoverageWorkspaceController
  {
    ISignal<IWorkspace> BoundToWorkspace { get; }
    Task BindToWorkspaceAsync(IWorkspaceFactory workspaceFactory);
    /// <summary>Runs the action with the workspace; false when none is bound.</summary>
    bool TryExecuteWithWorkspace(Action<IWorkspace> action);
  }

  public interface ISolutionCoverageThreading
  {
    /// <summary>Runs updates of the cumulative snapshot one at a time.</summary>
    TaskScheduler CumulativeSnapshotTasksScheduler { get; }
  }

  public static class SolutionCoverageWorkspaceEx
  {
    public const string SolutionCoverageWorkspaceKind = "SolutionCoverage";

    public static bool IsSolutionCoverageWorkspace(this IWorkspaceContext context) => context.Kind == SolutionCoverageWorkspaceKind;
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage
{
  using System.Collections.Generic;
  using JetBrains.ReSharper.UnitTestFramework.Elements;

  /// <summary>
  /// The tests whose coverage can be analyzed.
  /// </summary>
  public interface ISolutionCoverageAnalyzableElementsProvider
  {
    IEnumerable<IUnitTestElement> GetAnalyzableElements(IEnumerable<IUnitTestElement> elements);
  }
}
