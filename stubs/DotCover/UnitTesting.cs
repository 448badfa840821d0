// Stand-in for the coverage engine's per-test views of a snapshot (JetBrains.dotCover.Workspace.Contract.UnitTesting):
// which tests the coverage tree counts: all, those of a session, or chosen elements of a session.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JetBrains.dotCover.Workspace.Contract.UnitTesting
{
  public interface IUnitTestsCoverageTreeConfigurator
  {
    Task SetTotalGroupAsActiveAsync();
    Task SetUnitTestSessionTotalGroupAsActiveAsync(string sessionId);
    Task SetActiveElementsAsync(string sessionId, string[] elementIds);
  }

  public class UnitTestsCoverageTreeConfigurator : IUnitTestsCoverageTreeConfigurator
  {
    /// <summary>"Total", "Session" or "Elements".</summary>
    public string ActiveGroup { get; private set; } = "Total";
    public string ActiveSessionId { get; private set; }
    public IReadOnlyList<string> ActiveElementIds { get; private set; } = new string[0];

    public Task SetTotalGroupAsActiveAsync() => Set("Total", null, new string[0]);
    public Task SetUnitTestSessionTotalGroupAsActiveAsync(string sessionId) => Set("Session", sessionId, new string[0]);
    public Task SetActiveElementsAsync(string sessionId, string[] elementIds) => Set("Elements", sessionId, elementIds);

    private Task Set(string group, string sessionId, string[] elementIds)
    {
      lock (this)
      {
        ActiveGroup = group;
        ActiveSessionId = sessionId;
        ActiveElementIds = elementIds;
      }
      return Task.CompletedTask;
    }
  }
}
