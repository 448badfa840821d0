// Stand-in for the coverage engine's report builders and snapshot saver
// (JetBrains.dotCover.Workspace.Contract.Reporting, JetBrains.dotCover.Workspace.Contract.SnapshotCore):
// they write the statements of the open snapshot, by method, in the report's format.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;

namespace JetBrains.dotCover.Workspace.Contract.Reporting
{
  public enum PerTestInfoKind { None, CoveringTests }

  public class ReportFeatures
  {
    /// <summary>
    /// includeMethodRegions and includeCyclomaticComplexity are ignored in this stub.
    /// </summary>
    public ReportFeatures(PerTestInfoKind perTestInfo, bool includeMethodRegions, bool includeCyclomaticComplexity)
    {
      PerTestInfo = perTestInfo;
    }

    public PerTestInfoKind PerTestInfo { get; }
    public bool IncludeEnvironmentSpecificInfo { get; set; }
  }

  public interface IHtmlReportBuilder
  {
    Task BuildReport(string fileName, bool includeEnvironmentSpecificInfo, bool singleFile, string[] pathMappingRoots, CustomWebProxySettings proxySettings, ProgressId progressId);
  }

  public interface IXmlReportBuilder
  {
    Task BuildReport(string fileName, ReportFeatures features, ProgressId progressId);
  }

  public interface IDetailedXmlReportBuilder
  {
    Task BuildReport(string fileName, ReportFeatures features, ProgressId progressId);
  }

  public interface IJsonReportBuilder
  {
    Task BuildReport(string fileName, ReportFeatures features, ProgressId progressId);
  }

  public interface INDependReportBuilder
  {
    Task BuildReport(string fileName, ReportFeatures features, ProgressId progressId);
  }

  public class ReportBuilder : IHtmlReportBuilder, IXmlReportBuilder, IDetailedXmlReportBuilder, IJsonReportBuilder, INDependReportBuilder
  {
    private readonly CoverageSnapshot mySnapshot;

    public ReportBuilder(CoverageSnapshot snapshot) { mySnapshot = snapshot; }

    private IEnumerable<(string Module, string Type, string Method, int Covered, int Total)> Methods() =>
      mySnapshot.Statements.GroupBy(s => (s.Module, s.Type, s.Method))
        .Select(g => (g.Key.Module, g.Key.Type, g.Key.Method, g.Count(s => s.Covered), g.Count()));

    /// <summary>
    /// Integer division truncates: 2 covered of 3 gives 66.
    /// </summary>
    private static int Percent(int covered, int total) => total == 0 ? 0 : covered * 100 / total;

    public Task BuildReport(string fileName, bool includeEnvironmentSpecificInfo, bool singleFile, string[] pathMappingRoots, CustomWebProxySettings proxySettings, ProgressId progressId) =>
      Task.Run(() =>
      {
        var html = new StringBuilder("<html><head><title>Coverage report</title></head><body><table>\n<tr><th>Module</th><th>Type</th><th>Method</th><th>Covered</th><th>Total</th><th>%</th></tr>\n");
        foreach (var m in Methods())
          html.Append($"<tr><td>{WebUtility.HtmlEncode(m.Module)}</td><td>{WebUtility.HtmlEncode(m.Type)}</td><td>{WebUtility.HtmlEncode(m.Method)}</td><td>{m.Covered}</td><td>{m.Total}</td><td>{Percent(m.Covered, m.Total)}</td></tr>\n");
        html.Append($"<tr><th colspan='3'>Total</th><td>{mySnapshot.CoveredStatements}</td><td>{mySnapshot.TotalStatements}</td><td>{Percent(mySnapshot.CoveredStatements, mySnapshot.TotalStatements)}</td></tr>\n</table></body></html>\n");
        File.WriteAllText(fileName, html.ToString());
      });

    public Task BuildReport(string fileName, ReportFeatures features, ProgressId progressId) =>
      Task.Run(() =>
      {
        // Only the name decides the format, so the XML, detailed XML and NDepend builders all
        // write the same XML.
        if (fileName.EndsWith(".json"))
          File.WriteAllText(fileName, "[" + string.Join(",", Methods().Select(m =>
            $"{{\"Module\":\"{m.Module}\",\"Type\":\"{m.Type}\",\"Method\":\"{m.Method}\",\"CoveredStatements\":{m.Covered},\"TotalStatements\":{m.Total}}}")) + "]");
        else
          new XElement("Root", new XAttribute("CoveredStatements", mySnapshot.CoveredStatements), new XAttribute("TotalStatements", mySnapshot.TotalStatements),
            Methods().Select(m => new XElement("Method", new XAttribute("Module", m.Module), new XAttribute("Type", m.Type), new XAttribute("Name", m.Method),
              new XAttribute("CoveredStatements", m.Covered), new XAttribute("TotalStatements", m.Total)))).Save(fileName);
      });
  }
}

namespace JetBrains.dotCover.Workspace.Contract.SnapshotCore
{
  public interface ISnapshotSaver
  {
    Task SaveSnapshotAsync(string filePath, ProgressId progressId);
  }

  public class SnapshotSaver : ISnapshotSaver
  {
    private readonly CoverageSnapshot mySnapshot;
    public SnapshotSaver(CoverageSnapshot snapshot) { mySnapshot = snapshot; }
    public Task SaveSnapshotAsync(string filePath, ProgressId progressId) => Task.Run(() => mySnapshot.Save(filePath));
  }
}
