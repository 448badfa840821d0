/*
 * Pairs each statement's range status with coverage details of a type the caller chooses. For
 * unit-test details it offers checks over a set of statements and a count of the covering tests
 * that passed. StatementCoverageInfoEx and UnitTestsCoverageDetailsEx read only the counts that
 * IUnitTestsCoverageDetails exposes.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting;

namespace JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface
{
  /// <summary>
  /// How a statement's text range stands against the code that was analyzed.
  /// </summary>
  public enum StatementRangeStatus
  {
    Normal,
    Modified,
    New,
    Outdated
  }

  public class StatementInfo
  {
    public StatementInfo(StatementRangeStatus rangeStatus) { RangeStatus = rangeStatus; }
    public StatementRangeStatus RangeStatus { get; }
  }

  public class StatementCoverageInfo<TDetails>
  {
    public StatementCoverageInfo(StatementInfo statementInfo, TDetails coverageDetails)
    {
      StatementInfo = statementInfo;
      CoverageDetails = coverageDetails;
    }

    public StatementInfo StatementInfo { get; }
    public TDetails CoverageDetails { get; }
  }

  public static class StatementCoverageInfoEx
  {
    /// <summary>
    /// Each check stops at the first match. An empty sequence gives false for both checks, and a
    /// null CoverageDetails throws a NullReferenceException.
    /// </summary>
    public static bool HasCoveredStatements(this IEnumerable<StatementCoverageInfo<IUnitTestsCoverageDetails>> statements) =>
      statements.Any(s => s.CoverageDetails.TotalTestsCount > 0);

    /// <summary>
    /// A statement counts as uncovered when its test count is zero, so one set can be true for both
    /// checks.
    /// </summary>
    public static bool HasUncoveredStatements(this IEnumerable<StatementCoverageInfo<IUnitTestsCoverageDetails>> statements) =>
      statements.Any(s => s.CoverageDetails.TotalTestsCount == 0);
  }
}

namespace JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting
{
  /// <summary>
  /// The tests that covered a statement, by their last results.
  /// </summary>
  public interface IUnitTestsCoverageDetails
  {
    int TotalTestsCount { get; }
    int FailedTestsCount { get; }
    int OutdatedTestsCount { get; }
    /// <summary>The method changed since its coverage was analyzed.</summary>
    bool Outdated { get; }
  }

  public class UnitTestsCoverageDetails : IUnitTestsCoverageDetails
  {
    public UnitTestsCoverageDetails(int totalTestsCount, int failedTestsCount, int outdatedTestsCount, bool outdated)
    {
      TotalTestsCount = totalTestsCount;
      FailedTestsCount = failedTestsCount;
      OutdatedTestsCount = outdatedTestsCount;
      Outdated = outdated;
    }

    public int TotalTestsCount { get; }
    public int FailedTestsCount { get; }
    public int OutdatedTestsCount { get; }
    public bool Outdated { get; }
  }

  /// <summary>
  /// Subtracts both counts from the total without clamping. For example, 10 total, 2 failed and 3
  /// outdated give 5, and the result is negative if failed plus outdated exceed the total.
  /// </summary>
  public static class UnitTestsCoverageDetailsEx
  {
    /// <summary>The covering tests that neither failed nor are outdated.</summary>
    public static int GetSucceedTestsCount(this IUnitTestsCoverageDetails details) =>
      details.TotalTestsCount - details.FailedTestsCount - details.OutdatedTestsCount;
  }
}
