// Stand-in for the coverage engine's figures of an open snapshot
// (JetBrains.dotCover.Workspace.Contract.CoverageAnalysis, JetBrains.dotCover.Workspace.Contract.CoverageTree):
// the root's covered and total statements, and the signals that they may have changed.
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;

namespace JetBrains.dotCover.Workspace.Contract.CoverageAnalysis
{
  public class CoverageDetails
  {
    public CoverageDetails(int coveredStatements, int totalStatements)
    {
      CoveredStatements = coveredStatements;
      TotalStatements = totalStatements;
    }

    public int CoveredStatements { get; }
    public int TotalStatements { get; }
    public int CoveragePercent => TotalStatements == 0 ? 0 : CoveredStatements * 100 / TotalStatements;
  }

  public interface ICoverageDetailsProvider
  {
    ISource<Unit> DetailsChanged { get; }
    Task<CoverageDetails> GetRootDetails();
  }

  public class CoverageDetailsProvider : ICoverageDetailsProvider, CoverageTree.ICoverageTreeStructureProvider
  {
    private readonly CoverageSnapshot mySnapshot;

    public CoverageDetailsProvider(CoverageSnapshot snapshot) { mySnapshot = snapshot; }

    public ISource<Unit> DetailsChanged => mySnapshot.Changed;
    public ISource<Unit> StructureChanged { get; } = new Signal<Unit>();
    public Task<CoverageDetails> GetRootDetails() => Task.FromResult(new CoverageDetails(mySnapshot.CoveredStatements, mySnapshot.TotalStatements));
  }
}

namespace JetBrains.dotCover.Workspace.Contract.CoverageTree
{
  public interface ICoverageTreeStructureProvider
  {
    ISource<Unit> StructureChanged { get; }
  }
}

namespace JetBrains.dotCover.Workspace.External.Infrastructure { internal static class NamespaceMarker { } }
namespace JetBrains.dotCover.DataAccess.SettingRepository.EvaluationTracker { internal static class NamespaceMarker { } }
