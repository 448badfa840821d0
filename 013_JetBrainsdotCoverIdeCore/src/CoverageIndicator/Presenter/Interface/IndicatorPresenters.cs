/*
 * Describes what a coverage status indicator shows: continuous testing results, build state and a
 * coverage summary, each exposed by a provider interface as observable properties. RunResult
 * condenses a run into a TimelineRunResult, and Timeline packs successive outcomes into one uint.
 * DefaultSolutionBuilderMaintainer feeds the build part: it watches the solution builder's running
 * request and records the failed project count when a build ends.
 */
using System.Linq;
using System.Threading.Tasks;
using JetBrains.DataFlow;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface
{
  /// <summary>
  /// The values run from 0 to 3, so each fits in the two bits that Timeline gives a run.
  /// </summary>
  public enum TimelineRunResult
  {
    None,
    Success,
    FailedBuild,
    FailedTests
  }

  /// <summary>
  /// The outcome of a continuous testing run.
  /// </summary>
  public sealed class RunResult
  {
    public static readonly RunResult Empty = new RunResult(false, 0, 0);

    public RunResult(bool buildFailed, int failedTests, int passedTests)
    {
      BuildFailed = buildFailed;
      FailedTests = failedTests;
      PassedTests = passedTests;
    }

    public bool BuildFailed { get; }
    public int FailedTests { get; }
    public int PassedTests { get; }

    /// <summary>
    /// Precedence goes to a build failure, then to failed tests, then to passed tests. For example,
    /// (false, 2, 5) gives FailedTests, and Empty gives None.
    /// </summary>
    public TimelineRunResult ToTimelineRunResult() =>
      BuildFailed ? TimelineRunResult.FailedBuild : FailedTests > 0 ? TimelineRunResult.FailedTests : PassedTests > 0 ? TimelineRunResult.Success : TimelineRunResult.None;
  }

  public sealed class FailedTestsState
  {
    public static readonly FailedTestsState Empty = new FailedTestsState(0);
    public FailedTestsState(int failedTests) { FailedTests = failedTests; }
    public int FailedTests { get; }
  }

  /// <summary>
  /// The state of continuous testing that the status bar shows.
  /// </summary>
  public interface IContinuousTestingMaintainer
  {
    IProperty<bool> Enable { get; }
    IProperty<FailedTestsState> TestsState { get; }
    IProperty<RunResult> LastRun { get; }
    IProperty<int> AffectedTests { get; }
    IProperty<bool> IsTestsRunning { get; }
    bool NavigateToNextFailedTest();
    Task OpenContinuousTestingSession();
  }

  public sealed class BuildState
  {
    public BuildState(int navigatableErrorCount) { NavigatableErrorCount = navigatableErrorCount; }
    public int NavigatableErrorCount { get; }
  }

  /// <summary>
  /// The state of the solution's builds that the status bar shows.
  /// </summary>
  public interface ISolutionBuilderMaintainer
  {
    IProperty<bool> Enable { get; }
    IProperty<bool> IsRunning { get; }
    IProperty<BuildState> State { get; }
    bool NavigateToNextBuildError();
  }

  public sealed class CoverageSummary
  {
    public CoverageSummary(int coveragePercent, int coveredStatements, int totalStatements)
    {
      CoveragePercent = coveragePercent;
      CoveredStatements = coveredStatements;
      TotalStatements = totalStatements;
    }

    public int CoveragePercent { get; }
    public int CoveredStatements { get; }
    public int TotalStatements { get; }
  }

  public interface ICoverageSummaryProvider
  {
    IProperty<bool> Enable { get; }
    IProperty<CoverageSummary> CoverageSummary { get; }
  }
}

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter
{
  using JetBrains.DataFlow;
  using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
  using JetBrains.Lifetimes;
  using JetBrains.ProjectModel;
  using JetBrains.ProjectModel.Features.SolutionBuilders;

  /// <summary>
  /// The outcomes of the last sixteen runs, two bits a run, the latest in the lowest bits.
  /// </summary>
  public class Timeline
  {
    private uint myData;

    /// <summary>
    /// Shifts the earlier runs up two bits and ORs the new result into the lowest two. After
    /// Success and then FailedBuild the value is (1 &lt;&lt; 2) | 2 = 6, and the top two bits
    /// shifted out each time hold the oldest run.
    /// </summary>
    public void Add(TimelineRunResult result) => myData = (myData << 2) | (uint) result;

    public static explicit operator uint(Timeline timeline) => timeline.myData;
  }

  /// <summary>
  /// Follows the solution's builds: running while a build runs, with the count of projects the
  /// last build failed.
  /// </summary>
  [SolutionComponent]
  internal class DefaultSolutionBuilderMaintainer : ISolutionBuilderMaintainer
  {
    public DefaultSolutionBuilderMaintainer(Lifetime lifetime, ISolutionBuilder solutionBuilder)
    {
      // The properties are created by their initializers before this body runs, so the handler can
      // set them from the first change on.
      solutionBuilder.RunningRequest.Change.Advise(lifetime, args =>
      {
        // A non-null new request means a build is running. When a request goes from non-null to
        // null, the finished request in Old still holds its projects, and those that did not
        // succeed are counted.
        IsRunning.SetValue(args.New != null);
        if (args.New == null && args.Old != null)
          State.SetValue(new BuildState(args.Old.Projects.Count(p => !p.Succeeded)));
      });
    }

    public IProperty<bool> Enable { get; } = new Property<bool>(nameof(DefaultSolutionBuilderMaintainer) + "." + nameof(Enable), false);
    public IProperty<bool> IsRunning { get; } = new Property<bool>(nameof(DefaultSolutionBuilderMaintainer) + "." + nameof(IsRunning), false);
    /// <summary>
    /// State stays null until the first build ends.
    /// </summary>
    public IProperty<BuildState> State { get; } = new Property<BuildState>(nameof(DefaultSolutionBuilderMaintainer) + "." + nameof(State), null);
    /// <summary>
    /// Always returns false, reporting that no navigation took place.
    /// </summary>
    public bool NavigateToNextBuildError() => false;
  }
}
